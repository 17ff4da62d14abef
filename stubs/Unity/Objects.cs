// Stands in for the Unity engine (not the engine's code): the object tree, components and the
// scripts' base classes. The frame loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);

        public static void Destroy(GameObject obj, float t = 0f) => Engine.Destroy(obj, t);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab, destroyed;

        public GameObject(string name = "New Game Object", params Type[] componentTypes)
        {
            this.name = name;
            // Of the component types passed in, only RectTransform is looked at here, to choose
            // the kind of transform. No listed type is added, whereas Unity's constructor adds
            // every listed component.
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            Engine.objects.Add(this);
        }

        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool inScene => !destroyed && !transform.root.gameObject.prefab;

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            Engine.Print(this, value ? "shown" : "hidden");
            if (value)
                Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour && inScene && activeInHierarchy)
                Engine.Wake(behaviour);
            return component;
        }

        public T GetComponent<T>() => components.Prepend(transform).OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class
        {
            if (!includeInactive && !activeInHierarchy)
                return null;
            return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>(includeInactive)).FirstOrDefault(c => c != null);
        }

        // Calls the method of that name on every script of this object, as the engine does.
        public void SendMessage(string methodName, object value)
        {
            // If no script has a method of that name, nothing happens here. Unity by default logs
            // an error that the message has no receiver.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToList())
                behaviour.Call(methodName, value);
        }

        public override string ToString() => tag == "Untagged" ? name : $"{name} [{tag}]";
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so turning it on or off calls nothing. In Unity, setting enabled
        /// on a MonoBehaviour calls its OnEnable or OnDisable.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        // The engine finds a script's messages (Awake, Start, Update, ...) by name.
        internal void Call(string method, params object[] args)
        {
            var info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                info?.Invoke(this, info.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; internal set; }
        public Transform root => parent == null ? this : parent.root;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 position
        {
            // Only the parent's own localScale is applied, not the scales of ancestors above it.
            // Unity applies the scale of the whole chain.
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.localScale, localPosition);
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }
                var local = Quaternion.Inverse(parent.rotation) * (value - parent.position);
                localPosition = new Vector3(local.x / parent.localScale.x, local.y / parent.localScale.y, local.z / parent.localScale.z);
            }
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        // The world position and rotation stay as they were.
        public void SetParent(Transform newParent)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    }

    public class RectTransform : Transform
    {
    }
}
