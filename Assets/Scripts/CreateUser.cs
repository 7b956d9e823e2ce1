/*
 * Runs the new-account screen. OnGUI draws a Facebook button that reopens StartLogin with forced
 * Facebook login, the username and email fields, and a Register button that starts loadCreate.
 * loadCreate sends both fields with a computed key and stores the server's code in response for
 * OnGUI to show as a message. On code 0 it saves the account identity to WebSystem and
 * PlayerPrefs, then chains to RefreshContacts, which posts friend ids and starts the game. The
 * coroutines set loading and loading2, and OnGUI reads them to ignore repeat presses and show
 * progress views.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class CreateUser : MonoBehaviour {
 public string result;
 public string user;
 public string email; 
 /// <summary>
 /// Starts at -1 from the constructor. OnGUI shows a message only for values above 0, and 0 marks
 /// success, so neither -1 nor 0 displays anything.
 /// </summary>
 public int response;
 public bool loading;
 public bool loading2;
 public int state;

 public GUIContent next;
 public GUIContent logi;
 public Texture fb_text;
 private GUIStyle fb_style;

 public CreateUser() : base() {
  user = String.Empty;
  email = String.Empty;
  response = -1;
 }
 
 public virtual void Start() {
  Globals.Init();

  mobileIntegration.trackPageView("CreateUser");
  
  next = new GUIContent(LocaleManager.getLiteral("Next"), Resources.Load("Textures/ic_next") as Texture);
  logi = new GUIContent(LocaleManager.getLiteral("Register"), Resources.Load("Textures/ic_newuser") as Texture);
  
  fb_style = new GUIStyle();
  fb_style.normal.background = fb_text as Texture2D;
 }

 public virtual void Update() {
  if (Application.platform == RuntimePlatform.Android) {
   if (Input.GetKeyUp(KeyCode.Escape)) {
    Application.LoadLevel("StartLogin");
   }
  }
 }
 
 public virtual void OnGUI() {
  Styles.loadSkin();
  Styles.showTitle(LocaleManager.getLiteral("Create a new user"), false, true, "StartLogin");

  GUILayout.Space(Styles.wpy*20);
  GUILayout.BeginHorizontal();
  	GUILayout.Space(Styles.wpx*30);
  	GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
  	
  	if (Application.internetReachability == NetworkReachability.NotReachable) {
   		Styles.showLabelShadow(LocaleManager.getLiteral("You need to be connected"));
  	} else {
   
   		// Button height at 380 design units wide, keeping the texture's aspect ratio. The division
   		// is done on ints before conversion to float, so a 400x150 texture gives 380*150/400 =
   		// 142, not 142.5.
   		float pos_h = 380*fb_text.height/fb_text.width;

   		// Placed with an absolute Rect outside the layout. The !loading2 test runs after the call,
   		// so the button still draws and takes clicks but does nothing while contacts are being
   		// sent.
   		if (GUI.Button(new Rect(Styles.wpx*50, Styles.wpy*(100 + 20 + 20), Styles.wpx*(380), Styles.wpy*(pos_h)), "", fb_style) && !loading2) {
   			StartLogin.force_fb_login = true;
     			Application.LoadLevel("StartLogin");
   		}
   
   		// Reserves the button's height plus 50 in the layout so the fields start below the
   		// absolutely placed button.
   		GUILayout.Space(Styles.wpy*(pos_h+50));

   		Styles.showLabelShadow(LocaleManager.getLiteral("enter username"));
   		user = GUIExtras.InputText(user, false, 62, 2);
   		GUILayout.Space(Styles.wpy*20);
   
   		Styles.showLabelShadow(LocaleManager.getLiteral("enter your email"));
   		email = GUIExtras.InputText(email, false, 62, 3);
   		GUILayout.Space(Styles.wpy*20);
   
   		// A press while a request is pending is ignored.
   		if (GUILayout.Button(logi, Styles.getGUIStyleButton(ImagePosition.ImageAbove, 0)) && !loading) {
     			StartCoroutine(loadCreate(user, email));
   		}
   
   		// Codes 2xx concern the email and 3xx the username. Any other positive code, such as 500,
   		// becomes "Error in process: 500", which goes to the localizer as a whole string.
   		if (response > 0) {
     			String desc = String.Empty;
     			if (response == 201) {
       				desc = "You should enter your email";
     			} else if (response == 202) {
       				desc = "The email is incorrect";
     			} else if (response == 203) {
       				desc = "This email is already registered";
     			} else if (response == 301) {
       				desc = "You should enter your username";
     			} else if (response == 302) {
       				desc = "This username is already registered";
     			} else if (response == 303) {
       				desc = "Wrong username";
     			} else {
       				desc = String.Concat("Error in process: ", response);
     			}
     			desc = LocaleManager.getLiteral(desc);
     			GUILayout.Space(Styles.wpx*20);
     			GUIStyle labelStyle = Styles.getGUIStyleLabel();
     			labelStyle.alignment = TextAnchor.UpperCenter;
     			GUIStyle errorStyle = labelStyle;
     			// Zeroing green and blue tints the label red. Afterwards both are set to 1 rather
     			// than back to their earlier values.
     			Color errorColor = GUI.color;
     			errorColor.g = 0;
     			GUI.color = errorColor;
     			Color color = GUI.color;
     			color.b = 0;
     			GUI.color = color;
     			GUILayout.Label(desc, Styles.getGUIStyleLabel());
     			errorStyle.alignment = TextAnchor.UpperLeft;
     			Color color2 = GUI.color;
     			color2.g = 1;
     			GUI.color = color2;
     			Color color3 = GUI.color;
     			color3.b = 1;
     			GUI.color = color3;
   		}
   
   		if (loading) {
    		 		GUIExtras.Loading();
   		}
  	}
  	GUILayout.EndVertical();
  	GUILayout.Space(Styles.wpx*30);
  GUILayout.EndHorizontal();
  if (loading2) {
   GUIExtras.LoadingScreen();
  }
 }

 public virtual IEnumerator loadCreate(String user, String email) {
  loading = true;
  // Both fields are URL-escaped, and the key is computed from the same unescaped pair.
  WWW www = new WWW(WebSystem.baseURL + "createuser.php" + "?user=" + WWW.EscapeURL(user) 
   +"&email=" + WWW.EscapeURL(email) + "&key=" + WebSystem.calculateKey(user, email));
		  
  yield return www;
  String valueString = System.Text.Encoding.UTF8.GetString(www.bytes);
  Hashtable topResponse = (Hashtable) JSONParse.JSONParse(valueString);
  // A failed request or a reply that is not JSON ends the wait.
  if (topResponse == null) { loading = false; yield break; }
  response = int.Parse(topResponse["codigo_error"].ToString());
  if (response == 0) {
   WebSystem.UID = topResponse["uid"].ToString();
   WebSystem.alias = topResponse["alias"].ToString();   
   WebSystem.id_usuario = int.Parse(topResponse["id_usuario"].ToString());
   PlayerPrefs.SetString("UID",WebSystem.UID);
   PlayerPrefs.SetString("alias",WebSystem.alias);
   PlayerPrefs.SetInt("id_usuario",WebSystem.id_usuario);
   PlayerPrefs.SetInt("is_facebook",0);
   PlayerPrefs.Save();
   // loading is left true on success, so Register stays ignored while the contacts step runs.
   StartCoroutine(RefreshContacts());
  } else {
   loading = false;
  }
 }
 
 public virtual IEnumerator RefreshContacts() {
		
  loading2 = true;
  // Yielding one frame lets OnGUI draw the loading screen before the work below runs.
  yield return null;
  int i;
  WWWForm form = new WWWForm();
   
  string listaemails = String.Empty;
  string amigosfb = String.Empty;
  yield return (null);
		
  // FB
  if (WebSystem.is_facebook) {
   string friends = mobileIntegration.getFriends(); 
   // Entries are split on '#' and fields on ','; only the first field is kept, so "11,a#22,b"
   // becomes "11,22". An empty string yields one empty entry.
   string[] fbfriends = friends.Split("#"[0]);
   for (i=0; i<fbfriends.Length; i++) {
    string[] cachos = fbfriends[i].Split(","[0]);
    if (i>0) amigosfb=amigosfb+",";
    amigosfb=amigosfb+cachos[0];
   }
  }
  form.AddField("amigos", listaemails);
  form.AddField("amigosfb", amigosfb);
		
  WWW www = new WWW(WebSystem.baseURL + "registrar_amigos.php" + "?uid=" + WebSystem.UID + "&acc=amigos", form);

  yield return www;
  String message = System.Text.Encoding.UTF8.GetString(www.bytes);
  // startGame runs without any check of the server reply.
  WebSystem.startGame();
  
  loading2 = false;
 }
}
