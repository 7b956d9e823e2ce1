/*
 * Shows a localized intro story under a title, with a Continue button that loads SingleGameIsland;
 * on Android the back key returns to StartGame.
 */
using UnityEngine;
using System;

[Serializable]
public class SingleGameIntro : MonoBehaviour
{
	private GUIContent next;

	public Vector2 scrollPosition;	

	public virtual void Start()
	{
		Globals.Init();
		Globals.setLowFrameRate();
		scrollPosition = new Vector2(0,0);
	    // Pairs the localized Continue label with the ic_next icon once in Start rather than on
	    // every OnGUI call.
	    next = new GUIContent(LocaleManager.getLiteral("Continue"),Resources.Load("Textures/ic_next") as Texture);
	}	

	public virtual void Update()
	{
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
        {
		    Application.LoadLevel("StartGame");
		}
	}

	public virtual void OnGUI()
	{
		Styles.loadSkin();
			
		Styles.showTitle(LocaleManager.getLiteral("Please identify yourself"), false, false, "");

		// The vertical group is screen-tall and the story row expands to fill it, which pushes the
		// button toward the bottom.
		GUILayout.BeginVertical(GUILayout.Height(Screen.height));
		GUILayout.BeginHorizontal(GUILayout.ExpandHeight(true));
		
		GUILayout.Label(LocaleManager.getLiteral("intro story"));	
		
		GUILayout.EndHorizontal();

		if(GUILayout.Button(next,Styles.getGUIStyleButton(ImagePosition.ImageAbove,(int)(100*Styles.wpx)),GUILayout.ExpandWidth(true))){
		    Application.LoadLevel("SingleGameIsland");
		}
		
		// Lite builds add 80 px of space below the button.
		if(Globals.isLite) GUILayout.Space(80);
		
		GUILayout.EndVertical();	
	}
}
