/*
 * Searches the server for users by alias or email and lists each match with buttons to add them as
 * a friend or to challenge them. OnGUI draws the search row, and Search starts the searchFriends
 * coroutine. That coroutine sets loading while it waits, then replaces lista when the reply's
 * error code is 0. addFriend2 and crearPartida2 set loading2 so OnGUI covers the page with a
 * loading screen, then load another scene depending on the reply. Update handles the Android back
 * key and drag scrolling with decaying momentum on scrollPosition.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class SearchFriends : MonoBehaviour
{
	public string user = "Alias or email";

	/// <summary>
	/// Error code of the last search reply; Start sets it to -1 before any reply arrives.
	/// </summary>
	public int response = -1;

	/// <summary>
	/// Rows of the last successful search; while null, OnGUI skips the whole results block.
	/// </summary>
	public Array lista;

	/// <summary>
	/// True while a search is pending; OnGUI then shows only the loading indicator and returns
	/// early.
	/// </summary>
	public bool loading;

	/// <summary>
	/// True while an add-friend or challenge request is pending; OnGUI then draws a full loading
	/// screen over the page.
	/// </summary>
	public bool loading2;

	public GUIStyle gs;

	/// <summary>
	/// Shared by Update's drag code and the GUILayout scroll view, and reset to the origin after
	/// each successful search.
	/// </summary>
	public Vector2 scrollPosition;

	/// <summary>
	/// Pointer y minus scroll y at touch-down, so a drag keeps the list fixed relative to the
	/// finger.
	/// </summary>
	public float scrollStart;

	public bool scrolling;

	/// <summary>
	/// Scroll speed in pixels per second, measured while dragging and decayed after release.
	/// </summary>
	public float scroll_speed;

	public GUIStyle gamestyle;

	public GUIStyle label2style;

	public GUIStyle label1style;

	public virtual void Start()
	{
		Globals.Init();
		mobileIntegration.trackPageView("SearchFriends");
		response = -1;
		gs = new GUIStyle();
		gs.padding.top = (int)(Styles.wpy * 170f);
		scrollPosition = new Vector2(0, 0);
		gamestyle = new GUIStyle();
		// Frames each result row with the gamebg texture; margin and padding scale with
		// Styles.wpy.
		gamestyle.normal.background = (Texture2D)Resources.Load("Textures/gamebg", typeof(Texture2D));
		gamestyle.margin.bottom = (int)(1f * Styles.wpy);
		gamestyle.padding.top = (int)(10f * Styles.wpy);
		gamestyle.padding.bottom = (int)(10f * Styles.wpy);
		gamestyle.padding.left = (int)(10f * Styles.wpy);
		gamestyle.padding.right = (int)(10f * Styles.wpy);
		label1style = new GUIStyle();
		// Font names take a size from Styles.font_sizes for the current screen size: index 1 for
		// the name label, index 0 for the ranking label.
		label1style.font = (Font)Resources.Load("Fonts/BRLNSR_" + Styles.font_sizes[Styles.screen_size][1]);
		label2style = new GUIStyle();
		label2style.font = (Font)Resources.Load("Fonts/ARIAL_" + Styles.font_sizes[Styles.screen_size][0]);
		label2style.wordWrap = true;
	}

	public virtual void Update()
	{
		// On Android the back key returns to FriendList, and that frame does no scroll handling.
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
		{
			Application.LoadLevel("FriendList");
		}
		else
		{
			if (Input.GetMouseButtonDown(0))
			{
				// A touch raises the frame rate for smooth scrolling; it is lowered again once
				// momentum dies out.
				Globals.setHighFrameRate();
				scrolling = true;
				// Example: pointer y 500 with scroll 100 gives scrollStart 400, so moving the
				// pointer to 520 sets scroll to 120.
				scrollStart = Input.mousePosition.y - scrollPosition.y;
			}

			if (scrolling)
			{
				if (Input.GetMouseButton(0))
				{
					float last_y = scrollPosition.y;
					scrollPosition.y = Input.mousePosition.y - scrollStart;
					// Speed comes from the last frame's movement; for example, 20 px in 0.02 s is
					// 1000 px/s, which carries on as momentum after release.
					scroll_speed = (scrollPosition.y - last_y) / Time.deltaTime;
				}
				else
				{
					scrolling = false;
				}
			}
			else if (!(Mathf.Abs(scroll_speed) <= 0.01f))
			{
				// After release, speed loses 10% per frame while still moving the list; from 1000
				// px/s it drops under 0.01 after about 110 frames.
				scroll_speed *= 0.9f;
				scrollPosition.y = scrollPosition.y + scroll_speed * Time.deltaTime;
			}
			else
			{
				// Once speed is within 0.01 it is set to 0 and the frame rate is lowered; this
				// repeats on every idle frame.
				scroll_speed = 0;
				Globals.setLowFrameRate();
			}
		}
	}

	public virtual void OnGUI()
	{
		Styles.loadSkin();
		Styles.showTitle(LocaleManager.getLiteral("Search alias"), false, true, "FriendList");
		GUILayout.Space(5 * Styles.wpx);
		GUILayout.BeginHorizontal();
		// The search row is drawn before the loading check, so it stays visible and clickable
		// while a search is pending.
		user = GUIExtras.InputText(user, false, 62, 1, LocaleManager.getLiteral("Alias or email"));
		GUILayout.Space(5 * Styles.wpx);
		if (GUILayout.Button(LocaleManager.getLiteral("Search"), Styles.getGUIStyleButton(), GUILayout.ExpandHeight(true), GUILayout.Width(170 * Styles.wpx)))
		{
			StartCoroutine_Auto(searchFriends(user));
		}
		GUILayout.EndHorizontal();
		GUILayout.Space(Styles.wpy * 5);
		if (loading)
		{
			GUIExtras.Loading();
			return;
		}
		// Results appear only after a successful search; an empty list shows the header with no
		// rows.
		if (lista != null)
		{
			GUILayout.BeginHorizontal();
			GUILayout.BeginHorizontal((GUIStyle)"subtitle");
			Styles.showSubTitle(LocaleManager.getLiteral("Users found"));
			GUILayout.EndHorizontal();
			GUILayout.EndHorizontal();
			GUILayout.Space(5 * Styles.wpx);
			GUILayout.BeginHorizontal();
			scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
			for (int i = 0; i < lista.Count; i++)
			{
				// Each row is itself an Array: 0 is the id sent to the server, 1 the displayed
				// name, 2 a numeric flag, and 3 the ranking.
				Array array = (Array)lista[i];
				GUILayout.BeginHorizontal(gamestyle);
				GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
				GUILayout.Label(array[1].ToString(), label1style);
				GUILayout.Space(5 * Styles.wpx);
				GUILayout.Label(LocaleManager.getLiteral("Ranking num", "num", array[3].ToString()), label2style);
				GUILayout.EndVertical();
				// Because && short-circuits, the Add friend button is drawn only when field 2
				// parses to 0; a non-numeric field 2 makes int.Parse throw.
				if (int.Parse(array[2].ToString()) == 0 && GUILayout.Button(LocaleManager.getLiteral("Add friend"), Styles.getGUIStyleButton(), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(true)))
				{
					StartCoroutine_Auto(addFriend2(array[0].ToString()));
				}
				GUILayout.Space(5 * Styles.wpx);
				if (GUILayout.Button(LocaleManager.getLiteral("Challenge"), Styles.getGUIStyleButton(), GUILayout.ExpandWidth(false), GUILayout.ExpandHeight(true)))
				{
					StartCoroutine_Auto(crearPartida2(array[0].ToString()));
				}
				GUILayout.EndHorizontal();
			}
			GUILayout.EndScrollView();
			GUILayout.EndHorizontal();
			// Lite builds leave room below the list for the ad height.
			if (Globals.isLite)
			{
				GUILayout.Space(mobileIntegration.getAdHeight());
			}
		}
		// Drawn last so it covers everything above it.
		if (loading2)
		{
			GUIExtras.LoadingScreen();
		}
	}

	/// <summary>
	/// Sends the URL-escaped text with the user's UID and waits for the reply. On error code 0 it
	/// replaces lista; any other code keeps the previous results, and response stores the code in
	/// both cases.
	/// </summary>
	public virtual IEnumerator searchFriends(string user)
	{
		loading = true;
		WWW w = new WWW(WebSystem.baseURL + "buscar_users.php" + "?uid=" + WebSystem.UID + "&user=" + WWW.EscapeURL(user));
		yield return w;
		// Cleared before parsing, so the page leaves the loading state even if parsing throws.
		loading = false;
		string message = System.Text.Encoding.UTF8.GetString(w.bytes);
		Hashtable topResponse = (Hashtable)JSONParse.JSONParse(message);
		response = int.Parse(topResponse["codigo_error"].ToString());
		if (response == 0)
		{
			// Starts the new results at the top.
			scrollPosition = new Vector2(0, 0);
			// Given the server's list, the new Array takes its rows, so lista.Count counts the rows.
			lista = new Array(topResponse["lista"]);
		}
	}

	/// <summary>
	/// Asks the server to create a game against the given user id; code 0 loads GameList and any
	/// other code loads StartLogin.
	/// </summary>
	public virtual IEnumerator crearPartida2(string idrival)
	{
		loading2 = true;
		WWW w = new WWW(WebSystem.baseURL + "crear_partida.php" + "?uid=" + WebSystem.UID + "&id_rival=" + idrival);
		yield return w;
		string message = System.Text.Encoding.UTF8.GetString(w.bytes);
		Hashtable topResponse2 = (Hashtable)JSONParse.JSONParse(message);
		// A failed request or a reply that is not JSON ends the wait.
		if (topResponse2 == null) { loading2 = false; yield break; }
		int response2 = int.Parse(topResponse2["codigo_error"].ToString());
		if (response2 == 0)
		{
			Application.LoadLevel("GameList");
		}
		else
		{
			Application.LoadLevel("StartLogin");
		}
		loading2 = false;
	}

	/// <summary>
	/// Asks the server to add the given user as a friend. On code 0 it sets FriendList.action to
	/// "amigos" before loading FriendList; other codes only clear loading2 and stay on this page.
	/// </summary>
	public virtual IEnumerator addFriend2(string idfriend)
	{
		loading2 = true;
		WWW w = new WWW(WebSystem.baseURL + "add_amigo.php" + "?uid=" + WebSystem.UID + "&idamigo=" + idfriend);
		yield return w;
		string message = System.Text.Encoding.UTF8.GetString(w.bytes);
		Hashtable topResponse2 = (Hashtable)JSONParse.JSONParse(message);
		// A failed request or a reply that is not JSON ends the wait.
		if (topResponse2 == null) { loading2 = false; yield break; }
		int response2 = int.Parse(topResponse2["codigo_error"].ToString());
		if (response2 == 0)
		{
			FriendList.action = "amigos";
			Application.LoadLevel("FriendList");
		}
		loading2 = false;
	}
}
