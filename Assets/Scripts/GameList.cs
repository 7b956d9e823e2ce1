/*
 * Shows the signed-in player's games as a scrolling immediate-mode GUI list in four groups:
 * waiting for a reply, your turn, opponent's turn and finished. Start builds the styles and digit
 * textures and starts loadGames, which downloads the list and passes the reply to loadGamesData;
 * that method parses the JSON, stores it in PlayerPrefs and has parsePartidas rebuild the four
 * arrays. OnGUI draws each array row by row through mostrarPartida, whose buttons start coroutines
 * that answer, drop or nudge a game; where the reply carries a list, the arrays are rebuilt from
 * it. Update drives drag scrolling with inertia and starts loadThumbnails, which fetches opponent
 * pictures one game at a time. A nonzero server code once loading has finished sends the player
 * back to login.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System;
using Boo.Lang.Runtime;

[System.Serializable]
public class GameList : DefaultGUI {

	/// <summary>
	/// True while a request is in flight; OnGUI shows the spinner and holds off the login redirect
	/// while it is set, so starting true covers the frames before the first reply, when response is
	/// still -1.
	/// </summary>
	public bool loading = true;
	
	/// <summary>
	/// Last parsed list reply, written by loadGamesData and read by parsePartidas.
	/// </summary>
	public Hashtable topResponse;
	
	/// <summary>
	/// The four groups are replaced together by parsePartidas; they stay null until the first
	/// successful parse, and OnGUI skips null ones.
	/// </summary>
	private PartidaSimple[] part_esperando;
	private PartidaSimple[] part_jugando_tu;
	private PartidaSimple[] part_jugando_otro;
	private PartidaSimple[] part_finalizadas;
	
	/// <summary>
	/// Server code of the last list reply, or -1 before one arrives; any value but 0 once loading
	/// is false makes OnGUI go to login.
	/// </summary>
	private int response = -1;
	
	/// <summary>
	/// Time.time at the moment the last list download finished.
	/// </summary>
	public float last_reload;
	public GUIContent addg;
	public GUIContent ranking;
	public GUIContent logout;
	/// <summary>
	/// Shared by Update, which writes y while dragging, and by OnGUI, which passes it to the scroll
	/// view.
	/// </summary>
	public Vector2 scrollPosition ;
	/// <summary>
	/// Gap between pointer y and scroll y at the press, so the content keeps the same offset from
	/// the finger during the drag.
	/// </summary>
	public float scrollStart;
	public bool scrolling;
	/// <summary>
	/// Scroll speed in pixels per second from the last drag frame; it decays after release.
	/// </summary>
	public float scroll_speed;
	public GUIStyle gamestyle;
	public GUIStyle imagestyle;
	public GUIStyle label1style;
	public GUIStyle label2style;

    /// <summary>
    /// Ten digit tiles, used as the row picture when no opponent photo is loaded.
    /// </summary>
    public Texture[] numtex;

    /// <summary>
    /// Row tints by age of the last move: green under an hour, yellow under a day, red beyond that,
    /// white when mostrarPartida is asked for a plain row.
    /// </summary>
    public Color colred = new Color (1f, 0.8f, 0.8f);
	public Color colgreen = new Color (0.8f, 1f, 0.8f);
	public Color colyellow = new Color (1f, 1f, 0.8f);
	public Color colwhite = new Color (1f, 1f, 1f);
	public Color colredtext = new Color (0.6f, 0.0f, 0.0f);

	/// <summary>
	/// Rows drawn in the current OnGUI pass; reset at the start of the list and raised by
	/// mostrarPartida.
	/// </summary>
	public int num_partidas = 0;

    public Hashtable userphoto;

    public bool initgames = false;

    public int currentPartida;

    /// <summary>
    /// Cursor of loadThumbnails: the group (0 waiting, 1 your turn, 2 opponent's turn, 3 finished,
    /// 4 done) and the index inside it.
    /// </summary>
    int tipo_partida_thumb;
    int num_partida_thumb;
    
	/// <summary>
	/// loadGames runs synchronously only up to its first yield here, so every style and texture
	/// built below is ready before any parsed game can be drawn.
	/// </summary>
	public virtual void Start () {
		Globals.Init();
		Globals.setLowFrameRate();

		mobileIntegration.trackPageView("GameList");
		
		// Mostrar Anuncio
		mobileIntegration.showAd();
		
		userphoto = new Hashtable();

		scrollPosition = new Vector2(0,0);
		
		addg = new GUIContent(LocaleManager.getLiteral("New Game"), (Texture)Resources.Load ("Textures/ic_add"));
		ranking = new GUIContent(LocaleManager.getLiteral("Ranking"), (Texture)Resources.Load("Textures/ic_cup"));
		logout = new GUIContent(LocaleManager.getLiteral("Invite"), (Texture)Resources.Load("Textures/ic_friends"));
		
		tipo_partida_thumb = 0;
		num_partida_thumb = 0;
		// The flag is static on DefaultGUI; clearing it lets the first loadThumbnails call begin
		// its walk.
		DefaultGUI.loading_image = false;
		
		StartCoroutine(loadGames());
		
		Styles.getGUIStyleH1();

		gamestyle = new GUIStyle();
		gamestyle.normal.background = (Texture2D)Resources.Load("Textures/gamebg",typeof(Texture2D));

		// Sizes are multiplied by the Styles.wpx/wpy screen factors so spacing follows the
		// resolution.
		gamestyle.margin.bottom = (int)(1 * Styles.wpx);
		
		gamestyle.padding.top = (int)(8 * Styles.wpy);
		gamestyle.padding.bottom = (int)(8 * Styles.wpy);
		gamestyle.padding.left = (int)(8 * Styles.wpy);
		gamestyle.padding.right = (int)(8 * Styles.wpy);

		imagestyle = new GUIStyle();
		label1style = new GUIStyle();
		// The font file is chosen by screen size; index 1 sets the player-name line and index 0
		// the detail line in label2style.
		label1style.font = (Font)Resources.Load("Fonts/BRLNSR_"+Styles.font_sizes[Styles.screen_size][1]);
		label1style.clipping = TextClipping.Clip;
		label1style.wordWrap = true;
		
		
		label2style = new GUIStyle();
		label2style.font = (Font)Resources.Load("Fonts/ARIAL_"+Styles.font_sizes[Styles.screen_size][0]);
		
		label2style.wordWrap = true;

        // mostrarPartida picks numtex[num % 10], so row 10 shows digit 0 and row 11 digit 1.
        numtex = new Texture2D[10];
        numtex[0] = (Texture2D)Resources.Load("Textures/fitxa_512_0", typeof(Texture2D));
        numtex[1] = (Texture2D)Resources.Load("Textures/fitxa_512_1", typeof(Texture2D));
        numtex[2] = (Texture2D)Resources.Load("Textures/fitxa_512_2", typeof(Texture2D));
        numtex[3] = (Texture2D)Resources.Load("Textures/fitxa_512_3", typeof(Texture2D));
        numtex[4] = (Texture2D)Resources.Load("Textures/fitxa_512_4", typeof(Texture2D));
        numtex[5] = (Texture2D)Resources.Load("Textures/fitxa_512_5", typeof(Texture2D));
        numtex[6] = (Texture2D)Resources.Load("Textures/fitxa_512_6", typeof(Texture2D));
        numtex[7] = (Texture2D)Resources.Load("Textures/fitxa_512_7", typeof(Texture2D));
        numtex[8] = (Texture2D)Resources.Load("Textures/fitxa_512_8", typeof(Texture2D));
        numtex[9] = (Texture2D)Resources.Load("Textures/fitxa_512_9", typeof(Texture2D));
        
		if (WebSystem.is_facebook) base.loadFacebookFriends();
		
		// Mostrar Anuncio
		mobileIntegration.showAd();
		
	}
	
	public virtual void Update() {
        // Started every frame, but each run handles at most one game and does nothing while
        // another run holds DefaultGUI.loading_image, so pictures load one at a time.
        StartCoroutine( loadThumbnails() );
        
		// The Android back key leaves the list for StartGame.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape)) {
			Application.LoadLevel("StartGame");
		} else {
			// On press, record the offset and raise the frame rate so the drag redraws smoothly.
			if (Input.GetMouseButtonDown(0)) {
				scrolling = true;
				scrollStart = Input.mousePosition.y - scrollPosition.y;
				Globals.setHighFrameRate();
			}
			
			float oldscroll;
			
			// While the button is held the list follows the pointer and the speed is measured,
			// e.g. 12 px moved in 0.02 s gives 600 px/s.
			if (scrolling) {
				if (Input.GetMouseButton(0)) {
					oldscroll = scrollPosition.y;
					scrollPosition.y = Input.mousePosition.y - scrollStart;
					scroll_speed = (scrollPosition.y-oldscroll)/Time.deltaTime;
				} else {
					scrolling = false;
				}
				
			} else {
				// After release the speed shrinks by 0.9 each frame; from 600 px/s it falls below
				// 0.01 after about 105 frames, then stops and the frame rate drops back.
				if (Mathf.Abs(scroll_speed) > 0.01f) {
					scroll_speed *= 0.9f;
					scrollPosition.y = scrollPosition.y + scroll_speed * Time.deltaTime;
				} else {
					scroll_speed = 0;
					Globals.setLowFrameRate();
				}
			}

		}
	}
	
	public virtual void OnGUI () {
		GUI.enabled = true;
		
		Styles.loadSkin();
		
		// --- Cabecera
		Styles.showTitle(LocaleManager.getLiteral("user game list","user",WebSystem.alias), false, true, "StartGame", true, true);		
		GUILayout.Space(5 * Styles.wpx);

		// --- Contenido
		int i;
		PartidaSimple f = default(PartidaSimple);
		
		
		// Clearing the stored UID makes the login scene ask again. If the first reply cannot be
		// parsed and no earlier code 0 was stored, response is still -1 here and the player is
		// sent to login.
		if (response != 0 && !loading) {
			// Borramos registro para forzar nueva descarga
			PlayerPrefs.SetString("UID", string.Empty);
			PlayerPrefs.Save ();
			Application.LoadLevel("StartLogin");
		} else {
		
			GUILayout.BeginHorizontal();
			// Each navigation button returns right after loading a scene, so the rest of this GUI
			// pass is skipped.
			if (GUILayout.Button(ranking,Styles.getGUIStyleButton(ImagePosition.ImageAbove,(int)(0 * Styles.wpx)),GUILayout.ExpandWidth(true))) {
				Ranking.page = 0;
				Ranking.type = "friends";
				Application.LoadLevel("Ranking");
				return;
			}
	
			GUILayout.Space(Styles.wpx * 5);
			if (GUILayout.Button(addg,Styles.getGUIStyleButton(ImagePosition.ImageAbove,(int)(0 * Styles.wpx)),GUILayout.ExpandWidth(true))) {
				Application.LoadLevel("NewGame");
				return;
			}
	
			GUILayout.Space(Styles.wpx * 5);
			// This "Invite" button opens the friend list for Facebook users; others get the share
			// dialog and stay on this screen.
			if (GUILayout.Button(logout,Styles.getGUIStyleButton(ImagePosition.ImageAbove,(int)(0 * Styles.wpx)),GUILayout.ExpandWidth(true))) {
				if (WebSystem.is_facebook) {
					FriendList.action = "fb";
	                Application.LoadLevel("FriendList");
	                return;
				} else {
		            mobileIntegration.shareIntent(LocaleManager.getLiteral("join me"), LocaleManager.getLiteral("great time"));
		        }
			}
	
			GUILayout.EndHorizontal();
			GUILayout.Space(5 * Styles.wpx);
	
			GUILayout.BeginHorizontal();
				scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true));
				// Reset here because mostrarPartida counts the rows drawn in this pass.
				num_partidas = 0;
					
				// Esperando
				if (part_esperando != null && part_esperando.Length > 0) {
					GUILayout.BeginHorizontal("subtitle");
					Styles.showSubTitle(LocaleManager.getLiteral("waiting response"));
					GUILayout.EndHorizontal();
		
					for (i=0; i<part_esperando.Length; i++) {
						f = part_esperando[i];
						string ql = null;
		
						// For a game this player created, the label names the invitee when one
						// exists (id_usuario2 > 0) or says an opponent is awaited; otherwise it
						// names who sent the invite.
						if (f.id_usuario1==WebSystem.id_usuario) {
							if (f.id_usuario2 > 0) ql = LocaleManager.getLiteral("you invited user","user",f.usuario2); 
							else ql = LocaleManager.getLiteral("waiting opponent"); 
						} else {
							ql = LocaleManager.getLiteral("user invited you","user",f.usuario1);
						}
						// i+1 numbers rows within each group, so the digit tiles restart at 1 per
						// group; true draws the row white.
						if (f != null) mostrarPartida(f,ql, i+1, true);
					}
					
				}
				
				// Jugando, tu turno
				if (part_jugando_tu != null && part_jugando_tu.Length > 0) {
					GUILayout.BeginHorizontal("subtitle");
					Styles.showSubTitle(LocaleManager.getLiteral("your turn"));
					GUILayout.EndHorizontal();
					for (i=0; i<part_jugando_tu.Length; i++) {
						f = part_jugando_tu[i];
						// The name is usuario2 when estado is 1 and usuario1 otherwise; false lets
						// the row take its age tint.
						if (f != null) mostrarPartida(f,LocaleManager.getLiteral("user is waiting","user",(f.estado == 1) ? f.usuario2 : f.usuario1), i+1, false);
					}
				}
				
				// jugando, turno del otro
				if (part_jugando_otro != null && part_jugando_otro.Length > 0) {
					GUILayout.BeginHorizontal("subtitle");
					Styles.showSubTitle(LocaleManager.getLiteral("waiting opponent"));
					GUILayout.EndHorizontal();
					for (i=0; i<part_jugando_otro.Length; i++) {
						f = part_jugando_otro[i];
						// Same choice as the your-turn group with the two names swapped.
						if (f != null) mostrarPartida(f,LocaleManager.getLiteral("waiting user","user",(f.estado == 1) ? f.usuario1 : f.usuario2), i+1, true);
					}
				}
				
				// finalizadas
				if (part_finalizadas != null && part_finalizadas.Length > 0) {
					GUILayout.BeginHorizontal("subtitle");
					Styles.showSubTitle(LocaleManager.getLiteral("finished games"));
					GUILayout.EndHorizontal();
					for (i=0; i<part_finalizadas.Length; i++) {
						f = part_finalizadas[i];
						if (f != null) {
							// A win is reported when this player's points are higher than the
							// opponent's; otherwise the opponent is named as winner, and rows
							// where this player is neither side are not drawn.
							if ((f.id_usuario1 == WebSystem.id_usuario && f.puntos1 > f.puntos2) ||
								(f.id_usuario2 == WebSystem.id_usuario && f.puntos2 > f.puntos1)) mostrarPartida(f,LocaleManager.getLiteral("you won"), i+1, true);
							else if (f.id_usuario1 == WebSystem.id_usuario) mostrarPartida(f,LocaleManager.getLiteral("user won","user",f.usuario2), i+1, true);
							else if (f.id_usuario2 == WebSystem.id_usuario) mostrarPartida(f,LocaleManager.getLiteral("user won","user",f.usuario1), i+1, true);
						}
					}
				}
				GUILayout.EndScrollView();
			GUILayout.EndHorizontal();

			// --- Fin de contenido`
			
			if (loading){ 
				GUILayout.BeginHorizontal();
					GUIExtras.Loading();
				GUILayout.EndHorizontal();
			}
			// Lite builds reserve room at the bottom for the ad banner.
			if (Globals.isLite) GUILayout.Space(mobileIntegration.getAdHeight());
		
		} // if response==0
		
	}

	/// <summary>
	/// Draws one game row: tinted background, picture, names, status line, age, and the buttons
	/// allowed in its state.
	/// </summary>
	public virtual void mostrarPartida (PartidaSimple part, string label, int num, bool white) {
		
		num_partidas++;
		string tiempo = null;
		Color barcolor = new Color();

		// The age is bucketed by 60, 3600 and 86400; e.g. 5400 falls in the hour range, shows "1h"
		// and gets yellow.
		if(part.tiempo < 60) {
			tiempo = "now";
			barcolor = colgreen;
		} else if(part.tiempo < 3600) {
			barcolor = colgreen;
            tiempo = Mathf.Floor(part.tiempo/60) + "m";
		} else if(part.tiempo < 86400) {
			barcolor = colyellow;
			tiempo = Mathf.Floor(part.tiempo/3600) + "h";
		} else {
			barcolor = colred;
			tiempo = Mathf.Floor(part.tiempo/86400) + "d";
		}

		if (white) barcolor = colwhite; // alternancia de color

		// The tint is set only while the group opens so its background takes the colour and the
		// contents draw untinted; the end of the row repeats this.
		GUI.color = barcolor;
		GUILayout.BeginHorizontal(gamestyle);
		GUI.color = Color.white;

		// Uses the photo from loadThumbnails when present, otherwise a digit tile.
		imagestyle.normal.background = (Texture2D)((part.picture != null) ? part.picture : numtex[num%10]);
		GUILayout.Box ("",imagestyle,GUILayout.Width(60 * Styles.wpy),GUILayout.Height(60 * Styles.wpy));

		GUILayout.Space(5 * Styles.wpx);

		GUILayout.BeginVertical(GUILayout.ExpandWidth(true));

		// State 10 shows both names; when this player created the game and no opponent is set yet,
		// no name line is drawn.
		if (part.estado == 10)
			GUILayout.Label(part.usuario1 + " vs " + part.usuario2,label1style);
		else if (part.id_usuario1 == WebSystem.id_usuario) {
			if (part.id_usuario2 > 0) GUILayout.Label(part.usuario2,label1style);
		} else 
			GUILayout.Label(part.usuario1,label1style);

		label2style.normal.textColor = Color.black;

		// State 1 is checked against player 1 and state 2 against player 2; a last action starting
		// with "pasa" gives a pass message, otherwise the last score (lastpoints2 for state 1,
		// lastpoints1 for state 2).
		if (part.ultima_accion.StartsWith("pasa")) {
			if (part.estado == 1) label = label + LocaleManager.getLiteral((part.id_usuario1 != WebSystem.id_usuario) ? "you passed" : "passed");
			if (part.estado == 2) label = label + LocaleManager.getLiteral((part.id_usuario2 != WebSystem.id_usuario) ? "you passed" : "passed");
		} else {
			if (part.estado == 1) label = label + LocaleManager.getLiteral((part.id_usuario1 != WebSystem.id_usuario) ? "you scored": "last scored","points",string.Empty+part.lastpoints2);
			if (part.estado == 2) label = label + LocaleManager.getLiteral((part.id_usuario2 != WebSystem.id_usuario) ? "you scored" : "last scored","points",string.Empty+part.lastpoints1);
		}

		if (part.estado == 1 || part.estado == 2) label = label + ".";

		GUILayout.Label(label,label2style);
	    
	    // The age line appears only for states above 0.
	    if (part.estado > 0) {
		     	label2style.normal.textColor = colredtext;
				GUILayout.Label(tiempo,label2style);
	    }
		GUILayout.EndVertical();
		
		
		// The creator of a waiting game can cancel (code 2); the invitee can accept (1) or reject
		// (0), the codes responderPartida sends.
		if (part.estado == 0) { // esperando
			if (part.id_usuario1 == WebSystem.id_usuario) {
				if(GUILayout.Button(LocaleManager.getLiteral("Cancel"),Styles.getGUIStyleButton(),GUILayout.ExpandWidth(false), GUILayout.ExpandHeight (true))) {
					StartCoroutine(responderPartida(part.id_partida,2));
				}
			} else {
				if(GUILayout.Button(LocaleManager.getLiteral("Accept"),Styles.getGUIStyleButton(),GUILayout.ExpandWidth(false), GUILayout.ExpandHeight (true))) {
					StartCoroutine(responderPartida(part.id_partida,1));
				}
				GUILayout.Space(Styles.wpx * 5);
				if(GUILayout.Button(LocaleManager.getLiteral("Reject"),Styles.getGUIStyleButton(),GUILayout.ExpandWidth(false), GUILayout.ExpandHeight (true))) {
					StartCoroutine(responderPartida(part.id_partida,0));
				}
			}
		} else {

			// State 10 offers Drop; in states 1 and 2 a Nudge posts a chat line when the matching
			// player is not this user.
			if (part.estado == 10) {
				if(GUILayout.Button(LocaleManager.getLiteral("Drop"),Styles.getGUIStyleButton(),GUILayout.ExpandWidth(false), GUILayout.ExpandHeight (true))) {
					StartCoroutine(dropPartida(part.id_partida));
				}
			} else if (part.estado == 1 && part.id_usuario1 != WebSystem.id_usuario) {
				
				if(GUILayout.Button(LocaleManager.getLiteral("Nudge"),Styles.getGUIStyleButton(),GUILayout.ExpandWidth(false), GUILayout.ExpandHeight (true))) {
					StartCoroutine(sendChat(part.id_partida,LocaleManager.getLiteral("hey there")));
				}
			
			} else if (part.estado == 2 && part.id_usuario2 != WebSystem.id_usuario) {
				if(GUILayout.Button(LocaleManager.getLiteral("Nudge"),Styles.getGUIStyleButton(),GUILayout.ExpandWidth(false), GUILayout.ExpandHeight (true))) {
					StartCoroutine(sendChat(part.id_partida,LocaleManager.getLiteral("hey there")));
				}
			}
			GUILayout.Space(Styles.wpx * 5);
			// Game reads the chosen game from WebSystem.id_partida.
			if(GUILayout.Button(LocaleManager.getLiteral("Enter"),Styles.getGUIStyleButton(),GUILayout.ExpandWidth(false), GUILayout.ExpandHeight (true))) {
				WebSystem.id_partida = part.id_partida;
				Application.LoadLevel("Game");
			}
		}
		
		GUI.color = barcolor;
		GUILayout.EndHorizontal();
		GUI.color = Color.white;
	}
	
	/// <summary>
	/// Posts a chat line with the text URL-escaped; the reply is parsed but the list is left as it
	/// is.
	/// </summary>
	public virtual IEnumerator sendChat (int id_partida, string text) {
		
		WWW w3 = new WWW(WebSystem.baseURL+"chat_post.php?uid=" + WebSystem.UID+"&id_partida="+id_partida+"&text="+WWW.EscapeURL(text));
		
		while(!(w3.isDone)) {
			 yield return w3 ;
		} 
		
		string message = System.Text.Encoding.UTF8.GetString(w3.bytes);
		
		Hashtable topResponse = (Hashtable)JSONParse.JSONParse(message);
		int response = int.Parse(topResponse["codigo_error"].ToString());
		
	}
	
	/// <summary>
	/// Shows the spinner while deleting; on code 0 the reply goes to loadGamesData, so it is read
	/// as a full game list.
	/// </summary>
	public virtual IEnumerator dropPartida(int id_partida) {
		
		loading = true;
		WWW w3 = new WWW(WebSystem.baseURL+"borrar_partida.php?uid=" + WebSystem.UID+"&id_partida="+id_partida);
		yield return w3 ;
		string message = System.Text.Encoding.UTF8.GetString(w3.bytes);
		
		Hashtable topResponse = (Hashtable)JSONParse.JSONParse(message);
		// A failed request or a reply that is not JSON ends the wait.
		if (topResponse == null) { loading = false; yield break; }
		int response = int.Parse(topResponse["codigo_error"].ToString());

		if (response == 0) {
			loadGamesData(message);
		}
		
		loading = false;
	}
	
	/// <summary>
	/// Sends the answer to an invite; on code 0, reject (0) or cancel (2) rebuilds the list from
	/// the reply, while accept (1) opens the game.
	/// </summary>
	public virtual IEnumerator responderPartida(int id_partida,int resp) {
		
		loading = true;
		WWW w3 = new WWW(WebSystem.baseURL+"responder_partida.php?uid=" + WebSystem.UID+"&id_partida="+id_partida+"&resp="+resp);
		yield return w3 ;
		string message = System.Text.Encoding.UTF8.GetString(w3.bytes);
		
		Hashtable topResponse = (Hashtable)JSONParse.JSONParse(message);
		// A failed request or a reply that is not JSON ends the wait.
		if (topResponse == null) { loading = false; yield break; }
		int response = int.Parse(topResponse["codigo_error"].ToString());

		if (response == 0) {
			if (resp == 0 || resp == 2) {
				loadGamesData(message);
			} else {
				WebSystem.id_partida = id_partida;
			    Application.LoadLevel("Game");
			}
		}
		
		loading = false;
	}

	/// <summary>
	/// Starts from the code stored by the last loadGamesData, so a saved code decides the first
	/// frames before the download.
	/// </summary>
	public virtual IEnumerator loadGames() {
		this.num_partidas = 0;
		string message = null;
		response = PlayerPrefs.GetInt("GameList_codigo_error",-1);
		
		// With a stored code 0 this waits one frame before requesting; either way the download
		// follows.
		if (response == 0) yield return null;
		
		loading = true;
		
		WWW w3 = new WWW(WebSystem.baseURL+"lista_partidas.php?uid=" + WebSystem.UID);
		yield return w3;

		last_reload = Time.time;
		
		message = System.Text.Encoding.UTF8.GetString(w3.bytes);
		// The reply is handed on as is; loadGamesData keeps the old list and code when it cannot
		// be parsed.
		loadGamesData(message);

		loading = false;
	}
	
	
	/// <summary>
	/// Each run advances one game along the cursor; runs made before any parse only raise
	/// num_partida_thumb, which loadGamesData resets to 0.
	/// </summary>
	public virtual IEnumerator loadThumbnails() {
        
        if (!DefaultGUI.loading_image && tipo_partida_thumb < 4) {
            DefaultGUI.loading_image = true;
            
            PartidaSimple part = null;
            
            // When a group runs out, the cursor moves to the next group and the following check
            // can take its first game in the same run; e.g. with two waiting games the third run
            // takes part_jugando_tu[0].
            if (tipo_partida_thumb == 0 && part_esperando != null) 
                if (num_partida_thumb < part_esperando.Length) part = part_esperando[num_partida_thumb];
                else {
                    num_partida_thumb = 0;
                    tipo_partida_thumb++;
                } 
            
            if (tipo_partida_thumb == 1 && part_jugando_tu != null) 
                if (num_partida_thumb < part_jugando_tu.Length) part = part_jugando_tu[num_partida_thumb];
                else {
                    num_partida_thumb = 0;
                    tipo_partida_thumb++;
                } 
            
            if (tipo_partida_thumb == 2 && part_jugando_otro != null) 
                if (num_partida_thumb < part_jugando_otro.Length) part = part_jugando_otro[num_partida_thumb];
                else {
                    num_partida_thumb = 0;
                    tipo_partida_thumb++;
                } 
                    
            if (tipo_partida_thumb == 3 && part_finalizadas != null) 
                if (num_partida_thumb < part_finalizadas.Length) part = part_finalizadas[num_partida_thumb];
                else {
                    num_partida_thumb = 0;
                    tipo_partida_thumb++;
                } 
                
            
            if (part != null) {
                // Only games whose rival has a Facebook id above 0 get a picture; the cache is
                // keyed by that id as text.
                long id = part.getIdRivalFB(WebSystem.id_usuario);
                if (id > 0) {
                    byte[] bytes = mobileIntegration.loadTextureCache(string.Empty + id);
                    // On a cache miss the 180x180 profile picture is downloaded and cached when
                    // there is no error; on a hit the bytes are decoded into a new texture, which
                    // LoadImage resizes from 4x4.
                    if (bytes == null) {
                        // Comprobar si el usuario tiene foto de FB
                        WWW www = new WWW("http://graph.facebook.com/"+id+"/picture?width=180&height=180");
                        while (!www.isDone) {
                            
                            yield return www;
                        }
                        if (www.error == null) {
                            part.picture = www.texture;
                            mobileIntegration.saveTextureCache(string.Empty + id,www.bytes);
                        }
                    } else {
                        Texture2D tx = new Texture2D(4,4);
                        tx.LoadImage(bytes);
                        part.picture = tx;
                    }
                    
                    
                }
            }            
            
            num_partida_thumb++;
            // Cleared only after any download has finished, so another run can take the next game.
            DefaultGUI.loading_image = false;
        }
        
    }

	/// <summary>
	/// Builds four locals and assigns the fields only at the end, so if a parse step throws the
	/// previous list stays. A missing "esperando" gives an empty group.
	/// </summary>
	public virtual void parsePartidas() {
		int i;
		PartidaSimple[] part_esperando = null;
		PartidaSimple[] part_jugando_tu = null;
		PartidaSimple[] part_jugando_otro = null;
		PartidaSimple[] part_finalizadas = null;

		UnityScript.Lang.Array aux1 = topResponse["esperando"] as UnityScript.Lang.Array;

		
		if (aux1 != null) {
			part_esperando = new PartidaSimple[aux1.Count];
			for (i=0;i<aux1.Count;i++) {
				part_esperando[i] = PartidaSimple.parse((Hashtable)aux1[i]);
			}
		} else part_esperando = new PartidaSimple[0];
		
		UnityScript.Lang.Array aux2 = topResponse["jugando_tu"] as UnityScript.Lang.Array;
		part_jugando_tu = new PartidaSimple[aux2.Count];
		for (i=0;i<aux2.Count;i++) {
			part_jugando_tu[i] = PartidaSimple.parse((Hashtable)aux2[i]);
		}
		UnityScript.Lang.Array aux3 = topResponse["jugando_otro"] as UnityScript.Lang.Array;
		part_jugando_otro = new PartidaSimple[aux3.Count];
		for (i=0;i<aux3.Count;i++) {
			part_jugando_otro[i] = PartidaSimple.parse((Hashtable)aux3[i]);
		}
		UnityScript.Lang.Array aux4 = topResponse["finalizadas"] as UnityScript.Lang.Array;
		part_finalizadas = new PartidaSimple[aux4.Count];
		for (i=0;i<aux4.Count;i++) {
			part_finalizadas[i] = PartidaSimple.parse((Hashtable)aux4[i]);
		}
		this.part_esperando = part_esperando;
		this.part_jugando_tu = part_jugando_tu;
		this.part_jugando_otro = part_jugando_otro;
		this.part_finalizadas = part_finalizadas;

	}

	/// <summary>
	/// Parses a list reply, saves it and its code in PlayerPrefs, rebuilds the arrays and restarts
	/// the thumbnail walk from the first game.
	/// </summary>
	public virtual void loadGamesData(string message) {
        
		this.topResponse = (Hashtable)JSONParse.JSONParse(message);
		// A failed request or a reply that is not JSON leaves the list and its code as they were.
		if (topResponse == null) return;
		this.response = int.Parse(topResponse["codigo_error"].ToString());
		
		PlayerPrefs.SetString("GameList_message", message);
		PlayerPrefs.SetInt("GameList_codigo_error", response);
		PlayerPrefs.Save ();
		
		parsePartidas();

		tipo_partida_thumb = 0;
		num_partida_thumb = 0;
	}
	
	/// <summary>
	/// Reloads the whole list through loadGames.
	/// </summary>
	public virtual void refreshList( string sriv) {
	    StartCoroutine(loadGames());
	}
	
	
}
