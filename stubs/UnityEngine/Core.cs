// Stand-in for the Unity engine (scenes, objects, behaviours, time, input, application). Not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name = string.Empty;
        public override string ToString() { return name; }
    }

    public class GameObject : Object
    {
        public readonly List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string n) { name = n; }

        public MonoBehaviour AddComponent(Type t)
        {
            MonoBehaviour mb = (MonoBehaviour)Activator.CreateInstance(t);
            mb.gameObject = this;
            components.Add(mb);
            return mb;
        }

        /// <summary>Calls the named method on every component that has it, as Unity's SendMessage.</summary>
        public void SendMessage(string method, object arg = null)
        {
            // Unity reports an error when no component has the method. This stub skips that case
            // silently.
            foreach (MonoBehaviour mb in components.ToArray())
            {
                MethodInfo m = Host.FindMethod(mb.GetType(), method, arg == null ? 0 : 1) ?? Host.FindMethod(mb.GetType(), method, 0);
                if (m != null) Host.Guard(() => m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }));
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public class Behaviour : Component { }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal bool done, waiting;
        internal object wait;
        internal float until;
        internal int startFrame;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float s) { seconds = s; }
    }

    public class MonoBehaviour : Behaviour
    {
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Host.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) throw new MissingMethodException(GetType().Name, methodName);
            return Host.StartCoroutine(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }));
        }
    }

    public enum RuntimePlatform { Android, WindowsEditor }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum KeyCode { None, Escape }

    public static class Application
    {
        /// <summary>
        /// This is always Android here, whereas Unity reports the platform that is actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>GAME_NETWORK=none makes the phone offline.</summary>
        public static NetworkReachability internetReachability
        {
            get { return Environment.GetEnvironmentVariable("GAME_NETWORK") == "none" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>The data folder comes from GAME_DATA_DIR (default ./data).</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string temporaryCachePath
        {
            get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; }
        }

        public static string loadedLevelName { get { return Host.sceneName; } }
        public static bool isLoadingLevel { get { return Host.pendingScene != null; } }

        public static void LoadLevel(string name) { Host.pendingScene = name; }

        /// <summary>
        /// Unity opens the URL, but this stub only records it.
        /// </summary>
        public static void OpenURL(string url) { Host.Record("OpenURL " + url); }

        public static void ExternalCall(string functionName, params object[] args)
        {
            Host.Record("ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
        }

        public static void Quit() { PlayerPrefs.Save(); Host.quit = true; Host.Record("Quit"); }
    }

    public static class Time
    {
        /// <summary>
        /// Unity measures elapsed game time, but here time advances a fixed 1/30 s per frame.
        /// </summary>
        public static float time { get { return Host.frameCount / 30f; } }
        public static float deltaTime { get { return 1f / 30f; } }
        public static float realtimeSinceStartup { get { return (float)Host.clock.Elapsed.TotalSeconds; } }
    }

    public static class Screen
    {
        /// <summary>
        /// This is fixed at 480x800 here, whereas Unity gives the real screen size.
        /// </summary>
        public static int width { get { return 480; } }
        public static int height { get { return 800; } }
    }

    public static class Input
    {
        internal static bool down, held, up;
        internal static KeyCode keyUp;
        /// <summary>Mouse position with y counted from the bottom, as in Unity.</summary>
        public static Vector3 mousePosition;

        public static bool GetMouseButtonDown(int b) { return b == 0 && down; }
        public static bool GetMouseButton(int b) { return b == 0 && held; }
        public static bool GetMouseButtonUp(int b) { return b == 0 && up; }
        public static bool GetKeyUp(KeyCode k) { return k != KeyCode.None && keyUp == k; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string s = message == null ? "Null" : message.ToString();
            lock (Host.log) Host.log.Add(s);
            if (Host.echo) Console.WriteLine("[log] " + s);
        }
    }

    public static class Random
    {
        static readonly System.Random rnd = new System.Random();
        public static int Range(int min, int max) { lock (rnd) return max <= min ? min : rnd.Next(min, max); }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
    }
}
