// Stands in for the Unity engine (not the engine's code): the built-in components, input, time
// and logging that the scripts use. Nothing here renders or plays sound: the console shows what
// a player would see and hear.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Tab,
        R,
        LeftShift,
        Mouse0
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    // The host holds keys and buttons by name (KeyCode names; Mouse0 is the left button) and axes
    // by name with their values.
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // Replaces what is held; each name counts as pressed on the next frame. A mouse movement
        // counts for one frame.
        public static void Hold(IEnumerable<string> names, IDictionary<string, float> axisValues = null)
        {
            held.Clear();
            held.UnionWith(names);
            pressed.Clear();
            pressed.UnionWith(names);
            axes.Clear();
            foreach (var axis in axisValues ?? new Dictionary<string, float>())
                axes[axis.Key] = axis.Value;
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            axes.Remove("Mouse X");
            axes.Remove("Mouse Y");
        }

        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key.ToString());
        public static bool GetMouseButtonDown(int button) => pressed.Contains("Mouse" + button);
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0f;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(null, message?.ToString());
        public static void LogException(Exception exception) => Engine.Print(null, $"{exception.GetType().Name}: {exception.Message}");
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        // There is no level geometry to hit.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            return false;
        }
    }

    public class Collision
    {
        internal Collision(GameObject other) => gameObject = other;

        public GameObject gameObject { get; }
        public Transform transform => gameObject.transform;
    }

    // Moves its object; a flat floor lies at y = 0. Its radius around the object and its height
    // above the object's feet are what a Rigidbody collides with.
    public class CharacterController : Component
    {
        public bool enabled = true;
        public Vector3 center;
        public float radius = 0.5f, height = 2f, stepOffset = 0.3f;

        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            if (!enabled)
                return;
            var next = transform.position + motion;
            isGrounded = next.y <= 0;
            if (isGrounded)
                next.y = 0;
            transform.position = next;
        }
    }

    // Moves by its velocity every frame.
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        internal readonly HashSet<CharacterController> contacts = new HashSet<CharacterController>();
    }

    public class Camera : Behaviour
    {
        // The crosshair sits at the screen's centre: the ray runs along the camera's forward.
        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.forward);
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Canvas : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true, loop;
        public float volume = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Engine.Print(gameObject, $"plays {clip?.name}");
        }
    }
}
