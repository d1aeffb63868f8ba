// Stand-in for the Unity engine (UnityEngine): its frame loop, 2D physics, scenes, time, input and
// saved settings, with Unity's meaning, for the game's scripts to run on. Not Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The host's side: the scene's objects and one frame of 1/60 s.
    public static class Engine
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(GameObject, GameObject)> contacts = new HashSet<(GameObject, GameObject)>();

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public float due;
        }

        // The host's input (a button press) is handled after the physics step, before Update.
        public static void Frame(Action input = null)
        {
            // Each frame is a fixed 1/60 s scaled by timeScale, where Unity uses the real frame
            // time. A timeScale of 0 freezes Time.time, as in Unity.
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            // Physics steps once per frame, before Update, where Unity steps it on its own fixed
            // timestep.
            Physics();
            input?.Invoke();
            foreach (var b in Behaviours())
                Send(b, "Update");
            foreach (var r in routines.ToArray())
                if (!Live(r.owner) || (Time.time >= r.due && !Step(r)))
                    routines.Remove(r);
            foreach (var b in Behaviours())
                Send(b, "LateUpdate");
            foreach (var g in scene.Where(g => g.destroyAt <= Time.time).ToList())
                Remove(g);
            if (SceneManager.pending >= 0)
                Load();
        }

        static void Load()
        {
            foreach (var g in scene.ToList())
                Remove(g);
            routines.Clear();
            contacts.Clear();
            var next = SceneManager.scenes[SceneManager.pending];
            SceneManager.pending = -1;
            Application.loadedLevelName = next.name;
            next.build();
        }

        static void Remove(GameObject g)
        {
            g.destroyed = true;
            scene.Remove(g);
        }

        static List<MonoBehaviour> Behaviours() => scene.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static bool Live(MonoBehaviour b) => b.gameObject.activeSelf && !b.gameObject.destroyed;

        internal static void Run(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { owner = owner, body = body };
            if (Step(r))
                routines.Add(r);
        }

        // Invokes are coroutines here, so they stop too.
        internal static void Stop(MonoBehaviour owner) => routines.RemoveAll(r => r.owner == owner);

        // Runs the coroutine to its next yield; false when it has ended.
        static bool Step(Routine r)
        {
            try
            {
                if (!r.body.MoveNext())
                    return false;
            }
            catch (Exception e)
            {
                Report(e);
                return false;
            }
            r.due = Time.time + (r.body.Current is WaitForSeconds wait ? wait.seconds : 0);
            return true;
        }

        // Calls a message by name on a started behaviour of a live object, private ones too.
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var method = b.started && Live(b) ? b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
            if (method == null)
                return;
            try
            {
                method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        // As Unity does, a script's error is logged and the frame goes on.
        static void Report(Exception e) => Debug.Log(e.GetType().Name + ": " + e.Message);

        static bool Overlap(GameObject a, GameObject b, float margin)
        {
            Vector2 sa = a.GetComponent<Collider2D>().size, sb = b.GetComponent<Collider2D>().size;
            Vector3 pa = a.transform.position, pb = b.transform.position;
            return Math.Abs(pa.x - pb.x) < (sa.x + sb.x) / 2 + margin && Math.Abs(pa.y - pb.y) < (sa.y + sb.y) / 2 + margin;
        }

        static void Physics()
        {
            var boxes = scene.Where(g => g.activeSelf && g.GetComponent<Collider2D>() != null).ToList();
            foreach (var g in scene.Where(g => g.activeSelf).ToList())
            {
                var body = g.GetComponent<Rigidbody2D>();
                if (body == null)
                    continue;
                body.velocity.y -= 9.81f * Time.deltaTime;
                g.transform.Translate(body.velocity * Time.deltaTime);
                var box = g.GetComponent<Collider2D>();
                if (box == null || box.isTrigger)
                    continue;
                // Only vertical overlap is resolved: the body is snapped onto the top or bottom of
                // each solid box that has no Rigidbody2D, and bodies pass through one another.
                // Unity's solver separates them along any axis and between bodies too.
                foreach (var wall in boxes.Where(o => !o.GetComponent<Collider2D>().isTrigger && o.GetComponent<Rigidbody2D>() == null && Overlap(g, o, 0)))
                {
                    float gap = (box.size.y + wall.GetComponent<Collider2D>().size.y) / 2;
                    float y = wall.transform.position.y;
                    g.transform.position.y = g.transform.position.y >= y ? y + gap : y - gap;
                    body.velocity.y = 0;
                }
            }
            var now = new HashSet<(GameObject, GameObject)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if (Overlap(boxes[i], boxes[j], 0.01f))
                        now.Add((boxes[i], boxes[j]));
            foreach (var pair in now)
                Touch(pair.Item1, pair.Item2, contacts.Contains(pair) ? "Stay" : "Enter");
            foreach (var pair in contacts.Where(p => !now.Contains(p)))
                Touch(pair.Item1, pair.Item2, "Exit");
            contacts = now;
        }

        // Sends a contact's message to both objects.
        static void Touch(GameObject a, GameObject b, string kind)
        {
            Collider2D ca = a.GetComponent<Collider2D>(), cb = b.GetComponent<Collider2D>();
            bool trigger = ca.isTrigger || cb.isTrigger;
            foreach (var (self, other, box) in new[] { (a, b, cb), (b, a, ca) })
                foreach (var script in self.components.OfType<MonoBehaviour>())
                    Send(script, (trigger ? "OnTrigger" : "OnCollision") + kind + "2D", trigger ? box : new Collision2D { gameObject = other });
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Input
    {
        // Set by the host while it holds the button.
        public static bool held;
        public static bool GetMouseButton(int button) => button == 0 && held;
    }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; }
        // Set by Quit: the host stops after the current command.
        public static bool quitRequested;
        public static void LoadLevel(int index) => SceneManager.LoadScene(index);
        public static void LoadLevel(string name) => SceneManager.LoadScene(name);
        public static void Quit() => quitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    // Saved to a file in the working directory; the first use reads it back.
    public static class PlayerPrefs
    {
        const string file = "playerprefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(line => line.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key) => Values.TryGetValue(key, out var v) ? int.Parse(v) : 0;
        public static float GetFloat(string key) => Values.TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : 0;
        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// Nothing reaches the file until Save is called, while Unity also writes PlayerPrefs when
        /// the application quits.
        /// </summary>
        public static void Save() => File.WriteAllLines(file, Values.Select(p => p.Key + "=" + p.Value));
    }
}

namespace UnityEngine.SceneManagement
{
    // The host's scenes, by index and name; a load takes effect at the end of the frame.
    public static class SceneManager
    {
        public static readonly List<(string name, Action build)> scenes = new List<(string name, Action build)>();
        internal static int pending = -1;
        public static void LoadScene(int index) => pending = index;
        /// <summary>
        /// An unknown name gives -1, so no load is pending and nothing happens, where Unity logs an
        /// error.
        /// </summary>
        public static void LoadScene(string name) => pending = scenes.FindIndex(s => s.name == name);
    }
}
