// The host's side of the engine stand-in: it loads scenes by class name, runs frames (coroutines,
// Update, OnGUI), feeds mouse, keys and typing, delivers messages and exposes what was drawn. The
// player example and the tests both drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        internal static string sceneName = string.Empty;
        internal static string pendingScene;
        internal static int frameCount;
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static bool quit;
        internal static iPhoneKeyboard keyboard;
        static GameObject scene;
        static string screenScene;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        /// <summary>Debug.Log lines; printed too when echo is set.</summary>
        public static readonly List<string> log = new List<string>();
        /// <summary>What the game asked of the outside: OpenURL, Quit, phone services.</summary>
        public static readonly List<string> records = new List<string>();
        /// <summary>Exceptions thrown by the game's code, which Unity would log and survive.</summary>
        public static readonly List<string> errors = new List<string>();
        public static bool echo;
        /// <summary>What the last frame drew, in order.</summary>
        public static List<Drawn> screen = new List<Drawn>();

        public static string Scene { get { return sceneName; } }
        public static bool HasQuit { get { return quit; } }
        public static float SimTime { get { return Time.time; } }

        /// <summary>Forgets the scene and everything recorded, as at a new start of the program.</summary>
        public static void Reset()
        {
            scene = null;
            sceneName = string.Empty;
            screenScene = null;
            pendingScene = null;
            coroutines.Clear();
            started.Clear();
            lock (log) log.Clear();
            lock (records) records.Clear();
            lock (errors) errors.Clear();
            screen = new List<Drawn>();
            quit = false;
            keyboard = null;
            GUI.skin = null;
            Input.down = Input.held = Input.up = false;
            Phone.activity = new Phone.Activity();
            Phone.billing = new Phone.AndroidPluginInApp();
        }

        public static T Component<T>() where T : MonoBehaviour
        {
            return scene == null ? null : scene.components.OfType<T>().FirstOrDefault();
        }

        public static void Record(string what)
        {
            lock (records) records.Add(what);
            if (echo) Console.WriteLine("[" + what + "]");
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                lock (errors) errors.Add(e.ToString());
                if (echo) Console.Error.WriteLine("[error] " + e.GetType().Name + ": " + e.Message);
            }
        }

        internal static MethodInfo FindMethod(Type t, string name, int parameters)
        {
            for (; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
                if (m != null) return m;
            }
            return null;
        }

        /// <summary>Starts a scene: the current one goes at once and the one named is loaded, then one frame runs.</summary>
        public static void Start(string name)
        {
            pendingScene = name;
            LoadPending();
            Frame();
        }

        static void LoadPending()
        {
            string name = pendingScene;
            pendingScene = null;
            coroutines.Clear();
            started.Clear();
            GUI.windows.Clear();
            try { Assembly.Load(new AssemblyName("Assembly-CSharp")); } catch (Exception) { }
            Type t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .FirstOrDefault(x => x.Name == name && typeof(MonoBehaviour).IsAssignableFrom(x));
            if (t == null) throw new ArgumentException("no scene script named " + name);
            scene = new GameObject(name);
            MonoBehaviour mb = null;
            Guard(() => mb = scene.AddComponent(t));
            if (mb != null) SetUpFields(mb);
            sceneName = name;
            Record("scene " + name);
        }

        /// <summary>As Unity does on load: null public GUIStyle and GUIContent fields get new instances, and
        /// null public Texture fields a blank placeholder named after the field.</summary>
        static void SetUpFields(MonoBehaviour mb)
        {
            foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(mb) != null) continue;
                if (f.FieldType == typeof(GUIStyle)) f.SetValue(mb, new GUIStyle());
                else if (f.FieldType == typeof(GUIContent)) f.SetValue(mb, new GUIContent());
                else if (f.FieldType == typeof(Texture) || f.FieldType == typeof(Texture2D)) f.SetValue(mb, new Texture2D(64, 64) { name = f.Name });
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, startFrame = frameCount };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            object w = c.wait;
            if (w is WaitForSeconds) return Time.time >= c.until;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is Coroutine) return ((Coroutine)w).done;
            return true;
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                if (c.waiting)
                {
                    if (!Ready(c)) return;
                    c.waiting = false;
                }
                IEnumerator e = c.stack.Peek();
                bool more = false;
                Guard(() => more = e.MoveNext());
                if (!more) { c.stack.Pop(); if (c.stack.Count == 0) { c.done = true; return; } continue; }
                object y = e.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                c.wait = y;
                c.waiting = true;
                if (y is WaitForSeconds) c.until = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        static void Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, 0);
            if (m != null) Guard(() => m.Invoke(mb, null));
        }

        /// <summary>One frame: Start for new components, Update, the coroutines (after Update, as in Unity), then OnGUI (windows last).</summary>
        public static void Frame()
        {
            if (quit) return;
            frameCount++;
            MonoBehaviour[] comps = scene == null ? new MonoBehaviour[0] : scene.components.ToArray();
            foreach (MonoBehaviour mb in comps)
                if (started.Add(mb)) Call(mb, "Start");
            foreach (MonoBehaviour mb in comps) Call(mb, "Update");
            foreach (Coroutine c in coroutines.ToArray())
                if (c.startFrame != frameCount) Step(c);
            coroutines.RemoveAll(c => c.done);
            GUI.record = new List<Drawn>();
            foreach (MonoBehaviour mb in comps)
            {
                GUI.BeginFrame();
                Call(mb, "OnGUI");
                Guard(GUI.RunWindows);
            }
            screen = GUI.record;
            screenScene = sceneName;
            Input.down = Input.up = false;
            Input.keyUp = KeyCode.None;
            GUI.clickAt = null;
            if (pendingScene != null) LoadPending();
        }

        /// <summary>After a scene change, one more frame so that the screen shows the new scene.</summary>
        static void Settle()
        {
            if (screenScene != sceneName) Frame();
        }

        public static void Frames(int n) { for (int i = 0; i < n && !quit; i++) Frame(); }

        /// <summary>Runs frames over that many simulated seconds, as fast as it can.</summary>
        public static void RunFor(float seconds) { Frames((int)Math.Ceiling(seconds * 30)); }

        /// <summary>Runs frames over that many real seconds, 30 a second, for the worker threads the game starts.</summary>
        public static void RunRealtime(float seconds)
        {
            Stopwatch w = Stopwatch.StartNew();
            for (int n = 1; n <= seconds * 30 && !quit; n++)
            {
                Frame();
                int ahead = (int)(n * 1000 / 30 - w.ElapsedMilliseconds);
                if (ahead > 0) Thread.Sleep(ahead);
            }
        }

        /// <summary>Runs frames until the condition holds or the real timeout passes.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 20)
        {
            Stopwatch w = Stopwatch.StartNew();
            while (!condition())
            {
                if (w.Elapsed.TotalSeconds > timeoutSeconds || quit) return false;
                Frame();
                Thread.Sleep(5);
            }
            return true;
        }

        static void Mouse(float x, float y) { Input.mousePosition = new Vector3(x, Screen.height - y, 0); }

        static void Press(float x, float y, Drawn target)
        {
            Mouse(x, y);
            Input.down = Input.held = true;
            Frame();
            Input.held = false;
            Input.up = true;
            if (target != null) GUI.clickAt = new Vector2(target.rect.x, target.rect.y);
            Frame();
            // The frame of the click is cut short by what the click does; the next one shows its result.
            if (target != null) Frame();
        }

        /// <summary>Clicks the n-th enabled button drawn with that label (its text, else its image's
        /// name, else its style's background name). False when the screen has no such button. Half a
        /// simulated second passes first, as a person takes to find the button; a tap at a point
        /// (ClickAt) has no such pause, so two of them make a double click.</summary>
        public static bool Click(string label, int n = 1)
        {
            RunFor(0.5f);
            List<Drawn> buttons = screen.Where(d => d.kind == "button" && d.enabled).ToList();
            List<Drawn> found = buttons.Where(d => d.text == label).ToList();
            if (found.Count == 0) found = buttons.Where(d => d.text.IndexOf(label, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            if (found.Count < n) return false;
            Drawn b = found[n - 1];
            Press(b.rect.x + b.rect.width / 2, b.rect.y + b.rect.height / 2, b);
            Settle();
            return true;
        }

        /// <summary>Presses and releases at a point; the topmost enabled button there is clicked.</summary>
        public static void ClickAt(float x, float y)
        {
            List<Drawn> buttons = screen.Where(d => d.kind == "button" && d.enabled).ToList();
            Drawn b = buttons.LastOrDefault(d => d.rect.Contains(new Vector2(x, y)));
            Press(x, y, b);
            Settle();
        }

        /// <summary>A drag is three frames: down at the first point, held at the second, up there. Half a
        /// simulated second passes first, as a hand takes to reach the tile, so that two drags in a
        /// row are not a double click.</summary>
        public static void Drag(float x1, float y1, float x2, float y2)
        {
            RunFor(0.5f);
            Mouse(x1, y1);
            Input.down = Input.held = true;
            Frame();
            Mouse(x2, y2);
            Frame();
            Input.held = false;
            Input.up = true;
            Frame();
            Settle();
        }

        public static void Key(KeyCode k) { Input.keyUp = k; Frame(); Settle(); }

        /// <summary>Fills the open keyboard with the text.</summary>
        public static bool Type(string text)
        {
            if (keyboard == null) return false;
            keyboard.text = text;
            Frame();
            Settle();
            return true;
        }

        /// <summary>Delivers a message to the scene's components by method name, as UnitySendMessage does.</summary>
        public static void Send(string method, string arg)
        {
            if (scene != null) scene.SendMessage(method, arg);
            Frame();
            Settle();
        }

        public static string ScreenText()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("== " + sceneName + " ==");
            foreach (Drawn d in screen) sb.AppendLine(d.ToString());
            return sb.ToString();
        }

        public static bool Shows(string text) { return screen.Any(d => d.text.Contains(text)); }
    }
}
