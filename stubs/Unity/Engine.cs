// Stands in for the Unity engine (not the engine's code): what the engine does each frame, for
// the host (the start and the tests) to call. The thread that first touches the engine runs the
// frame loop, and the scripts' awaits come back to it, as in the engine.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<(GameObject target, float at)> destroys = new List<(GameObject, float)>();
        static readonly Dictionary<GameObject, Vector3> shownAt = new Dictionary<GameObject, Vector3>();
        static readonly LoopContext context = new LoopContext();
        static float nextPositions;

        static Engine() => SynchronizationContext.SetSynchronizationContext(context);

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float resumeAfter;
        }

        class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> posted = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));

            // Runs what was posted before this frame; what that posts waits for the next one.
            public void Run()
            {
                for (var n = posted.Count; n > 0 && posted.TryDequeue(out var item); n--)
                {
                    try
                    {
                        item.callback(item.state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }

            public void Clear() => posted.Clear();
        }

        // Marks an object (and so its children) as a prefab: it takes no part in the frame loop
        // and is only cloned.
        public static GameObject Prefab(GameObject obj)
        {
            obj.prefab = true;
            return obj;
        }

        // Sets a serialized field, private or not, as a scene would.
        public static void Set(Component component, string field, object value)
        {
            component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
        }

        public static void Frame(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            context.Run();
            var behaviours = Shown().SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started && Live(b)))
            {
                behaviour.started = true;
                Wake(behaviour);
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.started && Live(b)))
                behaviour.Call("Update");
            foreach (var routine in routines.ToList())
            {
                if (!Live(routine.owner))
                    routines.Remove(routine);
                else if (Time.time > routine.resumeAfter && !Step(routine))
                    routines.Remove(routine);
            }
            Move(deltaTime);
            foreach (var due in destroys.Where(d => d.at <= Time.time).ToList())
            {
                destroys.Remove(due);
                DestroyNow(due.target);
            }
            Input.EndFrame();
            ShowPositions();
        }

        // Sends OnApplicationQuit to every script, then clears the scene.
        public static void Quit()
        {
            foreach (var behaviour in objects.Where(o => o.inScene).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
                behaviour.Call("OnApplicationQuit");
            objects.Clear();
            routines.Clear();
            destroys.Clear();
            shownAt.Clear();
            context.Clear();
            Input.Hold(new string[0]);
            Time.time = 0;
            nextPositions = 0;
        }

        internal static void Print(GameObject obj, string message)
        {
            if (obj == null || obj.inScene)
                Console.WriteLine(obj == null ? $"{Time.time:0.0} {message}" : $"{Time.time:0.0} {obj}: {message}");
        }

        static IEnumerable<GameObject> Shown() => objects.Where(o => o.inScene && o.activeInHierarchy).ToList();

        static bool Live(MonoBehaviour behaviour) => behaviour.enabled && behaviour.gameObject.inScene && behaviour.gameObject.activeInHierarchy;

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (behaviour.awoken)
                return;
            behaviour.awoken = true;
            behaviour.Call("Awake");
        }

        internal static void Wake(GameObject obj)
        {
            if (!obj.inScene || !obj.activeInHierarchy)
                return;
            foreach (var behaviour in obj.components.OfType<MonoBehaviour>().ToList())
                Wake(behaviour);
            foreach (var child in obj.transform.children.ToList())
                Wake(child.gameObject);
        }

        // Runs at once up to the first yield, as the engine does.
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { owner = owner, body = body };
            if (Step(routine))
                routines.Add(routine);
        }

        static bool Step(Routine routine)
        {
            try
            {
                if (!routine.body.MoveNext())
                    return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            // Only WaitForSeconds delays a resume here; any other yielded value, a nested
            // IEnumerator included, resumes on the next frame, whereas Unity waits for a nested
            // coroutine to finish.
            routine.resumeAfter = Time.time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0f);
            return true;
        }

        // Moves each Rigidbody; it collides once a contact with another shown object's
        // CharacterController.
        static void Move(float deltaTime)
        {
            var shown = Shown();
            foreach (var body in shown.SelectMany(o => o.components).OfType<Rigidbody>().ToList())
            {
                // A Rigidbody here moves only by its velocity, with no gravity, drag or mass,
                // while Unity applies gravity to a Rigidbody by default.
                var at = body.transform.position += body.velocity * deltaTime;
                var controllers = shown.Where(o => o.transform.root != body.transform.root).SelectMany(o => o.components).OfType<CharacterController>();
                foreach (var controller in controllers.Where(c => c.enabled).ToList())
                {
                    var d = at - controller.transform.position;
                    // The hit volume runs from the controller's position up to its height and
                    // ignores center, while Unity's capsule is centred on position plus center and
                    // reaches half the height below and above it.
                    var inside = d.y >= 0 && d.y <= controller.height && new Vector3(d.x, 0, d.z).magnitude <= controller.radius;
                    if (!inside)
                        body.contacts.Remove(controller);
                    else if (body.contacts.Add(controller))
                        body.gameObject.SendMessage("OnCollisionEnter", new Collision(controller.gameObject));
                }
            }
        }

        internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = Copy(original, null, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                CopyFields(pair.Key, pair.Value, map);
            clone.name = original.name + "(Clone)";
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            Wake(clone);
            return clone;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name, original.transform.GetType()) { tag = original.tag, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.parent = parent;
            parent?.children.Add(copy.transform);
            foreach (var component in original.components)
            {
                var copied = (Component)Activator.CreateInstance(component.GetType());
                copied.gameObject = copy;
                copy.components.Add(copied);
                map[component] = copied;
            }
            foreach (var child in original.transform.children)
                Copy(child.gameObject, copy.transform, map);
            return copy;
        }

        // Serialized fields (public or [SerializeField]) are copied; those that pointed inside the
        // original point at the clone's counterparts.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))
                        continue;
                    var value = field.GetValue(from);
                    // Each field keeps the same reference unless it points inside the original, so
                    // a List or array field ends up shared by the original and the clone; Unity
                    // serializes such fields and gives the clone its own copy.
                    field.SetValue(to, value != null && map.TryGetValue(value, out var counterpart) ? counterpart : value);
                }
            }
        }

        internal static void Destroy(GameObject obj, float delay) => destroys.Add((obj, Time.time + delay));

        /// <summary>
        /// No OnDestroy message reaches the removed scripts, unlike Unity, which calls OnDestroy on
        /// each one.
        /// </summary>
        static void DestroyNow(GameObject obj)
        {
            obj.destroyed = true;
            objects.Remove(obj);
            shownAt.Remove(obj);
            obj.transform.parent?.children.Remove(obj.transform);
            foreach (var child in obj.transform.children.ToList())
                DestroyNow(child.gameObject);
        }

        // Once a second, the position of each shown root object that moved.
        static void ShowPositions()
        {
            if (Time.time < nextPositions)
                return;
            nextPositions = Time.time + 1;
            foreach (var root in Shown().Where(o => o.transform.parent == null))
            {
                var position = root.transform.position;
                if (!shownAt.TryGetValue(root, out var last) || last != position)
                    Print(root, $"at {position}");
                shownAt[root] = position;
            }
        }
    }
}
