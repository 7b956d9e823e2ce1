/*
 * Shows a scrollable list of players sent by the server and lets the user add one as a friend or
 * start a game against them. Update starts LoadList once; it sets loading while the request runs
 * and fills lista. OnGUI draws a spinner until loading clears, then one row per entry. Row buttons
 * start crearPartida or addFriend, and each of these leaves the scene once the server replies.
 * Touch dragging in Update moves scrollPosition, which OnGUI passes to the scroll view.
 */
using UnityEngine;
using System.Collections; 
using System.Collections.Generic; 

[System.Serializable]
public class FindContacts : MonoBehaviour {

	public bool loading = true;
	public UnityScript.Lang.Array lista;
	public int response = -1;
	public Vector2 scrollPosition;
	public float scrollStart;
	public bool scrolling = false;
	public GUIStyle gamestyle;
	public GUIStyle label2style;
	public GUIStyle label1style;
	public string[] emails;
	public bool searching = false;

	/// <summary>
	/// Builds the row and label styles once. Padding is scaled by Styles.wpy and fonts are picked
	/// by Styles.screen_size, so rows keep their proportions on different screens.
	/// </summary>
	public virtual void Start () {
		Globals.Init();
		mobileIntegration.trackPageView("FindContacts");
		scrollPosition = new Vector2(0, 0);
		gamestyle= new GUIStyle();
		gamestyle.normal.background = ((Texture2D)Resources.Load("Textures/gamebg", typeof(Texture2D)));
		gamestyle.margin.bottom = (int)(1*Styles.wpy);
		gamestyle.padding.top = (int)(5*Styles.wpy);
		gamestyle.padding.bottom = (int)(5*Styles.wpy);
		gamestyle.padding.left = (int)(5*Styles.wpy);
		gamestyle.padding.right = (int)(5*Styles.wpy);
		label1style = new GUIStyle();
		label1style.font = ((Font)Resources.Load("Fonts/BRLNSR_"+Styles.font_sizes[Styles.screen_size][1]));
		
		label2style = new GUIStyle();
		label2style.font = ((Font)Resources.Load("Fonts/ARIAL_"+Styles.font_sizes[Styles.screen_size][0]));

		label2style.wordWrap = true;
	}

	public virtual void Update () {
		// searching is never reset, so the list is requested only once per scene load.
		if (!searching) {
			searching = true;
			StartCoroutine("LoadList");
		}

		// On Android the Escape key is the back button, and it returns to FriendList.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape)) {
			Application.LoadLevel("FriendList");
		} else {
			if (Input.GetMouseButtonDown(0)) {
				Globals.setHighFrameRate();
				scrolling = true;
				// Stores the offset between finger and scroll position so the list follows the
				// finger: a press at y 300 with scroll y 100 gives 200, and a drag to y 350 sets
				// scroll y to 150.
				scrollStart = Input.mousePosition.y - scrollPosition.y;
			}
			
			if (scrolling) {
				if (Input.GetMouseButton(0)) {
					scrollPosition.y = Input.mousePosition.y - scrollStart;
				} else {
					// Releasing the touch ends the drag and restores the low frame rate that was
					// raised on press.
					Globals.setLowFrameRate();
					scrolling = false;
				}
			}
		}
	
	}

	public virtual void OnGUI () {
		Styles.loadSkin();
		
		Styles.showTitle(LocaleManager.getLiteral("Finding contacts"), false, true, "FriendList");
		
		GUILayout.Space(5*Styles.wpx);
		
		if (loading) {
			GUIExtras.Loading();
		} else {
			if (lista!=null) {
				scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(Screen.width), GUILayout.ExpandHeight(true));
				for (int i=0; i<lista.Count; i++) {
					// Each row is an array: index 0 is the id sent to the server, 1 the name, 2 a
					// flag where 0 shows Add friend, and 3 the ranking.
					UnityScript.Lang.Array row = (UnityScript.Lang.Array)lista[i];
				
					GUILayout.BeginHorizontal(gamestyle);
					
					GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
					GUILayout.Label(row[1].ToString(), label1style);
					
					GUILayout.Label(LocaleManager.getLiteral("Ranking pos", "ranking", row[3].ToString()), label2style);
					GUILayout.EndVertical();
					
					// The && short-circuits, so the button is drawn only for rows whose flag is 0.
					if (int.Parse(row[2].ToString())==0 && GUILayout.Button(LocaleManager.getLiteral("Add friend"), Styles.getGUIStyleButton(), GUILayout.ExpandWidth(false))) {
						StartCoroutine(addFriend(row[0].ToString()));
					}
					
					GUILayout.Space(Styles.wpx*5);
					
					if (GUILayout.Button("Play", Styles.getGUIStyleButton(), GUILayout.ExpandWidth(false))) {
						StartCoroutine(crearPartida(row[0].ToString()));
					}
					
					GUILayout.EndHorizontal();
				}
				
				GUILayout.EndScrollView();
				
				if (Globals.isLite) GUILayout.Space(mobileIntegration.getAdHeight());
			}
		}
	}
	public virtual IEnumerator LoadList() {
		loading = true;

		// Yields a frame so OnGUI can draw the loading spinner before the request is built.
		yield return null;

		WWWForm form = new WWWForm();
		string listaemails = "";
		
		form.AddField("amigos", listaemails);
		
		WWW w = new WWW(WebSystem.baseURL+"registrar_amigos.php"+"?uid="+WebSystem.UID, form);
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
			// Any non-zero error code sends the user back to the login scene.
			Application.LoadLevel("StartLogin");
		}
		
		loading = false;
	}
	
	/// <summary>
	/// Creates a game against idrival. Code 0 opens GameList, and any other code returns to login.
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
	/// On code 0 this reloads FriendList; any other code leaves this screen as it is.
	/// </summary>
	public virtual IEnumerator addFriend(string idfriend) { 
		WWW w = new WWW(WebSystem.baseURL+"add_amigo.php"+"?uid="+WebSystem.UID+"&idamigo="+idfriend);
		yield return w; 
		string message = System.Text.Encoding.UTF8.GetString(w.bytes);

		Hashtable topResponse = (Hashtable)JSONParse.JSONParse(message);
		int response = int.Parse(topResponse["codigo_error"].ToString());
		if (response == 0) {
			Application.LoadLevel("FriendList");
		}
	}

}
