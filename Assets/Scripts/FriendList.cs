/*
 * Friend screen with three modes, chosen by the static action: a server list for "amigos" or
 * "oponentes", and a paged list of platform friends for "fb". Start styles the screen and then
 * either loads the server list through LoadList or reads the platform friends. In the second case
 * Update starts LoadListRegistered once to find which of those friends are registered. OnGUI draws
 * a spinner while loading is set, platform rows from fbfriends and fbregisters, or server rows
 * from lista. It overlays a full loading screen while loading2 is set. Drag and fling scrolling in
 * Update drives scrollPosition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 

[System.Serializable]
public class FriendList : DefaultGUI {
	/// <summary>
	/// loading covers the main list; loading2 drives the full-screen overlay used by the Refresh
	/// and Friends buttons.
	/// </summary>
	public bool loading = true, loading2=false;
	public UnityScript.Lang.Array lista;
	/// <summary>
	/// Maps "f" plus a platform friend id to the server id passed to crearPartida;
	/// LoadListRegistered fills it.
	/// </summary>
	public Hashtable fbregisters = new Hashtable();
	public int response = -1;

	public GUIContent friends, search, invite;

	/// <summary>
	/// Static, so a value set before this scene loads survives the load; it picks the mode and is
	/// sent to the server as acc.
	/// </summary>
	[System.NonSerialized]
	public static string action = "amigos";
	public Vector2 scrollPosition;
	public float scrollStart;
	public bool scrolling = false;
	/// <summary>
	/// Vertical fling speed in pixels per second, measured while dragging and reduced after
	/// release.
	/// </summary>
	public float scroll_speed = 0;

	public GUIStyle gamestyle;
	public GUIStyle gamestyle2;
	public GUIStyle label2style;
	public GUIStyle label1style;
	
	public Color colyellow = new Color(1.0f,1.0f,0.8f,1.0f);
	public Color colwhite = new Color(1.0f,1.0f,1.0f,1.0f);
	
	public Texture persona_neutre;
	/// <summary>
	/// Platform friends are shown 20 to a page; current_page counts from zero.
	/// </summary>
	public int persons_per_page = 20;
	public int current_page = 0;

	/// <summary>
	/// Guards Update so LoadListRegistered starts only once, after the platform friends have
	/// loaded.
	/// </summary>
	private bool loadedregisters = false;

	private GUIContent prev, next;


	public virtual void Start () {
		Globals.Init();
		mobileIntegration.trackPageView("FriendList");
		
		// The platform friends stay loaded between visits, so the flags are sized to them here.
		fbinvited = new int[fbfriendsloaded ? fbfriends.Length/3 : 0];

		friends = new GUIContent("Refresh", ((Texture)Resources.Load("Textures/ic_reload")));
		search = new GUIContent("Search", ((Texture)Resources.Load("Textures/ic_search")));
		invite = new GUIContent("Friends", ((Texture)Resources.Load("Textures/ic_addfriend")));
		
		scrollPosition = new Vector2(0, 0);
		Styles.getGUIStyleH1();
		gamestyle2= new GUIStyle();
		gamestyle= new GUIStyle();
		gamestyle.normal.background = ((Texture2D)Resources.Load("Textures/gamebg", typeof(Texture2D)));
		gamestyle.margin.bottom = (int)(1*Styles.wpy);
		gamestyle.padding.top = (int)(10*Styles.wpy);
		gamestyle.padding.bottom = (int)(10*Styles.wpy);
		gamestyle.padding.left = (int)(10*Styles.wpy);
		gamestyle.padding.right = (int)(10*Styles.wpy);
		label1style = new GUIStyle();
		label1style.font = ((Font)Resources.Load("Fonts/BRLNSR_"+Styles.font_sizes[Styles.screen_size][1]));
		label1style.clipping = TextClipping.Clip;
		label1style.wordWrap = true;
		
		label2style = new GUIStyle();
		label2style.font = ((Font)Resources.Load("Fonts/ARIAL_"+Styles.font_sizes[Styles.screen_size][0]));
		label2style.wordWrap = true;
		
		prev = new GUIContent("", ((Texture)Resources.Load("Textures/ic_prev")));
		next = new GUIContent("", ((Texture)Resources.Load("Textures/ic_next")));

		loading_image=false;

		// In fb mode the server list is not fetched. loading is cleared at once so OnGUI reaches
		// the fb branch, which waits on fbfriendsloading itself.
		if (action=="fb") {
			loadedregisters = false;
			loadFacebookFriends();
			current_page = 0;
			loading = false;
		} else {
			StartCoroutine(LoadList());
		}
	}
	public virtual void Update () {
		if (action=="fb") {
			StartCoroutine(LoadPersonPhotos());
			
			if (fbfriendsloaded && !loadedregisters) {
				StartCoroutine(LoadListRegistered());
				loadedregisters = true;
			}
		}
		
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape)) {
			Application.LoadLevel("NewGame");
		} else {
		
			if (Input.GetMouseButtonDown(0)) {
				Globals.setHighFrameRate();
				scrolling = true;
				scrollStart = Input.mousePosition.y - scrollPosition.y;
			}
			
			if (scrolling) {
				if (Input.GetMouseButton(0)) {
					float prevscroll_pos = scrollPosition.y;
					scrollPosition.y = Input.mousePosition.y - scrollStart;
					
					// Speed is the frame's movement divided by its duration: moving 12 pixels in a
					// 0.02 second frame gives 600.
					scroll_speed = (scrollPosition.y- prevscroll_pos)/Time.deltaTime;
				} else {
					scrolling = false;
				}
			} else {
				if (Mathf.Abs(scroll_speed)>0.01f) {
					// After release the speed shrinks by a tenth each frame (600, then 540, then
					// 486). The list keeps sliding until the speed drops to 0.01 or below, and
					// then the low frame rate is restored.
					scroll_speed*=0.9f;
					scrollPosition.y = scrollPosition.y + scroll_speed*Time.deltaTime;
				} else {
					scroll_speed =0;
					Globals.setLowFrameRate();
				}
			}
		}
	}
	
	public virtual void OnGUI () {
		Styles.loadSkin();
		
		if (action=="amigos" || action=="fb") {
			// The back target is GameList in fb mode and NewGame otherwise.
			Styles.showTitle("Friend list", false, true, (action!="fb"?"NewGame":"GameList"));
			
			if (action != "fb") {
				GUILayout.Space(5*Styles.wpx);
				
				GUILayout.BeginHorizontal();
				// The invite content is labeled Friends. It reselects amigos mode and reloads the
				// scene, with loading2 covering the reload.
				if (GUILayout.Button(invite, Styles.getGUIStyleButton())) {
					loading2 = true;
					action = "amigos";
					Application.LoadLevel("FriendList");
				}
				
				GUILayout.Space(5*Styles.wpx);
				
				if (GUILayout.Button(search, Styles.getGUIStyleButton())) {
					Application.LoadLevel("SearchFriends");
				}
				
				if (action=="amigos" ) {
					GUILayout.Space(5*Styles.wpx);
					
					if (GUILayout.Button(friends, Styles.getGUIStyleButton())) {
						loading2 = true;
						
						StartCoroutine("RefreshContacts");
					}
				}
				GUILayout.EndHorizontal();
			}
			
		} else if (action=="oponentes") {
			Styles.showTitle("Recent opponents", false, true, "NewGame");
		}
		
		GUILayout.Space(5*Styles.wpx);
		
		if (loading) {
			GUIExtras.Loading();
		} else if (action=="fb") {
			if (fbfriendsloading) {
				GUIExtras.Loading();
				
				// Polled on each GUI pass until the platform friends finish loading.
				checkFriendsLoaded();
			} else {
				GUILayout.BeginHorizontal();
				// The previous and next arrows appear only when such a page exists, and both reset
				// the scroll to the top.
				if (current_page>0) {
					if (GUILayout.Button(prev, GUILayout.ExpandHeight(true))) {
						scrollPosition = new Vector2(0, 0);
						current_page--;
					}
					GUILayout.Space(3*Styles.wpx);
				}
				
				GUILayout.BeginHorizontal("subtitle");
				Styles.showSubTitle("Page "+(current_page+1));
				GUILayout.EndHorizontal();
				
				// fbfriends is read as rows of three cells, so Length/3 is the row count. With 45
				// rows, page 1 shows next because 45 > 40, while page 2 does not because 45 > 60
				// fails.
				if (fbfriends.Length/3 > (current_page+1)*persons_per_page) {
					GUILayout.Space(3*Styles.wpx);
					if (GUILayout.Button(next, GUILayout.ExpandHeight(true))) {
						scrollPosition = new Vector2(0, 0);
						current_page++;
					}
				}
				GUILayout.EndHorizontal();
				
				GUILayout.Space(5*Styles.wpx);
				
				GUILayout.BeginHorizontal();
				scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
				// Draws only the current page: for page 1 this is rows 20 to 39, stopping at the
				// last row.
				for (int i=current_page*persons_per_page; i<fbfriends.Length/3 && i<(current_page+1)*persons_per_page; i++) {
					bool isregister = fbregisters.ContainsKey("f"+fbfriends[i, 0]);
					// The yellow tint is set before BeginHorizontal so only the row background
					// takes it; the color goes back to white for the row contents.
					if (isregister) GUI.color = colyellow;
					
					GUILayout.BeginHorizontal(gamestyle);
					
					GUI.color = Color.white;
					gamestyle2.normal.background = (Texture2D)(persons[i] == null?persona_neutre:persons[i]);
					
					GUILayout.Box("", gamestyle2, GUILayout.Width(60*Styles.wpy), GUILayout.Height(60*Styles.wpy));
					GUILayout.Space(5*Styles.wpx);
					
					GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
					GUILayout.Label(fbfriends[i, 2], label1style);
					GUILayout.EndVertical();
					
					if (isregister) {
						if (GUILayout.Button("Play", Styles.getGUIStyleButton(), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(true))) {
							// Plays against the server id stored for this friend, not against the
							// platform id.
							StartCoroutine(crearPartida(fbregisters["f"+fbfriends[i, 0]].ToString()));
						}
					} else {
						// A friend invited while this scene is open keeps a disabled button.
						// GUI.enabled is restored afterwards so later rows stay clickable.
						if (fbinvited[i]==1) GUI.enabled = false;
						if (GUILayout.Button("Invite", Styles.getGUIStyleButton(), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(true))) {
							fbinvited[i]=1;
							mobileIntegration.post(fbfriends[i, 0], "http://www.gamestudio.example/en/numberisland/redir", "I'm having a great time with this game for mobile, will you join me?");
						}
						GUI.enabled = true;
					}
					
					GUILayout.EndHorizontal();
				}
				
				GUILayout.EndScrollView();
				GUILayout.EndHorizontal();
				
				if (Globals.isLite) GUILayout.Space(mobileIntegration.getAdHeight());
			}
			
		} else {
			if (lista!=null) {
				GUILayout.BeginHorizontal();
				scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
				for (int i=0; i<lista.Count; i++) {
					UnityScript.Lang.Array row = (UnityScript.Lang.Array)lista[i];
				
					GUILayout.BeginHorizontal(gamestyle);
					
					GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
					GUILayout.Label(row[1].ToString(), label1style);
					GUILayout.Space(5*Styles.wpx);
					GUILayout.Label("Ranking "+row[3].ToString(), label2style);
					GUILayout.EndVertical();
					
					// Add friend is never offered in amigos mode. In other modes it needs a row
					// flag of 0, and the && keeps the button undrawn otherwise.
					if (action!="amigos" && int.Parse(row[2].ToString())==0 && GUILayout.Button("Add friend", Styles.getGUIStyleButton(), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(true))) {
						StartCoroutine(addFriend(row[0].ToString()));
					}
					
					GUILayout.Space(Styles.wpx*5);
					
					if (GUILayout.Button("Play", Styles.getGUIStyleButton(), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(true))) {
						StartCoroutine(crearPartida(row[0].ToString()));
					}
					
					GUILayout.EndHorizontal();
				}
				
				GUILayout.EndScrollView();
				GUILayout.EndHorizontal();
				
				if (Globals.isLite) GUILayout.Space(mobileIntegration.getAdHeight());
			}
		}
		
		if (loading2) {
			// Drawn last, so the overlay sits on top of everything while a refresh or reload runs.
			GUIExtras.LoadingScreen();
		}
	}
	
	public virtual IEnumerator RefreshContacts() {
		loading2 = true;
		
		// Lets one frame draw the loading overlay before the contacts are read in the next frame.
		yield return null;
		
		int i = 0;
		WWWForm form = new WWWForm();
		string listaemails = "";
		string amigosfb = "";
		string[] emails = mobileIntegration.getContacts();
		
		for (i=0; i<emails.Length; i++) {
			// Each address gets a comma in front, so contacts a and b give ",a,b".
			listaemails = listaemails + "," + emails[i];
		}
		
		yield return null;
		
		if (WebSystem.is_facebook) {
			string friends = mobileIntegration.getFriends();
			
			// This local array hides the fbfriends field, which is not changed here; "#"[0] is the
			// character '#'.
			string[] fbfriends = friends.Split("#"[0]);
			
			for (i=0; i<fbfriends.Length; i++) {
				string[] cachos = fbfriends[i].Split(","[0]);
				
				if (i>0) {
					amigosfb += ",";					
				}
				
				// Only the first comma-separated part of each #-separated entry is kept: "1,x#2,y"
				// gives "1,2".
				amigosfb += cachos[0];
			}
			
		}
		
		form.AddField("amigos", listaemails);
		form.AddField("amigosfb", amigosfb);
		
		WWW w = new WWW(WebSystem.baseURL+"registrar_amigos.php"+"?uid="+WebSystem.UID+"&acc="+action, form);
		yield return w;

		string message = System.Text.Encoding.UTF8.GetString(w.bytes);

		Hashtable topResponse = (Hashtable)JSONParse.JSONParse(message);
		// A failed request or a reply that is not JSON ends the wait.
		if (topResponse == null) { loading2 = false; yield break; }
		int response = int.Parse(topResponse["codigo_error"].ToString());
		
		if (response == 0) {
			scrollPosition = new Vector2(0, 0);
			lista = new UnityScript.Lang.Array(topResponse["lista"]);
		} else {
			Application.LoadLevel("StartLogin");
		}
		
		loading2=false;
	}

	/// <summary>
	/// Sends every platform friend id as one comma-joined string and builds fbregisters from the
	/// reply.
	/// </summary>
	public virtual IEnumerator LoadListRegistered() {
		loading = true;
		
		WWWForm form = new WWWForm();
		
		int i = 0;
		
		string amigosfb = "";
		for (i=0; i<fbfriends.Length/3; i++) {
			if (i>0) amigosfb += ",";	
			
			amigosfb += fbfriends[i, 0];
		}
		
		form.AddField("amigosfb", amigosfb);
		
		WWW w = new WWW(WebSystem.baseURL+"get_facebook_regs.php"+"?uid="+WebSystem.UID, form);
		yield return w;

		string message = System.Text.Encoding.UTF8.GetString(w.bytes);

		Hashtable topResponse = (Hashtable)JSONParse.JSONParse(message);
		// A failed request or a reply that is not JSON ends the wait.
		if (topResponse == null) { loading = false; yield break; }
		int response = int.Parse(topResponse["codigo_error"].ToString());
		
		if (response == 0) {
			// A new table replaces the old one, so only this reply decides which friends are drawn
			// as registered.
			fbregisters  = new Hashtable();
		
			lista = new UnityScript.Lang.Array(topResponse["lista"]);
			
			for (i=0; i<lista.Count; i++) {
				UnityScript.Lang.Array arr = (UnityScript.Lang.Array)lista[i];
				// Only rows whose index 2 holds a positive number are recorded. Index 2 becomes
				// the key and index 0 the value, so Play later sends index 0.
				if (long.Parse(arr[2].ToString())>0) {
					fbregisters.Add("f"+arr[2].ToString(), arr[0]);
				}
			}
		}
		// Runs even on a server error; fbregisters then stays empty and every friend is drawn as
		// unregistered.
		loading = false;
	}

	public virtual IEnumerator LoadList() {
		loading = true;

		// Requests friends or opponents depending on acc; a non-zero code sends the user to the
		// login scene.
		WWW w = new WWW(WebSystem.baseURL+"lista_amigos.php"+"?uid="+WebSystem.UID+"&acc="+action);
		yield return w;

		string message = System.Text.Encoding.UTF8.GetString(w.bytes);

		Hashtable topResponse = (Hashtable)JSONParse.JSONParse(message);
		// A failed request or a reply that is not JSON ends the wait.
		if (topResponse == null) { loading = false; yield break; }
		int response = int.Parse(topResponse["codigo_error"].ToString());
		
		if (response == 0) {
			scrollPosition = new Vector2(0, 0);
			lista = new UnityScript.Lang.Array(topResponse["lista"]);
		} else {
			Application.LoadLevel("StartLogin");
		}
		loading = false;
	}
	/// <summary>
	/// Creates a game against idrival and opens GameList on code 0; any other code returns to
	/// login.
	/// </summary>
	public virtual IEnumerator crearPartida(string idrival) {
		WWW w = new WWW(WebSystem.baseURL+"crear_partida.php"+"?uid="+WebSystem.UID+"&id_rival="+idrival);
		yield return w; 

		string message = System.Text.Encoding.UTF8.GetString(w.bytes);

		Hashtable topResponse = (Hashtable)JSONParse.JSONParse(message);
		int response = int.Parse(topResponse["codigo_error"].ToString());
		
		if (response == 0) {
			Application.LoadLevel("GameList");
		} else {
			Application.LoadLevel("StartLogin");
		}
	}

	/// <summary>
	/// On code 0 this switches to amigos mode and reloads the scene; other codes change nothing.
	/// </summary>
	public virtual IEnumerator addFriend(string idfriend) { 
		WWW w = new WWW(WebSystem.baseURL+"add_amigo.php"+"?uid="+WebSystem.UID+"&idamigo="+idfriend);
		yield return w; 

		string message = System.Text.Encoding.UTF8.GetString(w.bytes);

		Hashtable topResponse = (Hashtable)JSONParse.JSONParse(message);
		int response = int.Parse(topResponse["codigo_error"].ToString());
		if (response == 0) {
			action = "amigos";
			Application.LoadLevel("FriendList");
		}
	}
}
