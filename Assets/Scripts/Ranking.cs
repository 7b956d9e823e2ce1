/*
 * Shows a paged leaderboard for friends, country or world, fetched from the game server, with drag
 * scrolling, a picture per row and buttons to add a friend or start a game. Start sets up styles
 * and launches LoadList, which reads any reply cached in PlayerPrefs for the current page and
 * type, then requests the server copy and stores it back. Once loading ends, Update starts
 * LoadPersonPhotos2 every frame, and each run fills at most one slot of photos. OnGUI draws from
 * lista and topResponse2, and the static page and type keep their values across the scene reloads
 * used to switch tabs.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Ranking : DefaultGUI 
{
	/// <summary>
	/// Stays true until LoadList has a server reply, so Update does not start picture loading and
	/// OnGUI shows the loading indicator instead of rows.
	/// </summary>
	public bool loading = true;
	/// <summary>
	/// Set while a challenge or friend request is waiting, so OnGUI covers the screen with the
	/// loading overlay.
	/// </summary>
	public bool loading2;
	public UnityScript.Lang.Array lista;
	public int response = -1;
	public Vector2 scrollPosition;
	public float scrollStart;
	public bool scrolling;
	public float scroll_speed;

	public GUIStyle gamestyle;

	public GUIStyle gamestyle2;
	public GUIStyle label2style;
	public GUIStyle label1style;
	public Hashtable topResponse2;

	public Texture persona_neutre;

	[System.NonSerialized]
	public static int page;
	[System.NonSerialized]
	public static string type = "friends";

	private GUIContent prev;
	private GUIContent next;

	public GUIContent friends;
	public GUIContent country;
	public GUIContent world;


	/// <summary>
	/// Tint applied to the player's own row at the bottom of the screen.
	/// </summary>
	public Color colgreen = new Color(0.8f, 1, 0.8f, 1);


	public virtual void Start ()
	{
		Globals.Init ();
		mobileIntegration.trackPageView("Ranking");

		scrollPosition = new Vector2(0, 0);
		
		gamestyle2 = new GUIStyle();
		gamestyle = new GUIStyle();
		gamestyle.normal.background = (Texture2D)Resources.Load("Textures/gamebg", typeof(Texture2D));
		gamestyle.margin.bottom = (int)(1 * Styles.wpy);	
		gamestyle.padding.top = (int)(10 * Styles.wpy);	
		gamestyle.padding.bottom = (int)(10 * Styles.wpy);	
		gamestyle.padding.left = (int)(10 * Styles.wpy);	
		gamestyle.padding.right = (int)(10 * Styles.wpy);	
		
		label1style = new GUIStyle(); 
		label1style.font = (Font)Resources.Load("Fonts/BRLNSR_" + Styles.font_sizes[Styles.screen_size][1]); 
		label1style.clipping = TextClipping.Clip; 
		label1style.wordWrap = true; 
		
		label2style = new GUIStyle(); 
		label2style.font = (Font)Resources.Load("Fonts/ARIAL_" + Styles.font_sizes[Styles.screen_size][0]); 
		label2style.wordWrap = true; 

		prev = new GUIContent("", Resources.Load("Textures/ic_prev") as Texture);
		next = new GUIContent("", Resources.Load("Textures/ic_next") as Texture);


		photosloaded = false;
		loading_image = false;
	
		current_photo = 0;

		StartCoroutine(LoadList());

	}

	public bool photosloaded;
	public Texture[] photos;
	public int current_photo;


	/// <summary>
	/// The loading_image flag keeps the runs that Update starts every frame from overlapping, so
	/// while one download waits, later runs return at once. Rows whose field 5 is "0" get no
	/// picture and fall back to persona_neutre in OnGUI. current_photo advances even when a
	/// download fails, so a failed picture is not retried.
	/// </summary>
	public virtual IEnumerator LoadPersonPhotos2()
	{
		
		if (!loading_image && current_photo < 20)
		{
			loading_image = true;
			if (current_photo < lista.length)
			{
				UnityScript.Lang.Array arr = (UnityScript.Lang.Array)lista[current_photo];
				
				string fbid = arr[5] + "";
				if (fbid != "0")
				{
					// A cached byte copy for this id is used when present; otherwise the picture
					// is downloaded and its bytes cached for next time.
					byte[] bytes = mobileIntegration.loadTextureCache(fbid);
					if (bytes == null)
					{
						WWW www = new WWW ("http://graph.facebook.com/" + fbid + "/picture?width=180&height=180");
						while (!www.isDone) yield return www;
						if (www.error == null) 
						{
							photos[current_photo] = www.texture;
							mobileIntegration.saveTextureCache(fbid, www.bytes);
						}
					}
					else
					{
						// The 4x4 size is only a placeholder, since LoadImage resizes the texture
						// to the decoded image.
						Texture2D tx = new Texture2D(4, 4);
						tx.LoadImage(bytes);
						photos[current_photo] = tx;	
					}
					
				}
			}	
			else
			{
				// Reached when current_photo passes the last row, which stops Update from starting
				// further runs.
				photosloaded = true;
			}
			current_photo++;
			loading_image = false;	
		}
	}

	public virtual void Update () 
	{
		if (!loading && !photosloaded)
			StartCoroutine(LoadPersonPhotos2());


		// GESTION DEL BOTON ATRAS DEL TFNO
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape)){
			Application.LoadLevel("GameList");
			return;
		}		

		if (Input.GetMouseButtonDown (0)) 
		{
			Globals.setHighFrameRate();
			scrolling = true;
			// Stores the offset between finger and content so the content follows the drag, e.g.
			// mouse y 300 with scroll 100 gives 200, and a later mouse y of 350 puts scroll at
			// 150.
			scrollStart = Input.mousePosition.y - scrollPosition.y;
		} 

		if (scrolling) 
		{
			if (Input.GetMouseButton (0)) 
			{
				float a = scrollPosition.y;
				scrollPosition.y = Input.mousePosition.y - scrollStart;
				// Speed in pixels per second, kept for the glide after the finger lifts.
				scroll_speed = (scrollPosition.y - a) / Time.deltaTime;

			}
			else 
			{
				scrolling = false;
			}
		} 
		else 
		{
			if (Mathf.Abs(scroll_speed) > 0.01f) 
			{
				// The speed shrinks by a tenth each frame, not each second, e.g. 200, 180, 162,
				// until it falls below 0.01.
				scroll_speed *= 0.9f;
				scrollPosition.y = scrollPosition.y + scroll_speed * Time.deltaTime;
			}
			else
			{
				scroll_speed = 0;
				// The frame rate is lowered once the list is still and raised again on the next
				// press.
				Globals.setLowFrameRate();
			}			
		}
	}	
	
	
	
	

	public virtual void OnGUI()
	{
		Styles.loadSkin();
	    Styles.showTitle(LocaleManager.getLiteral("Ranking"), false, true, "GameList");
		GUILayout.Space (5 * Styles.wpx);
		GUILayout.BeginHorizontal();
		// The tab already shown is disabled so it cannot be picked again.
		if (type == "friends") GUI.enabled = false;
		if (GUILayout.Button (friends, Styles.getGUIStyleButton(ImagePosition.ImageAbove, (int)(0 * Styles.wpx)), GUILayout.ExpandWidth(true) ))
		{
			// A tab click stores the choice in the statics and reloads the scene, and the rest of
			// this frame's layout is not drawn.
			Ranking.page = 0;
			Ranking.type = "friends";
			Application.LoadLevel ("Ranking");
		}		
		else
		{
			GUI.enabled = true;
			if (type == "country") GUI.enabled = false;		
			GUILayout.Space (Styles.wpx * 5);
			if (GUILayout.Button (country, Styles.getGUIStyleButton(ImagePosition.ImageAbove, (int)(0 * Styles.wpx)), GUILayout.ExpandWidth(true) ))
			{
				Ranking.page = 0;
				Ranking.type = "country";
				Application.LoadLevel ("Ranking");
			}		
			else
			{
				GUI.enabled = true;
				if (type == "world") GUI.enabled = false;		
				GUILayout.Space (Styles.wpx * 5);
				if (GUILayout.Button (world, Styles.getGUIStyleButton(ImagePosition.ImageAbove, (int)(0 * Styles.wpx)), GUILayout.ExpandWidth(true) ))
				{
					Ranking.page = 0;
					Ranking.type = "world";
					Application.LoadLevel ("Ranking");
				}		
				else
				{
					GUI.enabled = true;
					
					GUILayout.EndHorizontal();
					
					GUILayout.Space (5 * Styles.wpx);				
					if (loading) GUIExtras.Loading();
					else
					if (lista != null)
					{
						GUILayout.BeginHorizontal();
						if (page > 0)
						{
							if (GUILayout.Button (prev, GUILayout.ExpandHeight(true)))
							{
								page--;
								StartCoroutine(LoadList());
							}
							GUILayout.Space (3 * Styles.wpx);
						}
						
						GUILayout.BeginHorizontal("subtitle");
						Styles.showSubTitle(LocaleManager.getLiteral("Page num", "num", page + 1 + ""));
						GUILayout.EndHorizontal();
						
						
						// The next button appears only for a full page of 20 rows, the same count
						// as the photos slots.
						if (lista.length >= 20)
						{
							GUILayout.Space (3 * Styles.wpx);
							if (GUILayout.Button (next, GUILayout.ExpandHeight(true)))
							{
								page++;
								StartCoroutine(LoadList());
							}
						}					
										
						GUILayout.EndHorizontal();
						GUILayout.Space (5 * Styles.wpx);				
						GUILayout.BeginHorizontal();
						
						scrollPosition = GUILayout.BeginScrollView (scrollPosition, GUILayout.ExpandWidth(true) , GUILayout.ExpandHeight(true) );
						
						for (int a = 0; a < lista.length; a++)
						{
							UnityScript.Lang.Array arr = (UnityScript.Lang.Array)lista[a];
							
							GUILayout.BeginHorizontal(gamestyle);
							
							// photos is indexed by row number, with the neutral picture for rows
							// not yet loaded.
							gamestyle2.normal.background = (Texture2D)(photos[a] == null ? persona_neutre : photos[a]);
							GUILayout.Box("", gamestyle2, GUILayout.Width(60 * Styles.wpy), GUILayout.Height(60 * Styles.wpy) );
							GUILayout.Space(5 * Styles.wpx);							
							
							GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
							// Row fields are read by position: 3 comes before the dot, 1 after it,
							// 2 fills the points text, and 0 is the id passed to addFriend and
							// crearPartida.
							GUILayout.Label((arr[3] + "") + ". " + (arr[1] + ""), label1style);
							GUILayout.Space(5 * Styles.wpx);
							GUILayout.Label(LocaleManager.getLiteral("ranking points", "points", (arr[2] + "")), label2style);
							GUILayout.EndVertical();
							
							// Add friend is shown only when field 4 parses as 0; int.Parse throws
							// if the field is not an integer.
							if (int.Parse(arr[4] + "") == 0)
								if (GUILayout.Button (LocaleManager.getLiteral("Add friend"), Styles.getGUIStyleButton(), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(true))) 
									StartCoroutine(addFriend (arr[0] + ""));

							GUILayout.Space (Styles.wpx * 5);
							if (GUILayout.Button (LocaleManager.getLiteral("Challenge"), Styles.getGUIStyleButton(), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(true)))
								StartCoroutine(crearPartida (arr[0] + ""));
								
							GUILayout.EndHorizontal();
						}
						
							
						GUILayout.EndScrollView();	
						
						GUILayout.EndHorizontal();
												
						GUILayout.Space (5 * Styles.wpx);
						
						GUILayout.BeginHorizontal();

						GUILayout.BeginVertical();
						
						GUILayout.BeginHorizontal("subtitle");
						Styles.showSubTitle(LocaleManager.getLiteral("You"));
						GUILayout.EndHorizontal();

						GUILayout.Space(3 * Styles.wpx);

						GUI.color = colgreen;
						GUILayout.BeginHorizontal(gamestyle);					
						GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
						// The player's own row uses myranking and myelo from the latest reply plus
						// WebSystem.alias, tinted with colgreen until the colour is reset below.
						GUILayout.Label((topResponse2["myranking"] + "") + ". " + WebSystem.alias, label1style);
						GUILayout.Space(Styles.wpx * 5);
						GUILayout.Label(LocaleManager.getLiteral("ranking points", "points", (topResponse2["myelo"] + "")), label2style);
						GUILayout.EndVertical();	
						GUILayout.EndHorizontal();
						
						GUI.color = Color.white;
						
						GUILayout.EndVertical();
						
						GUILayout.EndHorizontal();
						
						// In the lite build, space is left for the ad banner.
						if (Globals.isLite) GUILayout.Space(mobileIntegration.getAdHeight());
					}
					// Drawn last so the overlay sits over the rest of the screen.
					if (loading2) GUIExtras.LoadingScreen();
				}
			}		
		}		
	}
	
	
	public virtual IEnumerator LoadList()
	{
		loading = true;		
		
		// Resets the picture state so Update loads pictures for the new page from the first row.
		photos = new Texture[20];
		photosloaded = false;
		loading_image = false;
	
		current_photo = 0;


		int response;
		// Cache keys combine page and type, e.g. page 2 of "world" reads
		// "Ranking_codigo_error_2_world"; the default -1 means nothing is cached and the branch is
		// skipped.
		response = PlayerPrefs.GetInt("Ranking_codigo_error_" + page + "_" + type, -1);
		string message = null;
		if (response == 0)
		{
			message = PlayerPrefs.GetString("Ranking_message_" + page + "_" + type);
			topResponse2 = (Hashtable)JSONParse.JSONParse(message);
			scrollPosition = new Vector2(0, 0);		
			// The cached list is filled in, but OnGUI keeps showing the loading indicator until
			// loading is cleared after the server reply.
			lista = new UnityScript.Lang.Array(new object[] { topResponse2["lista"] });
		}
		

		WWW w3 = new WWW (WebSystem.baseURL + "ranking.php?uid=" + WebSystem.UID + "&pag=" + page + "&tipo=" + type);		
		yield return w3;
		
		message = System.Text.Encoding.UTF8.GetString(w3.bytes);

		// A failed request or a reply that is not JSON counts as error code -1.
		topResponse2 = (Hashtable)JSONParse.JSONParse(message) ?? new Hashtable { { "codigo_error", -1 } };

		// Any code other than 0, including the -1 given to failed or non-JSON replies, sends the
		// player to StartLogin.
		response = int.Parse(topResponse2["codigo_error"] + "");
		if (response == 0)
		{
			scrollPosition = new Vector2(0, 0);		
			lista = new UnityScript.Lang.Array(new object[] { topResponse2["lista"] });		
		}
		else
		{
			Application.LoadLevel ("StartLogin");	
		}		     
		loading = false;	
		
		
		// The reply is stored whatever its code, so a failed reply also records its code and a
		// later call skips the cached branch for this page and type.
		PlayerPrefs.SetString("Ranking_message_" + page + "_" + type, message);
		PlayerPrefs.SetInt("Ranking_codigo_error_" + page + "_" + type, response);
		PlayerPrefs.Save();
				

	}

	
	/// <summary>
	/// Asks the server to start a game against the given player; success opens GameList, and any
	/// other code goes to StartLogin with the overlay still set.
	/// </summary>
	public virtual IEnumerator crearPartida(string idrival)
	{
		loading2 = true;
		WWW w3 = new WWW (WebSystem.baseURL + "crear_partida.php?uid=" + WebSystem.UID + "&id_rival=" + idrival);		
		yield return w3;
		
		string message = System.Text.Encoding.UTF8.GetString(w3.bytes);

		Hashtable topResponse2 = (Hashtable)JSONParse.JSONParse(message);	      
		// A failed request or a reply that is not JSON ends the wait.
		if (topResponse2 == null) { loading2 = false; yield break; }

		int response = int.Parse(topResponse2["codigo_error"] + "");
		if (response == 0)
		{
			Application.LoadLevel ("GameList");
		}
		else
		{
			Application.LoadLevel ("StartLogin");	
		}		     
	}
	
	
	/// <summary>
	/// Sends a friend request for the given id; success opens FriendList with action "amigos",
	/// while an error code only clears the overlay so the player stays on the ranking.
	/// </summary>
	public virtual IEnumerator addFriend(string idfriend)
	{
		loading2 = true;
		WWW w3 = new WWW (WebSystem.baseURL + "add_amigo.php?uid=" + WebSystem.UID + "&idamigo=" + idfriend );		
		yield return w3;
		
		string message = System.Text.Encoding.UTF8.GetString(w3.bytes);

		Hashtable topResponse2 = (Hashtable)JSONParse.JSONParse(message);	      
		// A failed request or a reply that is not JSON ends the wait.
		if (topResponse2 == null) { loading2 = false; yield break; }

		int response = int.Parse(topResponse2["codigo_error"] + "");
		if (response == 0)
		{
			FriendList.action = "amigos";
			Application.LoadLevel ("FriendList");
		}
		else
		{
			loading2 = false;
		}		     
	}
	
		
	
}
