// Stand-in for the game engine (UnityEngine): objects, components, behaviours, time, input, logging, physics, textures.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the engine's object model. Objects join a shared live list when they are created,
    /// and Destroy takes effect at once. GameObject, Component and MonoBehaviour chain their
    /// teardown through OnDestroyed. Coroutines, time, input, logging, a box-only raycast and
    /// textures keep just enough state for the plugin to run.
    /// </summary>
    public class Object
    {
        // Every live (not destroyed) object, in creation order; the Find* methods search it.
        internal static readonly List<Object> Live = new List<Object>();
        private static int nextId;
        private readonly int instanceId;
        internal bool destroyed;

        public Object()
        {
            lock (Live) { instanceId = ++nextId; Live.Add(this); }
        }

        public string name { get; set; } = "";
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId;

        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            // Destruction happens at once here, with OnDisable and OnDestroy run inside this call;
            // the engine defers Destroy to the end of the current frame, so the object stays
            // usable until then.
            obj.OnDestroyed();
        }

        // Destroys this object; GameObject and MonoBehaviour add their own steps.
        internal virtual void OnDestroyed()
        {
            destroyed = true;
            lock (Live) Live.Remove(this);
        }

        internal static List<Object> Snapshot() { lock (Live) return Live.ToList(); }

        private static bool Usable(Object o) => !(o is Component c) || c.gameObject == null || c.gameObject.activeInHierarchy;

        public static Object FindFirstObjectByType(Type type) => Snapshot().FirstOrDefault(o => type.IsInstanceOfType(o) && Usable(o));

        public static T[] FindObjectsByType<T>(FindObjectsSortMode mode) where T : Object =>
            Snapshot().OfType<T>().Where(Usable).ToArray();

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => instanceId;
        public override string ToString() => name + " (" + GetType().Name + ")";
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        public Transform transform { get; }
        public bool activeInHierarchy { get; private set; } = true;
        /// <summary>
        /// Only a flag changes here and behaviours get no OnDisable or OnEnable, unlike the engine,
        /// which sends them when an object is deactivated or activated.
        /// </summary>
        public void SetActive(bool value) => activeInHierarchy = value;

        private void Attach(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Creates the component and, for a MonoBehaviour, calls Awake then OnEnable as the engine does.
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            // Awake and OnEnable run here even when the object is inactive; the engine waits until
            // the object becomes active before calling them.
            if (c is MonoBehaviour mb) mb.Awaken();
            return c;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        // No hierarchy in the stand-in: an object's "children" and "parents" are the object itself.
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        internal override void OnDestroyed()
        {
            if (destroyed) return;
            foreach (var c in components.ToList()) c.OnDestroyed();
            base.OnDestroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject?.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
    }

    // A collider is an axis-aligned box: centre = transform.position + center, extent = size.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (this is MonoBehaviour mb && mb.awoken && !destroyed) mb.Call(value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and a wake time.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal float wakeAt;
        internal Coroutine waitFor;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        // Runs until the next yield that waits; returns false once finished.
        internal bool Resume()
        {
            while (stack.Count > 0)
            {
                if (waitFor != null && !waitFor.done) return true;
                waitFor = null;
                if (Time.time < wakeAt) return true;
                var top = stack.Peek();
                if (!top.MoveNext()) { stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: wakeAt = Time.time + w.seconds; return true;
                    case Coroutine c: waitFor = c; break;
                    case IEnumerator nested: stack.Push(nested); break;
                    default: return true; // null or anything else: wait one frame
                }
            }
            done = true;
            return false;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            try { if (co.Resume()) EngineLoop.coroutines.Add(co); }
            catch (Exception e) { co.done = true; Debug.LogException(e); }
            return co;
        }

        internal void Awaken()
        {
            EngineLoop.behaviours.Add(this);
            awoken = true;
            Call("Awake");
            if (enabled && !destroyed) Call("OnEnable");
        }

        // Calls a parameterless engine message (public or private, declared anywhere up to MonoBehaviour).
        // An exception is logged as the engine logs it, and does not stop the loop.
        internal void Call(string message)
        {
            MethodInfo method;
            var key = (GetType(), message);
            lock (methods)
            {
                if (!methods.TryGetValue(key, out method))
                {
                    for (Type t = GetType(); t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                        method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    methods[key] = method;
                }
            }
            if (method == null) return;
            try { method.Invoke(this, null); }
            catch (TargetInvocationException e) { if (!(e.InnerException is ExitGUIException)) Debug.LogException(e.InnerException ?? e); }
        }

        internal override void OnDestroyed()
        {
            if (destroyed) return;
            if (awoken && enabled) Call("OnDisable");
            if (awoken) Call("OnDestroy");
            EngineLoop.behaviours.Remove(this);
            EngineLoop.coroutines.RemoveAll(c => c.owner == this);
            gameObject?.components.Remove(this);
            base.OnDestroyed();
        }
    }

    // Engine time; advanced only by EngineLoop.Step.
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    // Keys and mouse buttons as the host set them through EngineLoop.
    public static class Input
    {
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), pendingKeys = new HashSet<KeyCode>();
        internal static HashSet<int> mouseHeld = new HashSet<int>(), mouseDown = new HashSet<int>(), pendingMouse = new HashSet<int>();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButton(int button) => mouseHeld.Contains(button);
        public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);
        // Screen pixels, y counted upward from the bottom edge.
        public static Vector3 mousePosition { get; internal set; }
    }

    public static class AudioSettings
    {
        public static int outputSampleRate { get; internal set; } = 48000;
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log, "");
        public static void LogWarning(object message) => Write(message, LogType.Warning, "");
        public static void LogError(object message) => Write(message, LogType.Error, "");
        internal static void LogException(Exception e) => Write(e.GetType().FullName + ": " + e.Message, LogType.Exception, e.StackTrace ?? "");

        private static void Write(object message, LogType type, string stackTrace)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine("[Unity " + type + "] " + text);
            Application.Raise(text, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceivedThreaded;
        internal static void Raise(string condition, string stackTrace, LogType type) => logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        /// <summary>
        /// Only prints the URL, where the engine opens it with the system's default handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[Unity OpenURL] " + url);
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public struct LayerMask
    {
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public static class Physics
    {
        private static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        private static (int, int) Pair(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
        {
            if (ignore) ignored.Add(Pair(a, b)); else ignored.Remove(Pair(a, b));
        }

        public static bool GetIgnoreCollision(Collider a, Collider b) => ignored.Contains(Pair(a, b));

        // Ray against the boxes of enabled colliders of live, active objects (layers are not modelled).
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            float len = direction.magnitude;
            if (len <= 0f) return 0;
            Vector3 d = direction / len;
            var hits = new List<RaycastHit>();
            foreach (var c in Object.Snapshot().OfType<Collider>())
            {
                // QueryTriggerInteraction.UseGlobal skips triggers here, while the engine's
                // default global setting lets queries hit triggers.
                if (!c.enabled || (c.isTrigger && query != QueryTriggerInteraction.Collide)) continue;
                if (c.gameObject == null || !c.gameObject.activeInHierarchy) continue;
                Vector3 centre = c.transform.position + c.center;
                if (RayBox(origin, d, centre, c.size / 2f, out float dist) && dist <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = dist });
            }
            // Hits come back sorted nearest first; the engine makes no promise about the order of
            // RaycastNonAlloc results.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        // Slab test; dist is where the ray enters the box (0 when it starts inside).
        private static bool RayBox(Vector3 o, Vector3 d, Vector3 c, Vector3 half, out float dist)
        {
            float tMin = 0f, tMax = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, lo = { c.x - half.x, c.y - half.y, c.z - half.z }, hi = { c.x + half.x, c.y + half.y, c.z + half.z };
            dist = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < lo[i] || os[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - os[i]) / ds[i], t2 = (hi[i] - os[i]) / ds[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            // A ray that starts inside a box hits it at distance 0 here; the engine's raycasts do
            // not report colliders that contain the ray's origin.
            dist = tMin;
            return true;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] pixels;
        private static Texture2D white;

        /// <summary>
        /// The format and mipChain arguments are ignored and every texture just holds one Color32
        /// per pixel, unlike the engine, which allocates in the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "white" };
                    white.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), 16).ToArray());
                }
                return white;
            }
        }

        public void SetPixels(Color[] colors) { for (int i = 0; i < pixels.Length && i < colors.Length; i++) pixels[i] = colors[i]; }
        public void SetPixels32(Color32[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }

        // RGBA32 bytes, four per pixel.
        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < pixels.Length && i * 4 + 3 < data.Length; i++)
                pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        /// <summary>
        /// Does nothing, unlike the engine, where Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public class Font : Object
    {
        public int fontSize { get; set; }
        public static Font CreateDynamicFontFromOSFont(string[] fontNames, int size) =>
            new Font { name = fontNames != null && fontNames.Length > 0 ? fontNames[0] : "", fontSize = size };
    }

    // Named by the plugin only in a using alias.
    public static class Random { }
}
