/*
 * Screen telling players the game has been replaced by a newer one, with two buttons that open
 * store links. The Android back key quits the app.
 */
using UnityEngine;
using Boo.Lang;
[System.Serializable]
public class Moved : MonoBehaviour {
	public GUIContent play_but;
	public GUIContent multi_but;
	
	public virtual void Start () {
		Globals.Init();
		Globals.setLowFrameRate();
		Styles.getGUIStyleH1();
	}

	public virtual void Update () {
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
			Application.Quit ();
	}

	public virtual void OnGUI () {
		Styles.loadSkin();
		Styles.showTitle("Graduated!", false, false, string.Empty);
		Styles.showLabelShadow("Angry Numbers has evolved to a more complete and evolved game! Now you will enjoy single player games, as well as multiplayer with Facebook integration and many new features. Download the new game to continue playing:");
		// Buttons use absolute rectangles in design units scaled by wpx and wpy. play_but and
		// multi_but are never assigned here, so their content comes from the serialized component
		// data.
		if(GUI.Button(new Rect (Styles.wpx*100, Styles.wpy*390, Styles.wpx*280, Styles.wpy*80), play_but, Styles.getGUIStyleButton())) Application.OpenURL(Globals.url_android_full);
		if(GUI.Button(new Rect (Styles.wpx*100, Styles.wpy*490, Styles.wpx*280, Styles.wpy*80), multi_but, Styles.getGUIStyleButton())) Application.OpenURL("market://search?q=pub:RenmeTra+Online");
	}
}
