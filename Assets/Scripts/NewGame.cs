/*
 * Menu for starting a multiplayer match. The friends and recent buttons set FriendList.action and
 * load the FriendList scene. The random button runs partidaRandom, which asks the server for a
 * random match and returns to GameList when codigo_error is 0. The Android back key also returns
 * to GameList.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using Boo.Lang;
[System.Serializable]
public class NewGame : MonoBehaviour {
	public bool loading = true;
	public Hashtable topResponse;
	public int response = -1;
	public GUIContent friends;
	public GUIContent random;
	public GUIContent recent;
	
	public virtual void Start () {
		Globals.Init();
		mobileIntegration.trackPageView("NewGame");
		friends = new GUIContent(LocaleManager.getLiteral( "With friends"), Resources.Load("Textures/ic_friends") as Texture);
		random = new GUIContent(LocaleManager.getLiteral( "Random opponent"), Resources.Load("Textures/ic_random") as Texture);
		recent = new GUIContent(LocaleManager.getLiteral( "Recent opponents"), Resources.Load("Textures/ic_recent") as Texture);
	}

	public virtual void Update () {
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
			Application.LoadLevel ("GameList");
	}

	public virtual void OnGUI () {
		Styles.loadSkin();
		Styles.showTitle(LocaleManager.getLiteral("New Game"), false, true, "GameList");
		GUILayout.Space(5*Styles.wpx);
		if(GUILayout.Button(friends, Styles.getGUIStyleButton())) {
			// The action string tells the FriendList scene which list to show: "amigos" for
			// friends, "oponentes" for recent opponents.
			FriendList.action = "amigos";
		 	Application.LoadLevel ("FriendList");
		}
		GUILayout.Space(5*Styles.wpx);
		if(GUILayout.Button(recent, Styles.getGUIStyleButton())) {
			FriendList.action = "oponentes";
			Application.LoadLevel ("FriendList");
		}
		GUILayout.Space(5*Styles.wpx);
		if(GUILayout.Button(random, Styles.getGUIStyleButton())) StartCoroutine(partidaRandom());
	}

	public virtual IEnumerator partidaRandom() {
		// The request identifies the player only by the stored UID.
		WWW w = new WWW (WebSystem.baseURL+"partida_random.php"+"?uid="+WebSystem.UID);
		yield return w;

		string message = Encoding.UTF8.GetString(w.bytes);
		Hashtable topResponse = JSONParse.JSONParse(message) as Hashtable;
		int response = int.Parse(topResponse["codigo_error"].ToString());
		// A nonzero code leaves the player on this screen, and no message is shown.
		if (response == 0) Application.LoadLevel ("GameList");
	}
}
