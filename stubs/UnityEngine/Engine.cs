// A plain stand-in for the Unity engine, which can't run here: the frame that the host runs, and
// the engine's static services.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();

        internal static List<Component> Live() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList();

        static List<MonoBehaviour> Scripts(bool started) => Live().OfType<MonoBehaviour>().Where(s => s.started == started).ToList();

        // Messages are the scripts' own methods, found by name.
        static void Send(Component target, string message, params object[] args) =>
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);

        public static void Frame()
        {
            if (Application.pending >= 0) Load();
            for (List<MonoBehaviour> fresh; (fresh = Scripts(false)).Count > 0;)
            {
                // Awake waits for the next Frame here, whereas Unity calls it as soon as an active
                // object is loaded or instantiated.
                fresh.ForEach(s => Send(s, "Awake"));
                fresh.ForEach(s => { s.started = true; Send(s, "Start"); });
            }
            // FixedUpdate runs exactly once a frame here, whereas Unity runs it on its own fixed
            // timestep, zero or more times a frame.
            Scripts(true).ForEach(s => Send(s, "FixedUpdate"));
            foreach (var body in Live().OfType<Rigidbody2D>())
                body.transform.position += new Vector3(body.velocity.x, body.velocity.y, 0) * Time.deltaTime;
            Scripts(true).ForEach(s => Send(s, "Update"));
            foreach (var script in Scripts(true))
                foreach (var r in script.routines.ToList())
                    if (r.frame < Time.frameCount && !r.routine.MoveNext()) script.routines.Remove(r);
            Contacts();
            foreach (var obj in doomed)
            {
                if (obj is GameObject gameObject)
                {
                    gameObject.transform.parent?.children.Remove(gameObject.transform);
                    Kill(gameObject);
                }
                else if (obj is Component component)
                {
                    component.gameObject.components.Remove(component);
                    component.destroyed = true;
                }
            }
            doomed.Clear();
            Input.down = false;
            Time.frameCount++;
        }

        static void Load()
        {
            objects.ToList().ForEach(Kill);
            doomed.Clear();
            _touching.Clear();
            Application.loadedLevel = Application.pending;
            Application.pending = -1;
            Application.scenes[Application.loadedLevel]();
        }

        static void Kill(GameObject gameObject)
        {
            gameObject.destroyed = true;
            gameObject.components.ForEach(c => c.destroyed = true);
            objects.Remove(gameObject);
            gameObject.transform.children.ForEach(child => Kill(child.gameObject));
        }

        // Each object's scripts hear OnTriggerEnter2D once each time two enabled boxes start to overlap.
        static void Contacts()
        {
            var colliders = Live().OfType<Collider2D>().Where(c => c.enabled).ToList();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    var d = a.transform.position - b.transform.position;
                    if (Math.Abs(d.x) * 2 >= a.size.x + b.size.x || Math.Abs(d.y) * 2 >= a.size.y + b.size.y) continue;
                    touching.Add((a, b));
                    if (_touching.Contains((a, b))) continue;
                    a.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(s => Send(s, "OnTriggerEnter2D", b));
                    b.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(s => Send(s, "OnTriggerEnter2D", a));
                }
            _touching = touching;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static int frameCount;
        /// <summary>
        /// deltaTime here is always timeScale sixtieths of a second, whereas Unity measures each
        /// real frame.
        /// </summary>
        public static float deltaTime => timeScale / 60f;
    }

    public static class Input
    {
        // The host holds the button (held), and sets down on the first frame of a hold; on a touch
        // screen it also sets the touches, and the touch counts as the button.
        public static Vector3 mousePosition;
        public static bool held, down;
        public static Touch[] touches = new Touch[0];

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>
        /// The button number is ignored here, whereas Unity tells mouse buttons 0, 1 and 2 apart.
        /// </summary>
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonDown(int button) => down;
    }

    public struct Touch
    {
        public int fingerId;
    }

    public static class Screen
    {
        public static int width = 800;
    }

    public static class Application
    {
        // The host's build list: each entry builds its scene as the scene file would.
        public static List<Action> scenes = new List<Action>();
        public static int loadedLevel;
        public static bool quitting;
        internal static int pending = -1;

        // The scene loads at the start of the next frame.
        public static void LoadLevel(int index)
        {
            if (index < 0 || index >= scenes.Count) Debug.LogError("Scene " + index + " is not in the build list");
            else pending = index;
        }

        public static void Quit() => quitting = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> _values = new Dictionary<string, int>();

        public static int GetInt(string key) => _values.GetValueOrDefault(key);
        public static void SetInt(string key, int value) => _values[key] = value;
    }
}
