using UnityEngine;

public class inApp : MonoBehaviour {
	
	private static bool goodInit = false;
	private static AndroidJavaObject androidInApp;
	private static AndroidJavaObject currentActivity;
	private static bool dataInit = false;
	private static string base64EncodedPublicKey = "YOUR_BILLING_PUBLIC_KEY";
	public static bool purchased(string idProduct){
		if(!dataInit){
			initInAppWithoutInApp();
		}
		return androidInApp.Call<bool>("purchased", idProduct);
	}
	
	public static void purchase(string idProduct){
		if(goodInit){
			androidInApp.Call<bool>("buy", idProduct, "developerPayload");
		}
	}
	
	public static void initInAppWithoutInApp(){
		if(dataInit){
			return;
		}
		dataInit = true;
		AndroidJNI.AttachCurrentThread ();
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
        currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
		androidInApp = new AndroidJavaObject("com.melrotia.AndroidPluginInApp.AndroidPluginInApp");
		androidInApp.Call("initData",currentActivity, "NumbrabblePrefs");
	}
	
	public static bool initInApp(){
		if(goodInit){
			return goodInit;
		}
		AndroidJNI.AttachCurrentThread ();
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
        currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
		androidInApp = new AndroidJavaObject("com.melrotia.AndroidPluginInApp.AndroidPluginInApp");
		goodInit = androidInApp.Call<bool>("init", base64EncodedPublicKey, currentActivity, currentActivity, "NumbrabblePrefs");
		dataInit = true;
		return goodInit;
	}
	
}

public class mobileIntegration {
	
	public  const string PREFS_NAME = "NumbrabblePrefs"; 
	public  const string ANALYTICS_KEY = "YOUR_ANALYTICS_KEY"; 
	public  const string BANNERS_KEY = "YOUR_BANNERS_KEY"; 
	public static AndroidJavaObject androidTracker;
	public static AndroidJavaObject currentActivity;
   	public static string MARKET_URL = "market://details?id=com.melrotia.angrynumbers";
	public static string PRODUCT_ID = "13";
	public static bool initialized = false;
	public static bool banners_initialized = false;
	public static float ad_time = 0f;
	public static bool bannerHidden = false;
	public static bool isLite = false;
   	private static bool is_tablet = true;
    public static bool isTablet(){return is_tablet;}
	
    private static void checkIsTablet(){
		DisplayMetricsAndroid();
		if(RealSizeX > 5f){
			is_tablet = true;
		}else{
			is_tablet = false;
		}
	}
	
	public static void inicializar(string url,bool lite){
		if(!initialized){
			MARKET_URL = url;
			isLite = lite;
			AndroidJNI.AttachCurrentThread ();
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"); 
	        currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"); 
			androidTracker = new AndroidJavaObject("com.melrotia.androidtracker.Alerts", new object[]{currentActivity, PREFS_NAME, ANALYTICS_KEY});
			initGame();
    		checkIsTablet();
			initialized = true;
		}		
	}
	
    public static void initGame(){
		androidTracker.Call("initialize",
							LocaleManager.getLiteral("Do you like this game?"),
							LocaleManager.getLiteral("You can help us"),
							LocaleManager.getLiteral("Rate it now"),
							LocaleManager.getLiteral("Maybe later"),
							MARKET_URL,
							"Changelog v.",
							string.Empty);
	}
	
	public static void trackPageView(string page){
		if(androidTracker != null){
			androidTracker.Call("trackPageView",page);
		}
	}
	
	public static void trackStop(){
		if(androidTracker != null){
			androidTracker.Call("trackStop");
		}
	}
	
	public static int getAdHeight(){
		if(currentActivity != null && isLite){
			return currentActivity.Call<int>("getAdHeight") + 5;
		}else{
			return 0;
		}
	}
	
	public static string getIDPartida(){
		if(currentActivity != null ){
			return currentActivity.Call<string>("getIDPartida");
		}else{
			return string.Empty;
		}
	}
	
	public static bool ads_initiated = false;
	public static void initAds(){
		if(ads_initiated){
			return;
		}
		if(currentActivity != null && isLite){
			currentActivity.Call("setupAds",BANNERS_KEY,"BC");
			currentActivity.Call("createInterstitial","YOUR_INTERSTITIAL_ID");
		}
		showAd();
		ads_initiated  = true;
	}

	public static void showAd(){
		if(currentActivity != null && isLite){
			if(!banners_initialized){
				banners_initialized = true;
			}
			ad_time = Time.realtimeSinceStartup;
			bannerHidden = false;
			currentActivity.Call("showAd");
		}
	}

	public static void showInterstitial(){
		if(currentActivity != null && Globals.isLite){
			currentActivity.Call("showInterstitial");
		}
	}

	public static void autoHideAd(float time_hide){
		if(currentActivity != null && isLite){
			float dif = Time.realtimeSinceStartup - ad_time;
			if(dif > time_hide && !bannerHidden){
				bannerHidden = true;
				hideAd();
			}
		}
	}

	public static void hideAd(){
		if(currentActivity != null && isLite){
			currentActivity.Call("hideAd");
		}
	}

	public static void hideAdAlways(){
		if(currentActivity != null){
			currentActivity.Call("hideAd");
		}
	}

	public static void disableAds(){
		if(currentActivity != null && isLite){
			currentActivity.Call("disableAds");
		}
	}

	public static void startC2DM(string url_receive_id){
		if(currentActivity != null){
			Debug.Log("startC2DM = " + url_receive_id);
			currentActivity.Call("startC2DMReceiver",url_receive_id);
		}
	}

	public static string[] getContacts(){
		return new string[0];
	}
	
	public static float Density { get; protected set; }
	public static int DensityDPI { get; protected set; }
	public static int HeightPixels { get; protected set; }
	public static int WidthPixels { get; protected set; }
	public static float ScaledDensity { get; protected set; }
	public static float XDPI { get; protected set; }
	public static float YDPI { get; protected set; }
	public static float RealSizeX { 
		get{
			return WidthPixels / XDPI;
		}
		protected set{
			
		} 
	}
	public static float RealSizeY { 
		get{
			return HeightPixels / YDPI;
		} 
		protected set{
		} 
	} 
	
	public static void DisplayMetricsAndroid()
    {
	#if UNITY_ANDROID
        if (Application.platform != RuntimePlatform.Android)
            return;

        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaClass displayMertics = new AndroidJavaClass("android.util.DisplayMetrics"))
        using (AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics"))
        using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        using (AndroidJavaObject windowManager = currentActivity.Call<AndroidJavaObject>("getWindowManager"))
        using (AndroidJavaObject display = windowManager.Call<AndroidJavaObject>("getDefaultDisplay"))
        {
            display.Call("getMetrics", metrics);
            Density = metrics.Get<float>("density");
            DensityDPI = metrics.Get<int>("densityDpi");
            HeightPixels = metrics.Get<int>("heightPixels");
            WidthPixels = metrics.Get<int>("widthPixels");
            ScaledDensity = metrics.Get<float>("scaledDensity");
            XDPI = metrics.Get<float>("xdpi");
            YDPI = metrics.Get<float>("ydpi");
        }
     #endif
    }


	public static string id_banner = string.Empty;
	public static string titulo = string.Empty;
	public static string descripcion = string.Empty;
	
	public static void GetCrossPromotion(){
		try{
			string text = HTTPRequest.getResponse("http://www.melrotia.example/banner_server.php?id_producto=" + PRODUCT_ID + "&accion=impresion&platform=" + Application.platform.ToString().ToLower() );
			bool correct = false;
			System.Collections.Generic.Dictionary<string,object> doc = (System.Collections.Generic.Dictionary<string,object>)fastJSON.JsonParser.JsonDecode( text, ref correct);
			if(correct && doc["codigo"].ToString() == "1"){
				id_banner = doc["id_banner"].ToString();
				titulo = doc["titulo"].ToString();
				descripcion = doc["descripcion"].ToString();
				int shown = PlayerPrefs.GetInt("CrossPromoShown" + id_banner,0);
				if(shown == 0){
					PlayerPrefs.SetInt("CrossPromoShown" + id_banner,1);
					PlayerPrefs.Save();
				}else{
					id_banner = string.Empty;	
				}
			}
		}catch(System.Exception){
			id_banner = string.Empty;
		}
	}
	
	public static void login(){
		if(currentActivity != null){
			currentActivity.Call("login");
		}
	}
	
	public static void logout(){
		if(currentActivity != null){
			currentActivity.Call("logout");
		}
	}
	
	public static int getStatusLogin(){
		int ret = -1;
		if(currentActivity != null){
			ret = currentActivity.Call<int>("getStatusLogin");
		}
		return ret;
	}
	
	public static bool getStatusPost(){
		bool ret = false;
		if(currentActivity != null){
			ret = currentActivity.Call<bool>("getStatusPost");
		}
		return ret;
	}
	
	public static bool getStatusRequest(){
		bool ret = false;
		if(currentActivity != null){
			ret = currentActivity.Call<bool>("getStatusRequest");
		}
		return ret;
	}
	
	public static bool isSessionValid(){
		bool ret = false;
		if(currentActivity != null){
			ret = currentActivity.Call<bool>("isSessionValid");
		}
		return ret;
	}
	
	public static string getMe(){
		string ret = string.Empty;
		if(currentActivity != null){
			ret = currentActivity.Call<string>("getMe");
		}
		return ret;
	}
	
	public static void getFriendsAsync(){
		if(currentActivity != null){
			currentActivity.Call("getFriendsAsync");
		}
	}
	
	public static bool FriendsLoading = false;
	public static string[,] friends_ext;
	
	public static void FriendsLoaded(string p1){
		FriendsLoading = false;
		string[] friends = p1.Split("#".ToCharArray());
		int length = friends.Length;
		friends_ext = new string[length,3];
		for(int c=0;c<length;c++){
			if(friends[c] != string.Empty){
				string[] data = friends[c].Split(",".ToCharArray());
				if(data.Length >= 3){
					friends_ext[c,0] = data[0];
					friends_ext[c,1] = data[2];
					friends_ext[c,2] = data[1];
				}
			}
		}
	}
	
	public static bool isFriendsLoading(){
		if(currentActivity != null){
			int req = currentActivity.Call<int>("getFriendsNumber");
			if(req == -1){
				return true;
			}
			return false;
		}
		return true;
	}
	
	public static string[,] loadFriends(){
		string[,] ret = new string[0,0];
		if(!isFriendsLoading()){
			if(currentActivity != null){
				int req = currentActivity.Call<int>("getFriendsNumber");
				ret = new string[req,3];
				for(int c=0;c<req;c++){
					AndroidJNI.PushLocalFrame( 10 );
					ret[c,0] = currentActivity.Call<string>("getFriendID",c);
					ret[c,1] = currentActivity.Call<string>("getFriendPhoto",c);
					ret[c,2] = currentActivity.Call<string>("getFriendName",c);
					AndroidJNI.PopLocalFrame ( System.IntPtr.Zero );
				}
			}
		}
		return ret;
	}
	
	public static string getFriends(){
		string ret = string.Empty;
		if(currentActivity != null){
			ret = currentActivity.Call<string>("getFriends");
		}
		return ret;
	}
	
	public static void post(string id_amigo,string link,string description){
		if(currentActivity != null){
			currentActivity.Call("post",id_amigo,link,description);
		}
	}
	
	public static void autoPost(string message){
		if(currentActivity != null){
			currentActivity.Call("postOnUserBehalf","http://www.melrotia.example/en/numberisland/redir",message);
		}
	}
	
	public static void post(string id_amigo){
		if(currentActivity != null){
			currentActivity.Call("post",id_amigo);
		}
	}
	
	public static void request(){
		if(currentActivity != null){
			currentActivity.Call("request");
		}
	}
	
	public static void request(string id_amigo){
		if(currentActivity != null){
			currentActivity.Call("request",id_amigo);
		}
	}
	
	public static bool isOnline(){
		bool ret = false;
		if(currentActivity != null){
			ret = currentActivity.Call<bool>("isOnline");
		}
		return ret;
	}
	
	public static void shareIntent(string title,string body){
		if(currentActivity != null){
			currentActivity.Call("shareIntent",title,body);
		}
	}
	
	public static void checkVersionComplete(){
		int cVC = PlayerPrefs.GetInt("VersionCompleteInit",0);
		if(cVC == 0){
			PlayerPrefs.SetInt("VersionCompleteInit",1);
			initInApp();
		}
		if(inApp.purchased("com.melrotia.angrynumbers.removeads")){
			Globals.isLite = false;
			isLite = false;			
			return;
		}
	}
    private static int correctInit = 0;
	public static void initInApp(){
		if(correctInit != 1){
        	correctInit = (inApp.initInApp())?1:-1;
			if(inApp.purchased("com.melrotia.angrynumbers.removeads")){
				Globals.isLite = false;
				isLite = false;
			}
		}
	}
	
	public static void purchaseComplete(){
		if(!isLite){
			return;
		}
		if(correctInit == 1){
			inApp.purchase("com.melrotia.angrynumbers.removeads");
		}
	}
	
	private static bool ads_purchased = false;
	private static bool ads_init = false;	
	public static void checkInApp(){
		if(!ads_init){
			ads_init = true;
			initAds();
		}
		inApp.initInAppWithoutInApp();
		if(inApp.purchased("com.melrotia.angrynumbers.removeads")){
			if(!ads_purchased){
				Globals.isLite = false;
				isLite = false;			
				hideAdAlways();
				ads_purchased = true;
			}
		}else{
			Globals.isLite = true;
			isLite = true;			
		}
	}
	
	public static byte[] loadTextureCache(string name){
		if(System.IO.File.Exists(Application.temporaryCachePath + "/" + name)){
			return System.IO.File.ReadAllBytes(Application.temporaryCachePath + "/" + name);
		}else{
			return null;	
		}
	}
	public static void saveTextureCache(string name,byte[] bytes){
		System.IO.File.WriteAllBytes(Application.temporaryCachePath + "/" + name,bytes);
	}
}
namespace HTTP{
	public enum RequestState
	{
		Waiting,
		Reading,
		Done
	}
}
