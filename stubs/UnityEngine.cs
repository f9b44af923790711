// Stand-in for Unity's engine (UnityEngine), which no registry serves: the frame loop with its
// messages, a plain physics step, input set by the start or a test, the camera, and renderers that
// only hold what the screen would show. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The engine's part: the scene's objects and one frame of the loop.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(GameObject target, float due)> destroys = new List<(GameObject, float)>();
        static readonly HashSet<(Rigidbody, Rigidbody)> touching = new HashSet<(Rigidbody, Rigidbody)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The components of the scene's active objects, as the loop, the start and the tests read them.
        public static List<T> Active<T>() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();

        public static void Frame()
        {
            Time.frameCount++;
            Each("FixedUpdate");
            Physics();
            foreach (var call in invokes.Where(i => i.due <= Time.time + 1e-4f).ToList())
            {
                invokes.Remove(call);
                if (call.target) Send(call.target, call.method);
            }
            Each("Update");
            Each("LateUpdate");
            foreach (var d in destroys.Where(d => d.due <= Time.time + 1e-4f).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
            FishNet.Managing.Object.ManagedObjects.CheckSyncVars();
            Input.EndFrame();
        }

        internal static void StartPending()
        {
            foreach (var b in Active<MonoBehaviour>().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
        }

        // Start comes before an object's first message of a frame.
        static void Each(string message)
        {
            StartPending();
            foreach (var b in Active<MonoBehaviour>())
                if (b.started && b && b.gameObject.activeInHierarchy) Send(b, message);
        }

        // Every active Rigidbody is a circle of radius lossyScale.x / 2 in the XY plane.
        static void Physics()
        {
            var bodies = Active<Rigidbody>();
            foreach (var body in bodies) body.Step(Time.fixedDeltaTime);
            touching.RemoveWhere(p => !bodies.Contains(p.Item1) || !bodies.Contains(p.Item2));
            // Overlapping bodies pass through each other here. Only OnCollisionEnter and
            // OnCollisionExit are sent, with no OnCollisionStay and no push apart, and a Rigidbody
            // needs no Collider, unlike Unity.
            for (int i = 0; i < bodies.Count; i++)
                for (int j = i + 1; j < bodies.Count; j++)
                {
                    Rigidbody a = bodies[i], b = bodies[j];
                    Vector3 d = a.transform.position - b.transform.position;
                    d.z = 0;
                    bool overlap = d.magnitude < (a.transform.lossyScale.x + b.transform.lossyScale.x) / 2;
                    if (overlap == touching.Contains((a, b))) continue;
                    if (overlap) touching.Add((a, b));
                    else touching.Remove((a, b));
                    string message = overlap ? "OnCollisionEnter" : "OnCollisionExit";
                    Collision toA = Hit(b, a), toB = Hit(a, b);
                    SendObject(a.gameObject, message, toA);
                    SendObject(b.gameObject, message, toB);
                }
        }

        static Collision Hit(Rigidbody other, Rigidbody self) => new Collision
        {
            gameObject = other.gameObject, rigidbody = other, relativeVelocity = other.velocity - self.velocity
        };

        // Sent to every behaviour of a body that was active when the contact was found.
        static void SendObject(GameObject g, string message, Collision collision)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                if (b) Send(b, message, collision);
        }

        // Messages are found by name, private or not; an exception is logged and the loop goes on.
        internal static void Send(Component c, string name, params object[] args)
        {
            if (!methods.TryGetValue((c.GetType(), name), out MethodInfo m))
            {
                for (Type t = c.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                methods[(c.GetType(), name)] = m;
            }
            try
            {
                m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        internal static void SendTree(GameObject g, string message)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) Send(b, message);
            foreach (Transform child in g.transform.children.ToList())
                if (child.gameObject.activeSelf) SendTree(child.gameObject, message);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            Send(c, "Awake");
            if (c.gameObject.activeInHierarchy) Send(c, "OnEnable");
        }

        internal static void Invoke(MonoBehaviour target, string method, float time) => invokes.Add((target, method, Time.time + time));
        internal static void Destroy(GameObject g, float time) => destroys.Add((g, Time.time + time));

        static void DestroyNow(GameObject g)
        {
            if (g.destroyed) return;
            if (g.activeInHierarchy) SendTree(g, "OnDisable");
            DestroyTree(g);
            g.transform.parentTransform?.children.Remove(g.transform);
        }

        static void DestroyTree(GameObject g)
        {
            foreach (Transform child in g.transform.children) DestroyTree(child.gameObject);
            foreach (var b in g.components.OfType<MonoBehaviour>()) Send(b, "OnDestroy");
            g.destroyed = true;
            objects.Remove(g);
        }

        // Unloading a scene stops its network objects, then destroys every object.
        internal static void Unload()
        {
            FishNet.Managing.Object.ManagedObjects.StopAll();
            foreach (var g in objects.Where(g => !g.transform.parent).ToList()) DestroyNow(g);
            invokes.Clear();
            destroys.Clear();
            touching.Clear();
        }
    }

    // One frame is one fixed step.
    public static class Time
    {
        public static float fixedDeltaTime => 0.02f;
        public static float deltaTime => fixedDeltaTime;
        public static int frameCount { get; internal set; }
        public static float time => frameCount * fixedDeltaTime;
    }

    /// <summary>
    /// Only these two keys exist, so any other name makes Enum.Parse throw, unlike Unity's full
    /// KeyCode list.
    /// </summary>
    public enum KeyCode { None, LeftShift }

    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];

        /// <summary>
        /// An axis never set gives 0 here, while Unity throws an ArgumentException for an axis that
        /// is not set up.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => down[button];
        public static bool GetMouseButtonUp(int button) => up[button];

        // Set by the start or a test; a press or release shows in the next frame only.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed) keys.Add(key);
            else keys.Remove(key);
        }
        public static void SetMouseButton(int button, bool pressed)
        {
            if (held[button] != pressed) (pressed ? down : up)[button] = true;
            held[button] = pressed;
        }

        internal static void EndFrame()
        {
            Array.Clear(down);
            Array.Clear(up);
        }
    }

    public static class Application
    {
        /// <summary>
        /// Fixed at true, as if the window always had focus; Unity reports the real focus.
        /// </summary>
        public static bool isFocused => true;
    }

    // Orthographic over an 800 x 600 screen showing 10 units of height.
    public class Camera : Component
    {
        /// <summary>
        /// The first active Camera, whatever its tag; Unity's Camera.main looks for a camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Engine.Active<Camera>().FirstOrDefault();
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + new Vector3((p.x - 400) / 60, (p.y - 300) / 60, p.z);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        Vector3 force;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        // The force acts over the next step.
        public void AddForce(Vector3 f) => force += f;

        internal void Step(float dt)
        {
            // No gravity or drag acts here, unlike Unity, where useGravity starts true.
            velocity += force / mass * dt;
            force = Vector3.zero;
            transform.position += velocity * dt;
        }
    }

    public class Collision
    {
        public GameObject gameObject;
        public Rigidbody rigidbody;
        public Vector3 relativeVelocity;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public bool enabled = true;
    }

    public class LineRenderer : Component
    {
        public Vector3[] positions = new Vector3[2];
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true, enabled = true;
        public Vector3 GetPosition(int index) => positions[index];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    // Gizmos are drawn in the editor only.
    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }
}
