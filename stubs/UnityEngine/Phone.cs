// Stand-in for the phone side: AndroidJavaClass/AndroidJavaObject send each call, by method name, to a
// small C# stand-in chosen by the last part of the Java class name (the activity, the tracker, the
// in-app billing plugin, display metrics), and the on-screen keyboard. Ads, analytics, sign-in and
// billing are services that are not rebuilt: these keep the state the game asks for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal object target;

        internal AndroidJavaObject(object t) { target = t; }

        public AndroidJavaObject(string className, params object[] args) { target = Phone.Create(className, args); }

        static object Unwrap(object a) { AndroidJavaObject j = a as AndroidJavaObject; return j != null ? j.target : a; }

        object Invoke(string method, object[] args)
        {
            // The method is picked by name and argument count only, taking the first match, unlike
            // Unity, which matches a JNI signature built from the argument types.
            MethodInfo m = target.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            if (m == null) throw new MissingMethodException(target.GetType().Name, method);
            return m.Invoke(target, args.Select(Unwrap).ToArray());
        }

        static T Wrap<T>(object r)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(r);
            return (T)r;
        }

        public void Call(string method, params object[] args) { Invoke(method, args); }
        public T Call<T>(string method, params object[] args) { return Wrap<T>(Invoke(method, args)); }
        public T Get<T>(string field) { return Wrap<T>(target.GetType().GetField(field).GetValue(target)); }
        public T GetStatic<T>(string field) { return Wrap<T>(target.GetType().GetProperty(field, BindingFlags.Static | BindingFlags.Public).GetValue(null)); }
        /// <summary>
        /// Dispose does nothing here, unlike Unity, which releases the Java object reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Phone.Create(className, null)) { }
    }

    public static class AndroidJNI
    {
        /// <summary>
        /// Always gives 0 without attaching anything, unlike Unity, which attaches the calling
        /// thread to the Java VM.
        /// </summary>
        public static int AttachCurrentThread() { return 0; }
        public static int PushLocalFrame(int capacity) { return 0; }
        public static IntPtr PopLocalFrame(IntPtr result) { return result; }
    }

    public enum iPhoneKeyboardType { Default }

    /// <summary>The keyboard that the host's typing fills.</summary>
    public class iPhoneKeyboard
    {
        public string text;
        public bool active;

        /// <summary>
        /// Only the text is kept: the keyboard type, autocorrection, multiline and secure flags are
        /// ignored, unlike Unity, which applies them to the system keyboard.
        /// </summary>
        public static iPhoneKeyboard Open(string text, iPhoneKeyboardType type, bool autocorrection, bool multiline, bool secure)
        {
            Host.keyboard = new iPhoneKeyboard { text = text, active = true };
            return Host.keyboard;
        }
    }

    public static class Phone
    {
        public static Activity activity = new Activity();
        public static AndroidPluginInApp billing = new AndroidPluginInApp();

        internal static object Create(string javaClass, object[] args)
        {
            string last = javaClass.Substring(javaClass.LastIndexOf('.') + 1);
            switch (last)
            {
                case "UnityPlayer": return new UnityPlayer();
                case "Alerts": return new Alerts();
                case "AndroidPluginInApp": return billing;
                case "DisplayMetrics": return new DisplayMetrics();
            }
            throw new ArgumentException("no phone stand-in for " + javaClass);
        }

        public class UnityPlayer
        {
            public static Activity currentActivity { get { return activity; } }
        }

        public class DisplayMetrics
        {
            public float density = 1.5f, scaledDensity = 1.5f, xdpi = 240, ydpi = 240;
            public int densityDpi = 240, widthPixels = 480, heightPixels = 800;
        }

        /// <summary>
        /// getMetrics leaves the given object unchanged, unlike Android, which fills it with the
        /// screen's values, so callers read only the DisplayMetrics defaults, 480x800 at 240 dpi.
        /// </summary>
        public class Display { public void getMetrics(DisplayMetrics m) { } }
        public class WindowManager { public Display getDefaultDisplay() { return new Display(); } }

        /// <summary>Analytics: page views are recorded.</summary>
        public class Alerts
        {
            public void initialize(string a, string b, string c, string d, string url, string e, string f) { }
            public void trackPageView(string page) { Host.Record("trackPageView " + page); }
            public void trackStop() { }
        }

        /// <summary>Billing answers unpaid: buy changes nothing, and only a test's own call to MarkBought makes a product bought.</summary>
        public class AndroidPluginInApp
        {
            readonly HashSet<string> bought = new HashSet<string>();
            public void MarkBought(string product) { bought.Add(product); }
            public void initData(Activity activity, string prefs) { }
            public bool init(string key, Activity a, Activity b, string prefs) { return true; }
            public bool purchased(string product) { return bought.Contains(product); }
            public bool buy(string product, string payload) { Host.Record("buy " + product); return false; }
        }

        public class Activity
        {
            public bool adsSetUp, adShown, adsDisabled;
            public int interstitials;
            bool loggedIn, friendsAsked;

            /// <summary>GAME_SOCIAL_ACCOUNT is "id,name,email"; with none set, login fails.</summary>
            static string Account { get { return Environment.GetEnvironmentVariable("GAME_SOCIAL_ACCOUNT") ?? string.Empty; } }

            /// <summary>GAME_SOCIAL_FRIENDS is "id:name;id:name;...".</summary>
            static string[][] Friends
            {
                get
                {
                    string f = Environment.GetEnvironmentVariable("GAME_SOCIAL_FRIENDS") ?? string.Empty;
                    return f.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(new[] { ':' }, 2)).ToArray();
                }
            }

            static string Photo(string id) { return "http://graph.facebook.com/" + id + "/picture"; }

            public WindowManager getWindowManager() { return new WindowManager(); }
            public void setupAds(string key, string pos) { adsSetUp = true; }
            public void createInterstitial(string id) { }
            public void showAd() { if (!adsDisabled) adShown = true; }
            public void hideAd() { adShown = false; }
            public void disableAds() { adsDisabled = true; adShown = false; }
            public void showInterstitial() { interstitials++; Host.Record("interstitial shown"); }
            public int getAdHeight() { return 50; }
            public string getIDPartida() { return Environment.GetEnvironmentVariable("GAME_PENDING_MATCH") ?? string.Empty; }
            public void startC2DMReceiver(string url) { }
            public bool isOnline() { return Application.internetReachability != NetworkReachability.NotReachable; }
            public void shareIntent(string title, string body) { Host.Record("share " + title + " | " + body); }

            public void login() { loggedIn = Account.Split(',').Length >= 3; Host.Record("social login " + (loggedIn ? "ok" : "failed")); }
            public void logout() { loggedIn = false; friendsAsked = false; }
            public int getStatusLogin() { return loggedIn ? 0 : 1; }
            public bool getStatusPost() { return loggedIn; }
            public bool getStatusRequest() { return loggedIn; }
            public bool isSessionValid() { return loggedIn; }
            public string getMe() { return loggedIn ? Account : string.Empty; }
            public void getFriendsAsync() { friendsAsked = loggedIn; }
            public int getFriendsNumber() { return friendsAsked ? Friends.Length : -1; }
            public string getFriendID(int i) { return Friends[i][0]; }
            public string getFriendPhoto(int i) { return Photo(Friends[i][0]); }
            public string getFriendName(int i) { return Friends[i][1]; }
            public string getFriends() { return loggedIn ? string.Join("#", Friends.Select(f => f[0] + "," + f[1] + "," + Photo(f[0]))) : string.Empty; }
            public void post(string id) { Host.Record("post " + id); }
            public void post(string id, string link, string description) { Host.Record("post " + id + " " + description); }
            public void postOnUserBehalf(string link, string message) { Host.Record("autopost " + message); }
            public void request() { Host.Record("request"); }
            public void request(string id) { Host.Record("request " + id); }
        }
    }
}
