/*
 * Runs the main menu scene. Start loads the locale, globals and the sixteen tile textures into
 * Ficha.tex_fichas, and works out layout rects from the screen size. On the first load in a
 * process, it also counts launches in PlayerPrefs and may jump straight into the Game scene.
 * Update steps a looping animated tutorial on a timer and flags the Android back key. OnGUI draws
 * buttons that load scenes or open URLs and fades the current tutorial step. Through an if/else
 * chain, it shows at most one popup per frame, in this order: quit confirmation, cross-promo
 * banner, rating prompt.
 */
using UnityEngine;
using System.Collections;

public class StartGame : MonoBehaviour {

	public GUIContent newu;
	public GUIContent logi;
	public Texture fbtext;
	public Texture twtext;
	public Texture soundon;
	public Texture soundoff;
	public Texture info;
	public Texture pocketchange;
	Rect rect_button_mute;
	Rect rect_button_info;
	Rect rect_pocketchange;
	Rect rect_monkey_init;
	Rect rect_logo_init;
	float time_tutorial;
	float transition_time = 1.0f;
	Rect monkey_rect;
	public Texture monkey_text;
	public Texture monkey_think_text;
	public Texture logo_monkey;
	float startTime;
	int audio_active;
	/// <summary>
	/// Update leaves each step after its time plus transition_time, so the first step is on screen
	/// for 5 seconds. After index 8 it wraps back to 0.
	/// </summary>
	TutorialStep[] tutorial = new TutorialStep[] {
		new TutorialStep(4.0f,"","1+1=2"),
		new TutorialStep(4.0f,"","2*3=6"),
		new TutorialStep(4.0f,"","8/2=4"),
		new TutorialStep(5.0f,"","9*3=27"),
		new TutorialStep(6.0f,"","8*8=64"),
		new TutorialStep(6.0f,"","-3+2=5-6"),
		new TutorialStep(6.0f,"","15+6=7*3"),
		new TutorialStep(6.0f,"","9/3=1+2"),
		new TutorialStep(6.0f,"","43*5=200+15")
	};
	
	public GUIStyle butstyle;
	
	int current = 0;
	
	bool votando = false;

	bool goingBack = false;
	
	/// <summary>
	/// Static, so the value survives reloads of this scene and the first-run block in Start runs
	/// once per process.
	/// </summary>
	static bool fistTime = true;
	static bool starting = true;
	
	public GUIContent play_but;
	public GUIContent multi_but;

	public Texture txtBanner;
	
	public void Start () {
	
		LocaleManager.loadCurrentLocale();
	
		Globals.Init();
		
		Globals.setLowFrameRate();
		
		// The array index follows this load order: 0 to 9 are the numbered tiles, 10 to 14 the
		// operator and equals tiles, and 15 the blank tile.
		Ficha.tex_fichas = new Texture[16];
		Ficha.tex_fichas[0] = (Texture2D)Resources.Load("Textures/fitxa_512_0",typeof(Texture2D));
		Ficha.tex_fichas[1] = (Texture2D)Resources.Load("Textures/fitxa_512_1",typeof(Texture2D));
		Ficha.tex_fichas[2] = (Texture2D)Resources.Load("Textures/fitxa_512_2",typeof(Texture2D));
		Ficha.tex_fichas[3] = (Texture2D)Resources.Load("Textures/fitxa_512_3",typeof(Texture2D));
		Ficha.tex_fichas[4] = (Texture2D)Resources.Load("Textures/fitxa_512_4",typeof(Texture2D));
		Ficha.tex_fichas[5] = (Texture2D)Resources.Load("Textures/fitxa_512_5",typeof(Texture2D));
		Ficha.tex_fichas[6] = (Texture2D)Resources.Load("Textures/fitxa_512_6",typeof(Texture2D));
		Ficha.tex_fichas[7] = (Texture2D)Resources.Load("Textures/fitxa_512_7",typeof(Texture2D));
		Ficha.tex_fichas[8] = (Texture2D)Resources.Load("Textures/fitxa_512_8",typeof(Texture2D));
		Ficha.tex_fichas[9] = (Texture2D)Resources.Load("Textures/fitxa_512_9",typeof(Texture2D));
		Ficha.tex_fichas[10] = (Texture2D)Resources.Load("Textures/fitxa_512_+",typeof(Texture2D));
		Ficha.tex_fichas[11] = (Texture2D)Resources.Load("Textures/fitxa_512_-",typeof(Texture2D));
		Ficha.tex_fichas[12] = (Texture2D)Resources.Load("Textures/fitxa_512_x",typeof(Texture2D));
		Ficha.tex_fichas[13] = (Texture2D)Resources.Load("Textures/fitxa_512_entre",typeof(Texture2D));
		Ficha.tex_fichas[14] = (Texture2D)Resources.Load("Textures/fitxa_512_igual",typeof(Texture2D));
		Ficha.tex_fichas[15] = (Texture2D)Resources.Load("Textures/fitxa_512_blanca",typeof(Texture2D));
		
		time_tutorial = 0;

		play_but.text = LocaleManager.getLiteral(play_but.text);
		multi_but.text = LocaleManager.getLiteral(multi_but.text);

		mobileIntegration.inicializar(Globals.getUrlCurrent(),Globals.isLite);
		mobileIntegration.trackPageView("StartGame");
		
		Styles.getGUIStyleH1();
		
		GUIExtras.LoadTextures();
		
		if(Globals.isLite)
			mobileIntegration.checkVersionComplete();

		// Scaled by Styles.wpx and wpy, then placed so 90% of the width and 95% of the height sit
		// on screen, hanging off the bottom-right corner.
		monkey_rect = new Rect(0, 0, monkey_text.width * Styles.wpx, monkey_text.height * Styles.wpy);
		monkey_rect.x = Screen.width - monkey_rect.width * 0.9f;
		monkey_rect.y = Screen.height - monkey_rect.height * 0.95f;
		
		// The height keeps the texture's aspect ratio at half the screen width. For example, a
		// 400x300 texture on an 800 px screen gives 300*800*0.5/400 = 300.
		rect_monkey_init = new Rect(Screen.width * 0.25f,Screen.height *0.10f,Screen.width * 0.5f,monkey_text.height * Screen.width * 0.5f / monkey_text.width);
		
		// lw is the logo's height when stretched to the full screen width; the rect is centred
		// vertically.
		float lw = logo_monkey.height * Screen.width / logo_monkey.width;
		rect_logo_init = new Rect(0,(Screen.height/2) - (lw/2),Screen.width,lw);
		
		rect_button_info = new Rect(Screen.width*0.85f, Screen.height*0.075f,Styles.wpx*60,Styles.wpx*60);
		
		pocketchange = (Texture2D)Resources.Load("Textures/pocketchange",typeof(Texture2D));
		rect_pocketchange = new Rect(Screen.width*0.4f, Screen.height*0.65f,Screen.width*0.2f,Screen.width*0.2f);
		
		if(fistTime)
		{
			// aux is this launch's number. Launches 1 and 2 force Globals.isLite to false. From
			// launch 3 on, cross-promotion is fetched, and a banner download starts if id_banner
			// is not empty.
			int aux = PlayerPrefs.GetInt("NumExecutions", 0);
			aux ++;
			if (aux < 3) 
				Globals.isLite = false;
			PlayerPrefs.SetInt("NumExecutions",aux);
			PlayerPrefs.Save();
			
			if(aux > 2)
			{	
				mobileIntegration.GetCrossPromotion();
		
				if(mobileIntegration.id_banner != string.Empty)
					StartCoroutine(downloadTexture());
			}
			
			mobileIntegration.initAds();
			
			InterstitialScene.executions = aux;
			
			fistTime = false;
			// Resumes a pending online match only when there is network, a stored UID, and an id
			// from getIDPartida that is not null, empty or "0". WebSystem's identity is restored
			// from PlayerPrefs before the Game scene loads in multiplayer mode. int.Parse throws
			// if the id is not numeric.
			if(Application.internetReachability != NetworkReachability.NotReachable)
			{
				string deviceId_confirmed;
				deviceId_confirmed = PlayerPrefs.GetString("UID", string.Empty);
				if(deviceId_confirmed != string.Empty)
				{
					string idpartidaw = mobileIntegration.getIDPartida();
					if(idpartidaw != null && idpartidaw != string.Empty && idpartidaw != "0")
					{
						WebSystem.UID = deviceId_confirmed;
						WebSystem.alias = PlayerPrefs.GetString("alias","nick");
						WebSystem.id_usuario = PlayerPrefs.GetInt("id_usuario",0);
						WebSystem.is_facebook = PlayerPrefs.GetInt("is_facebook",0)==1?true:false;
						WebSystem.id_partida = int.Parse(idpartidaw);
						Game.is_single_player = false;
						Application.LoadLevel("Game");
					}
				}
			}
		}
		startTime = Time.time;
		if(!Globals.isAmazon) PocketChangeAndroid.DisplayNotification();

	}
	
	public IEnumerator downloadTexture()
	{
		// The coroutine polls until the download finishes and only then sets txtBanner. Until
		// then, the banner popup in OnGUI is drawn with whatever txtBanner already holds.
		WWW www = new WWW("http://www.gamestudio.example/images/banners/banner" + mobileIntegration.id_banner + ".png");
	       
		while(!www.isDone)
		        yield return www;
		txtBanner = www.texture;
	}
	
	public void Update () {
		
		if(Globals.isLite)
			mobileIntegration.checkInApp();
		
		// Step 0 has a time of 4, so it advances once time_tutorial passes 5. The timer goes back
		// to 0 and the new step is reset before it is shown.
		time_tutorial += Time.deltaTime;
		if(time_tutorial > tutorial[current].time+transition_time)
		{
			current ++;
			if(current > tutorial.Length - 1)
				current = 0;
			time_tutorial = 0;
			tutorial[current].reset();
		}
		// This only sets a flag; OnGUI shows the quit confirmation on later frames.
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
        {
			goingBack = true;
		}
	}
	

	public void OnGUI () {

		// The skin and title are drawn before the loading check, so they still render while a
		// level loads.
		Styles.loadSkin();
		Styles.showTitle(string.Empty,false,false,string.Empty);
		
		if(Application.isLoadingLevel)
            return;
		
		if (GUI.Button(new Rect(Styles.wpx*100,Styles.wpy*250,Styles.wpx*280,Styles.wpy*80),play_but,Styles.getGUIStyleButton()))
		{
			WebSystem.id_usuario = 1;
			Game.is_single_player = true;
			
			// A saved level of 0 means the player has not progressed yet, so the intro scene is
			// loaded instead of the island.
			SingleGameIsland.currentLevel = PlayerPrefs.GetInt("currentLevel",0);
			if(SingleGameIsland.currentLevel == 0)
				Application.LoadLevel("SingleGameIntro");
			else
				Application.LoadLevel("SingleGameIsland");
		}
		
		
		if(GUI.Button(new Rect(Styles.wpx*100,Styles.wpy*350,Styles.wpx*280,Styles.wpy*80),multi_but,Styles.getGUIStyleButton()))
		{
			Game.is_single_player = false;
			Application.LoadLevel ("StartLogin"); // Go to StartLogin scene
		}
		if (GUI.Button(new Rect(Styles.wpx*100,Styles.wpy*450,Styles.wpx*50,Styles.wpx*50),fbtext,butstyle))
			Application.OpenURL("http://www.facebook.com/examplegamepage");
		if (GUI.Button(new Rect(Styles.wpx*160,Styles.wpy*450,Styles.wpx*50,Styles.wpx*50),twtext,butstyle))
			Application.OpenURL("http://twitter.com/Example_Game_Page");
		// butstyle is shared by the image buttons, so its background is reassigned before each one
		// that needs a different image.
		if(!Globals.isAmazon)
		{
			butstyle.normal.background = (Texture2D)pocketchange;
			if (GUI.Button(rect_pocketchange,string.Empty,butstyle))
				PocketChangeAndroid.OpenShop();
		}
		
		// Once time_tutorial passes the step's time, hide_alpha falls from 1 to 0 over
		// transition_time. For example, at 4.5 on a 4 second step, fin_alpha is 0.5 and the alpha
		// is 0.5. Update moves on just as the alpha reaches 0.
		float fin_alpha;
		if(time_tutorial > tutorial[current].time)
		{
			fin_alpha = time_tutorial - tutorial[current].time;
			tutorial[current].hide_alpha = 1-(fin_alpha/transition_time);
		}
		else
			tutorial[current].hide_alpha = 1;
		
		butstyle.normal.background = (Texture2D)info;
		
		if (GUI.Button(rect_button_info,string.Empty,butstyle))
			Application.LoadLevel("Credits");
			
		//Tutorial
		GUILayout.BeginArea(new Rect(0,Styles.wpy*60,Screen.width,Screen.height));

		tutorial[current].show(time_tutorial);
		GUILayout.EndArea();

		// In each popup, op 1 runs the accept action and op 2 closes it. Any other value leaves
		// the flag set, so the popup is drawn again next frame.
		int op = 0;
		
		if(goingBack)
		{
			op = GUIExtras.showCrossPromoScreen(LocaleManager.getLiteral("Leaving"),LocaleManager.getLiteral("Do you want to quit this game?"),monkey_think_text);
			if(op == 2)
				goingBack = false;
			if(op == 1)
			{
				goingBack = false;
				mobileIntegration.hideAd();
				mobileIntegration.trackStop();
				Application.Quit();
			}

		}
		else
			if(mobileIntegration.id_banner != string.Empty)
			{
				op = GUIExtras.showCrossPromoScreen(mobileIntegration.titulo,mobileIntegration.descripcion,txtBanner);
				if(op == 2)
					mobileIntegration.id_banner = string.Empty;
				if(op == 1)
				{
					// The click URL carries the product id, the banner id and the lowercased
					// platform name. id_banner is then cleared so the banner popup does not
					// return.
					Application.OpenURL("http://www.gamestudio.example/banner_server.php?id_producto="+mobileIntegration.PRODUCT_ID+"&accion=click&id_banner="+mobileIntegration.id_banner+"&platform="+Application.platform.ToString().ToLower());
					mobileIntegration.id_banner = string.Empty;
					
				}
				
			}
			else
				if(votando)
				{
					op = GUIExtras.showCrossPromoScreen(LocaleManager.getLiteral("Do you like this game?"),LocaleManager.getLiteral("You can help us"),monkey_text);
					if(op == 2)
						votando = false;
					if(op == 1)
					{
						// The vote is stored in PlayerPrefs and saved before the store opens.
						PlayerPrefs.SetInt("GameVoted", 1);
						PlayerPrefs.Save();
						votando = false;
						Globals.goToAppStore();
					}
				}
				else
					if(starting)
						starting = false;
	}
}
