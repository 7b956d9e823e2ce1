/*
 * Login screen for username and password that also offers a Facebook route through the StartLogin
 * scene. OnGUI draws the fields and starts the loadLogin coroutine on submit. loadLogin sends the
 * credentials and, on success, stores the session in WebSystem and PlayerPrefs before calling
 * WebSystem.startGame. The loading flag swaps the submit button for a spinner while a request is
 * in flight.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using Boo.Lang;
[System.Serializable]
public class LoginUser : MonoBehaviour {
	public string result;
	public string user = string.Empty;
	public string pass = string.Empty;
	/// <summary>
	/// Stays -1 until a reply arrives, then holds the server's error code; any positive value shows
	/// the incorrect login label.
	/// </summary>
	public int response = -1;
	public bool loading;
	public bool loading2;
	public int state;
	public GUIContent next;
	public GUIContent logi;
	private Rect rect_black;
	public Texture text_black;
	private GUIStyle labst;	
	public Texture fb_text;
	private GUIStyle fb_style;

	public virtual void Start () {
		Globals.Init();
		state = 0;
		mobileIntegration.trackPageView("LoginUser");
		next = new GUIContent(LocaleManager.getLiteral( "Next"), Resources.Load("Textures/ic_next") as Texture);
		logi = new GUIContent(LocaleManager.getLiteral( "Enter"), Resources.Load("Textures/ic_login") as Texture);
		Styles.getGUIStyleH1();
		// Width is 440 design units scaled by wpx, and the height keeps the texture's aspect ratio
		// at that width.
		rect_black = new Rect(Styles.wpx*20, 0, 440f*Styles.wpx, text_black.height*440f*Styles.wpx/text_black.width);
		labst = Styles.getGUIStyleLabel();
		fb_style = new GUIStyle();
    		fb_style.normal.background = (fb_text as Texture2D);
	}

	public virtual void Update () {
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
			Application.LoadLevel ("StartLogin");
	}

	public virtual void OnGUI () {
		Styles.loadSkin();
		Styles.showTitle(LocaleManager.getLiteral("Enter your login"), false, true, "StartLogin");
		rect_black.y = Styles.getTitleHeight()+Styles.wpy*20;
		rect_black.height = Screen.height - rect_black.y - Styles.wpy*20;
		if(Globals.isLite) rect_black.height-=80;
		Color guiColor = GUI.color;
		guiColor.a=0.5f;
		GUI.color = guiColor;
		guiColor = GUI.color;
		guiColor.a=1;
		GUI.color = guiColor;
		GUILayout.Space(Styles.wpy*20f);
		GUILayout.BeginHorizontal();
		GUILayout.Space(Styles.wpx*20f);
		GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
		// Height in design units that keeps the Facebook image's aspect ratio at a width of 380.
		// Because the division is integer, a 760x200 image gives exactly 100, while a 700x200
		// image truncates 108.57 to 108.
		float h = 380*fb_text.height/fb_text.width;
		// Clicks are ignored while loading2 is set.
		if (GUI.Button (new Rect (Styles.wpx*50f, Styles.wpy*140f, Styles.wpx*380f, Styles.wpy*h), string.Empty, fb_style) && !loading2) {
			StartLogin.force_fb_login = true;
			Application.LoadLevel ("StartLogin");
		}
		// Reserves layout space for the Facebook button, because a button with an absolute
		// rectangle takes no space in the layout flow.
		GUILayout.Space(Styles.wpy*(h+30));
		Styles.showLabelShadow(LocaleManager.getLiteral("Enter your username"));
		user = GUIExtras.InputText(user, false, 62, 0);
		GUILayout.Space(Styles.wpy*20f);
		Styles.showLabelShadow(LocaleManager.getLiteral("Enter your password"));
		pass = GUIExtras.InputText(pass, true, 62, 1);
		GUILayout.Space(Styles.wpy*20f);
		if (response > 0) {			
			GUILayout.Space(Styles.wpx*20f);
			GUIStyle style = Styles.getGUIStyleLabel();
			style.alignment=TextAnchor.UpperCenter;
			GUILayout.Label ("Incorrect login", Styles.getGUIStyleLabel ());
			style.alignment=TextAnchor.UpperLeft;
		}
		GUILayout.Space(Styles.wpy*20f);
		if (!loading) {
			if (GUILayout.Button (logi, Styles.getGUIStyleButton(ImagePosition.ImageLeft))) {
				// Hides the on-screen keyboard and clears the field selection so no input field
				// keeps focus during the request.
				if(GUIExtras.keyboard!=null) GUIExtras.keyboard.active = false;
		  		GUIExtras.fieldSelected=-1;
				StartCoroutine (loadLogin (user, pass));
			}
		} else GUIExtras.Loading();
		GUILayout.EndVertical();
		GUILayout.Space(Styles.wpx*20f);
		GUILayout.EndHorizontal();
		if (loading2) GUIExtras.LoadingScreen();
	}

	public virtual IEnumerator loadLogin(string user, string pass) {		
		loading = true;
		// The key is computed from the same user and pass and sent along with the escaped
		// credentials.
		WWW w = new WWW (WebSystem.baseURL+"login.php?user="+WWW.EscapeURL(user)+"&pass="+WWW.EscapeURL(pass)+"&key="+WebSystem.calculateKey(user, pass));
		yield return w;		
		string message = Encoding.UTF8.GetString(w.bytes);
		Hashtable topResponse = JSONParse.JSONParse(message) as Hashtable;
		// A failed request or a reply that is not JSON ends the wait.
		if (topResponse == null) { loading = false; yield break; }
		// Error code 0 means success, and any other value is a failed login.
		response = int.Parse(topResponse["codigo_error"].ToString());
		if (response == 0) {
			WebSystem.UID = topResponse["uid"].ToString();
			WebSystem.alias = topResponse["alias"].ToString();
			WebSystem.id_usuario = int.Parse(topResponse["id_usuario"].ToString());
			WebSystem.is_facebook = false;
			// The session values are also written to PlayerPrefs, and Save commits them right
			// away.
			PlayerPrefs.SetString("UID", WebSystem.UID);
			PlayerPrefs.SetString("alias", WebSystem.alias);
			PlayerPrefs.SetInt("id_usuario", WebSystem.id_usuario);
			PlayerPrefs.SetInt("is_facebook", 0);
			PlayerPrefs.Save();
			WebSystem.startGame();
		} else {
			state = 0;
			loading = false;
		}
	}
}
