// Stand-in for the Unity engine, which can't run here and which no registry serves: only the
// members that src/, the example and the tests call, each doing its work in plain .NET, and the
// engine's part in Engine (one frame played at a time, scene cleared for tests). No physics
// beyond the velocity step, no rendering, no scene files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode
    {
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        LeftArrow, RightArrow
    }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer }
    public enum ProceduralProcessorUsage { One, All }
    public enum ProceduralLoadingBehavior { Generate, BakeAndDiscard }

    /// <summary>The engine's part: plays one frame of the scene at a time.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine, double resumeAt)> coroutines =
            new List<(MonoBehaviour, IEnumerator, double)>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static double time;

        /// <summary>Plays one frame of deltaTime seconds in which the given keys go down.</summary>
        public static void Frame(float deltaTime, params KeyCode[] keys)
        {
            keysDown.Clear();
            keysDown.UnionWith(keys);
            // Awake runs at the start of the next Frame here, unlike Unity, which calls it as soon
            // as AddComponent runs on an active object.
            Send("Awake", b => !b.awoken && (b.awoken = true));
            Send("Start", b => b.enabled && !b.started && (b.started = true));
            Send("Update", b => b.enabled);
            foreach (var c in coroutines.ToList())
            {
                // A coroutine on an inactive object waits and goes on once the object is active
                // again, unlike Unity, which stops it when the object is deactivated.
                if (c.resumeAt <= time && c.owner.gameObject.activeSelf)
                {
                    coroutines.Remove(c);
                    Resume(c.owner, c.routine);
                }
            }
            // Only velocity moves a body here, with no gravity or collisions, unlike Unity, whose
            // Rigidbody falls under gravity by default.
            foreach (var body in scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<Rigidbody>())
                body.transform.position += body.velocity * deltaTime;
            foreach (var material in ProceduralMaterial.processing.ToList())
                material.FinishRebuild();
            Send("OnGUI", b => b.enabled);
            time += deltaTime;
        }

        /// <summary>Empties the scene, its coroutines and rebuilds, and sets the time back to 0.</summary>
        public static void Clear()
        {
            scene.Clear();
            coroutines.Clear();
            ProceduralMaterial.processing.Clear();
            time = 0;
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            // A yield of null, started in Awake, Start or Update, resumes later in that same frame
            // here, unlike Unity, where yield null waits for the next frame.
            if (routine.MoveNext())
                coroutines.Add((owner, routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        // Unity calls its messages by name, private ones too.
        static void Send(string message, Func<MonoBehaviour, bool> when)
        {
            foreach (var b in scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
            {
                if (b.gameObject.activeSelf && when(b))
                    b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        ?.Invoke(b, null);
            }
        }
    }

    public class Object
    {
        public virtual string name { get; set; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        /// <summary>
        /// Only the flag changes, unlike Unity, which also sends OnEnable or OnDisable to the
        /// object's behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Any(required.type.IsInstanceOfType))
                    AddComponent(required.type);
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A tag that no object carries gives null, even one never defined, unlike Unity, which
        /// throws for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.scene.FirstOrDefault(g => g.activeSelf && g.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the routine to its first yield; the engine resumes it once its wait has passed.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
    }

    public class Transform : Component
    {
        public Vector3 position;
        // The rotation as a unit quaternion.
        (float w, float x, float y, float z) rotation = (1, 0, 0, 0);

        public Vector3 forward
        {
            get
            {
                var (w, x, y, z) = rotation;
                return new Vector3(2 * (x * z + w * y), 2 * (y * z - w * x), 1 - 2 * (x * x + y * y));
            }
        }

        /// <summary>Turns by Euler angles in degrees about the local axes: z first, then x, then y.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle) =>
            rotation = Multiply(rotation, Multiply(About(yAngle, 0, 1, 0), Multiply(About(xAngle, 1, 0, 0), About(zAngle, 0, 0, 1))));

        static (float, float, float, float) About(float degrees, float x, float y, float z)
        {
            float half = degrees * MathF.PI / 360f, sin = MathF.Sin(half);
            return (MathF.Cos(half), x * sin, y * sin, z * sin);
        }

        static (float, float, float, float) Multiply((float w, float x, float y, float z) a, (float w, float x, float y, float z) b) =>
            (a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z,
             a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
             a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
             a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class MeshRenderer : Component
    {
        public Material[] materials = new Material[0];
    }

    public class Material : Object { }

    public class ProceduralMaterial : Material
    {
        internal static readonly List<ProceduralMaterial> processing = new List<ProceduralMaterial>();
        public static ProceduralProcessorUsage substanceProcessorUsage;
        /// <summary>
        /// Fixed at true, unlike Unity, where support depends on the platform.
        /// </summary>
        public static bool isSupported => true;
        public ProceduralLoadingBehavior loadingBehavior;
        readonly Dictionary<string, object> inputs = new Dictionary<string, object>();
        // The inputs as the textures last built them, and those a running rebuild takes.
        Dictionary<string, object> built = new Dictionary<string, object>(), rebuilding;

        public bool isProcessing => rebuilding != null;

        public void SetProceduralColor(string inputName, Color value) => inputs[inputName] = value;
        public void SetProceduralFloat(string inputName, float value) => inputs[inputName] = value;
        // Caching only spares the real engine rebuild time; the stand-in keeps nothing for it.
        public void CacheProceduralProperty(string inputName, bool value) { }

        /// <summary>The input's value as the textures were last built with it.</summary>
        public Color GetProceduralColor(string inputName) => built.TryGetValue(inputName, out var v) ? (Color)v : default;
        public float GetProceduralFloat(string inputName) => built.TryGetValue(inputName, out var v) ? (float)v : 0f;

        public void RebuildTexturesImmediately() => built = new Dictionary<string, object>(inputs);

        /// <summary>Starts a rebuild with the inputs as they are now; it finishes when the frame ends.</summary>
        public void RebuildTextures()
        {
            rebuilding = new Dictionary<string, object>(inputs);
            if (!processing.Contains(this)) processing.Add(this);
        }

        internal void FinishRebuild()
        {
            built = rebuilding;
            rebuilding = null;
            processing.Remove(this);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

        /// <summary>Interpolates from a to b by t, clamped to 0..1.</summary>
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t) { a = a.a + (b.a - a.a) * t };
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        // The minimum is tested first, so with max below min the result is max.
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Application
    {
        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
    }

    public static class Debug
    {
        public static void LogWarningFormat(string format, params object[] args) =>
            Console.WriteLine("Warning: " + string.Format(CultureInfo.InvariantCulture, format, args));

        /// <summary>
        /// The context is ignored here; Unity uses it to point at that object in the Editor.
        /// </summary>
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarningFormat(format, args);
    }

    public static class GUI
    {
        /// <summary>
        /// Writes the text to standard output and ignores the position, unlike Unity, which draws
        /// the label on screen.
        /// </summary>
        public static void Label(Rect position, string text) => Console.WriteLine(text);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public readonly float min, max;

        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type) { this.type = type; }
    }
}
