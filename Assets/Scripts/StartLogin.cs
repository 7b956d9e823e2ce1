/*
 * Screen that identifies the player before play. Start loads the shared tile textures and restores
 * a saved session from PlayerPrefs. It then either starts the game at once or asks
 * mobileIntegration to log in. Update polls mobileIntegration for the signed-in profile and passes
 * it to requestFacebook, whose reply code in response chooses the next request. OnGUI draws the
 * login and new-user buttons and a looping equation demo that Update times. The loading flag keeps
 * the poll from sending overlapping requests, and loading2 blocks the buttons and shows the
 * loading screen while a login is pending.
 */
using System;
using System.Collections;

[Serializable]
public class StartLogin : UnityEngine.MonoBehaviour
{
	public UnityEngine.GUIContent newu;
	public UnityEngine.GUIContent logi;
	public UnityEngine.GUIContent logi_facebook;
	/// <summary>
	/// Last codigo_error from the server, or -1 before any reply. Update sends a login while it is
	/// -1 and a create-user request when it is 203, and stops polling on any other value.
	/// </summary>
	public int response = -1;
	/// <summary>
	/// Set while a request is in flight or after an unhandled reply code; while it is true Update
	/// sends no request.
	/// </summary>
	public bool loading;
	/// <summary>
	/// Set while a login is pending; it disables all three buttons and shows
	/// GUIExtras.LoadingScreen.
	/// </summary>
	public bool loading2;
	public UnityEngine.Texture fb_text;
	/// <summary>
	/// Seconds spent in the current demo step; Update and OnGUI both read it to time the step and
	/// its fade.
	/// </summary>
	private float time_tutorial;
	private float transition_time = 1f;
	/// <summary>
	/// Demo equations shown in order on this screen; each step is shown for its first argument in
	/// seconds, then fades over transition_time.
	/// </summary>
	private TutorialStep[] tutorial = new TutorialStep[] {
		new TutorialStep(4, string.Empty, "1+1=2"),
		new TutorialStep(4, string.Empty, "2*3=6"),
		new TutorialStep(4, string.Empty, "8/2=4"),
		new TutorialStep(5, string.Empty, "9*3=27"),
		new TutorialStep(6, string.Empty, "8*8=64"),
		new TutorialStep(6, string.Empty, "-3+2=5-6"),
		new TutorialStep(6, string.Empty, "15+6=7*3"),
		new TutorialStep(6, string.Empty, "9/3=1+2"),
		new TutorialStep(6, string.Empty, "43*5=200+15")
	};
	private int current;
	private UnityEngine.GUIStyle fb_style;
	/// <summary>
	/// Static so another scene can set it before loading this one; Start reads it once and then
	/// clears it.
	/// </summary>
	[NonSerialized]
	public static bool force_fb_login = false;
	
	public virtual void Start()
	{
		Globals.Init();
		Globals.setHighFrameRate();		
		
		// Cargo texturas iniciales
		Ficha.tex_fichas = new UnityEngine.Texture[16];
		// Shared static tile textures: indices 0 to 9 hold the digit files, then come the plus,
		// minus, x, entre, igual and blanca files. Replacing the array drops whatever a previous
		// scene stored there.
		Ficha.tex_fichas[0] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_0",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[1] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_1",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[2] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_2",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[3] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_3",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[4] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_4",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[5] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_5",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[6] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_6",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[7] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_7",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[8] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_8",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[9] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_9",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[10] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_\u002b",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[11] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_\u002d",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[12] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_x",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[13] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_entre",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[14] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_igual",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[15] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_blanca",typeof(UnityEngine.Texture2D));
		time_tutorial = 0;
		
		mobileIntegration.inicializar(mobileIntegration.MARKET_URL,false);
		mobileIntegration.showAd();
		mobileIntegration.trackPageView("StartLogin");
        
		// Miramos si hay login por UID
		string uidlogin = UnityEngine.PlayerPrefs.GetString("UID", string.Empty);
		// With no saved UID, a status of 0, which Update treats as a signed-in session, is closed
		// so the player starts signed out.
		if( uidlogin==string.Empty && mobileIntegration.getStatusLogin()==0)
			mobileIntegration.logout();
		
		// A saved UID is reused only when the network is reachable; offline the scene stays up and
		// OnGUI shows the connection message.
		if (uidlogin != string.Empty && UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
		{
			WebSystem.UID = uidlogin;
			WebSystem.alias = UnityEngine.PlayerPrefs.GetString("alias", "nick");
			WebSystem.id_usuario = UnityEngine.PlayerPrefs.GetInt("id_usuario", 0);
			WebSystem.is_facebook = UnityEngine.PlayerPrefs.GetInt("is_facebook", 0) == 1;
			
			// Login por facebook, si hay sesion activa vamos al juego
			// si no pedimos login
			if( WebSystem.is_facebook && mobileIntegration.getStatusLogin()!=0 )
			{
				// The saved record has is_facebook set but no session is active, so a login is
				// requested; Update picks up the profile once the status becomes 0.
				loading2 = true;
				mobileIntegration.login();			
			}
			else
				WebSystem.startGame();
		}
		
		if( force_fb_login && UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable )
		{
			loading2 = true;
			mobileIntegration.login();			
		}
		
		// Cleared after use, so the forced login happens on this one load only.
		force_fb_login = false;
		
		newu = new UnityEngine.GUIContent(LocaleManager.getLiteral("... or create new user"),(UnityEngine.Texture)UnityEngine.Resources.Load("Textures/ic_newuser"));
		logi = new UnityEngine.GUIContent(LocaleManager.getLiteral("Login with existing user"),(UnityEngine.Texture)UnityEngine.Resources.Load("Textures/ic_login"));
		fb_style = new UnityEngine.GUIStyle();
		// The fb_text texture becomes the whole background of the login button, which OnGUI draws
		// with empty text.
		fb_style.normal.background = (UnityEngine.Texture2D)fb_text;
	}
	
	public virtual void Update ()
	{
		time_tutorial += UnityEngine.Time.deltaTime;
		
		// Example: step 0 has time 4 and transition_time is 1, so the demo moves to step 1 after
		// just over 5 s. After the last step (index 8) it wraps back to 0.
		if( time_tutorial > tutorial[current].time + transition_time )
		{
			current++;
			if( current >  tutorial.Length-1 )
				current = 0;
			time_tutorial = 0;
			tutorial[current].reset();
		}
		
		// The Android back key loads the StartGame scene, and no polling happens that frame.
		if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android && UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape))
			UnityEngine.Application.LoadLevel("StartGame");
		else if( mobileIntegration.isOnline() && mobileIntegration.getStatusLogin()==0 && !loading )
		{
			// getMe is split on commas and read by position: field 0 is sent as facebook_uid,
			// field 1 as user and field 2 as email. Fewer than three fields throws here.
			string me = mobileIntegration.getMe();
			if( me!=string.Empty )
			{
				string[] dat = me.Split(","[0]);				
				// Trace: the first poll sends login.php with field 1 as both user and pass. If the
				// reply code is 203, the next poll sends createuser.php with field 2 as the email
				// parameter; any other non-zero code sets loading and polling stops.
				if( response == -1)
					StartCoroutine_Auto(requestFacebook(dat[1],dat[1],dat[0],true,dat[2]));
				else if( response == 203 )
					StartCoroutine_Auto(requestFacebook(dat[1],dat[2],dat[0],false,dat[2]));
				else					
					loading = true;								
			}
		}
	}
	
	public virtual void OnGUI()
	{
		Styles.loadSkin();
		Styles.showTitle(LocaleManager.getLiteral("Please identify yourself"),false,true,"StartGame");
		
		// While a scene load is in progress only the title is drawn.
		if (UnityEngine.Application.isLoadingLevel)
		{
			return;
		}
		
		if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
			Styles.showLabelShadow(LocaleManager.getLiteral("You need to be connected"));
		else
		{
			// Keeps the button at the texture's aspect ratio for a width of 380. The texture sizes
			// are ints, so the division truncates: a 400x100 texture gives 380*100/400 = 95.
			float fb_text_heigth = 380 * fb_text.height / fb_text.width;
			
			// GUI.Button is evaluated before !loading2, so the button still takes clicks during a
			// pending login but ignores them. Login is requested only when no session is active.
			if( UnityEngine.GUI.Button (new UnityEngine.Rect (Styles.wpx * 50, Styles.wpy*280, Styles.wpx*380, Styles.wpy*fb_text_heigth), string.Empty, fb_style) && !loading2)
			{
				if( mobileIntegration.getStatusLogin()!=0 )
				{
					loading2 = true;
					mobileIntegration.login();
				}				
			}
			
			if (UnityEngine.GUI.Button (new UnityEngine.Rect (Styles.wpx * 50, Styles.wpy*380, Styles.wpx*380, Styles.wpy*70), newu, Styles.getGUIStyleButtonPeq(UnityEngine.ImagePosition.ImageLeft)) && !loading2)
				UnityEngine.Application.LoadLevel("CreateUser");
			
			if (UnityEngine.GUI.Button (new UnityEngine.Rect (Styles.wpx * 100, Styles.wpy*560, Styles.wpx*280, Styles.wpy*40), logi, Styles.getGUIStyleButtonPeq(UnityEngine.ImagePosition.ImageLeft)) && !loading2)
				UnityEngine.Application.LoadLevel("LoginUser");
					
			// hide_alpha stays at 1 for the step's time and then falls linearly to 0 over
			// transition_time. With step time 4 and time_tutorial 4.5 it is 1 - 0.5/1 = 0.5.
			if( time_tutorial <= tutorial[current].time )
				tutorial[current].hide_alpha = 1.0f;
			else
			{
				float t = (time_tutorial - tutorial[current].time); 
				tutorial[current].hide_alpha = 1.0f - (t / transition_time);
			}
			
			// The demo is drawn in a full-screen area shifted down by 60 scaled units.
			UnityEngine.GUILayout.BeginArea(new UnityEngine.Rect(0,Styles.wpy*60,UnityEngine.Screen.width,UnityEngine.Screen.height));
			tutorial[current].show(time_tutorial);
			UnityEngine.GUILayout.EndArea();
				
			if(loading2)
				GUIExtras.LoadingScreen();	
		}			
	}
	
	/// <summary>
	/// Fields of the last DatosLogin string, kept public after the call.
	/// </summary>
	public string[] d;
	/// <summary>
	/// Receives a '#'-separated string: field 0 is used as facebook_uid, field 1 as user and
	/// password, field 2 as email. It logs the whole string and then fields 1 and 0 through the
	/// page's logear function, then starts a login request. Fewer than three fields throws before
	/// the request is made.
	/// </summary>
	public virtual void DatosLogin(string p1)
	{
		d = p1.Split("#"[0]);
		UnityEngine.Application.ExternalCall("logear", p1);
		UnityEngine.Application.ExternalCall("logear", d[1]);
		UnityEngine.Application.ExternalCall("logear", d[0]);
		StartCoroutine_Auto(requestFacebook(d[1],d[1],d[0],true,d[2]));
	}
	
	/// <summary>
	/// The user, the password-or-email value and facebook_uid go into the query. When login is true
	/// it calls login.php with a pass parameter; otherwise it calls createuser.php with an email
	/// parameter.
	/// </summary>
	public virtual System.Collections.IEnumerator requestFacebook(string user, string parametro, string facebook_uid, bool login, string email)
	{
		string uid = UnityEngine.PlayerPrefs.GetString("UID", string.Empty);
		// A saved UID means an earlier login succeeded, so the session is restored from
		// PlayerPrefs and the game starts without contacting the server.
		if (uid != string.Empty)
		{
			WebSystem.UID = uid;
			WebSystem.alias = UnityEngine.PlayerPrefs.GetString("alias", "nick");
			WebSystem.id_usuario = UnityEngine.PlayerPrefs.GetInt("id_usuario", 0);
			WebSystem.is_facebook = UnityEngine.PlayerPrefs.GetInt("is_facebook", 0) == 1;
			WebSystem.startGame();
			yield break;
		}
		
		loading2 = true;
		loading = true;
		string php = null;
		string param = null;
		if (login)
		{
			php = "login.php";
			param = "pass";
		}
		else
		{
			php = "createuser.php";
			param = "email";
			UnityEngine.MonoBehaviour.print("MAIL="+param+", "+parametro);
		}
		
		// Every value except the key is URL-escaped; WebSystem.calculateKey computes the key from
		// facebook_uid and email.
		UnityEngine.WWW w = new UnityEngine.WWW(WebSystem.baseURL + php + "?user=" + UnityEngine.WWW.EscapeURL(user) + "&" +  param + "=" + UnityEngine.WWW.EscapeURL(parametro) + "&facebook_uid=" + UnityEngine.WWW.EscapeURL(facebook_uid) + "&email=" + UnityEngine.WWW.EscapeURL(email) + "&key=" + WebSystem.calculateKey(facebook_uid, email) );

		// Wait until the download is done
		yield return w;

		string message = System.Text.Encoding.UTF8.GetString(w.bytes);
		
		Hashtable topResponse = (Hashtable)JSONParse.JSONParse(message);
		// A failed request or a reply that is not JSON ends the wait; loading stays set, so it is
		// not sent again by itself.
		if (topResponse == null) { loading2 = false; yield break; }
		// int.Parse throws on a missing or non-numeric codigo_error, which ends the coroutine with
		// both loading flags still set.
		response = int.Parse(topResponse["codigo_error"].ToString());

		if (response == 0)
		{
			WebSystem.UID = topResponse["uid"].ToString();
			WebSystem.alias = topResponse["alias"].ToString();
			WebSystem.id_usuario = int.Parse(topResponse["id_usuario"].ToString());
			WebSystem.is_facebook = true;
			// Saving these lets the next Start, or the check at the top of this method, skip the
			// server.
			UnityEngine.PlayerPrefs.SetString("UID", WebSystem.UID);
			UnityEngine.PlayerPrefs.SetString("alias", WebSystem.alias);
			UnityEngine.PlayerPrefs.SetInt("id_usuario", WebSystem.id_usuario);
			UnityEngine.PlayerPrefs.SetInt("is_facebook", 1);
			UnityEngine.PlayerPrefs.Save();


			// A login starts the game at once. A new account first registers its friend list, and
			// RefreshContacts starts the game once that post returns.
			if (login)
			{
				WebSystem.startGame();
				yield return null;
			}
			else
			{
				// Actualizo mis amigos
				StartCoroutine_Auto(RefreshContacts());
				
				yield return null;
			}
		}
		else
			loading2 = false;
		// Clearing loading lets Update poll again, so a 203 reply leads to the create-user
		// request.
		loading = false;
	}
	
	/// <summary>
	/// Posts the friends from mobileIntegration to registrar_amigos.php and starts the game once
	/// the reply arrives, whatever it contains. loading2 keeps the buttons disabled meanwhile.
	/// </summary>
	public virtual System.Collections.IEnumerator RefreshContacts()
	{
		loading2 = true;
		// Each yield of null waits one frame, so the loading screen is drawn before the list is
		// built.
		yield return null;
		int i = 0;
		UnityEngine.WWWForm form = new UnityEngine.WWWForm();
		
		string listaemails =  string.Empty;

		string amigosfb = string.Empty;
		yield return null;
		// Listado Facebook
		if( WebSystem.is_facebook )
		{
			string friends = mobileIntegration.getFriends();
			// Entries are '#'-separated and each is cut at its commas. Only the first piece of
			// each entry is kept, and the pieces are joined with commas: "a,x#b,y" becomes "a,b".
			// An empty list gives an empty amigosfb.
			string[] fbfriends = friends.Split("#"[0]);
			for( i=0; i<fbfriends.Length; i++ ) 
			{
				string[] cachos = fbfriends[i].Split(","[0]);				
				if( i > 0 )
					amigosfb += ",";
				amigosfb += cachos[0];				
			}
		}		
		
		form.AddField("amigos", listaemails);
		form.AddField("amigosfb", amigosfb);

		// The UID and the action go in the query string; both lists go in the POST body.
		UnityEngine.WWW w = new UnityEngine.WWW(WebSystem.baseURL + "registrar_amigos.php?uid=" + WebSystem.UID + "&acc=amigos", form);
		// Wait until the download is done
		yield return w;

		string message = System.Text.Encoding.UTF8.GetString(w.bytes);
		WebSystem.startGame();
		loading2 = false;
	}
}
