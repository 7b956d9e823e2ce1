/*
 * Immediate-mode Unity GUI helpers that draw an animated loading row, touch-keyboard text fields,
 * a dimmed full-screen loading overlay with a spinning icon, and a cross-promotion panel, all
 * meant to be called from OnGUI every frame. Their state lives in static fields: LoadTextures
 * fills textures, styles and screen-proportional rects once, and the loading and promo entry
 * points call it first, so callers need no set-up order. Text fields share one keyboard and the
 * fieldSelected index, so each field needs its own numfield.
 */
using System;
using UnityEngine;

[Serializable]
public class GUIExtras
{
	// Loading  */
	public static int fieldSelected = -1;
	[NonSerialized]
	public static Texture[] texts;

	[NonSerialized]
	public static GUIStyle style;

	public static void Loading()
	{
		GUILayout.BeginHorizontal(Styles.getGUIStyleLabel());
		GUILayout.Label("Loading...");

		LoadTextures();

		// The frame changes 16 times a second and cycles 0 to 3, e.g. Time.time 1.3 gives
		// floor(20.8) = 20, and 20 % 4 = 0.
		int frame = (int) (Mathf.Floor((Time.time) * 16) % 4);
		GUILayout.Box(texts[frame], style, GUILayout.Width(Styles.wpx * 32), GUILayout.Height(Styles.wpy * 32));		

		GUILayout.EndHorizontal();		
	}    
	
	// Cajas de texto
	[NonSerialized]
	public static iPhoneKeyboard keyboard;
	[NonSerialized]
	public static Rect r;
	[NonSerialized]
	public static Texture2D input_normal;
	[NonSerialized]
	public static Texture2D input_select;
		
	public static string InputText(string text, bool is_password, int height, int numfield)
	{
		return InputText(text, is_password, height, numfield, string.Empty);
	}
	
	public static string InputText(string text, bool is_password, int height, int numfield, string default_text)
	{
		GUIStyle s = null;						
			
		s = Styles.getGUIStyleInputLogin();

		if (input_normal == null)
			input_normal = (Texture2D)Resources.Load("Textures/input_bg", typeof(Texture2D));

		if (input_select == null)
			input_select = (Texture2D)Resources.Load("Textures/input_bg_sel", typeof(Texture2D));
		
		// Zero alpha makes the button invisible but still clickable; the visible text is drawn
		// later as a label over the same rect.
		Color content = GUI.contentColor;
		content.a = 0;
		GUI.contentColor = content;
		Color background = GUI.backgroundColor;
		background.a = 0;
		GUI.backgroundColor = background;
		
		// While this field has focus its text comes from the keyboard each frame, not from the
		// caller's value.
		if (keyboard != null && fieldSelected == numfield)
			text = keyboard.text;
		
		if (GUILayout.Button("", s, GUILayout.Height(Styles.wpy * height)))
		{										
			// When focus moves from another field, this field's text (emptied if it equals
			// default_text) is written to the open keyboard before a new one is opened for this
			// field.
			if (fieldSelected != -1 && fieldSelected != numfield)
			{
				if (text == default_text)
					text = string.Empty;
				keyboard.text = text;
			}
							
			keyboard = iPhoneKeyboard.Open( text, iPhoneKeyboardType.Default, false, false, is_password);									
			fieldSelected = numfield;				
		}	
		
		content = GUI.contentColor;
		content.a = 1;
		GUI.contentColor = content;
		background = GUI.backgroundColor;
		background.a = 1;
		GUI.backgroundColor = background;
		// Read right after the button so the label below covers exactly the button's area.
		r = GUILayoutUtility.GetLastRect();

		// The style comes from Styles.getGUIStyleInputLogin, so this background choice also
		// changes that style for anything else that draws with it.
		if (fieldSelected == numfield)
			s.normal.background = input_select;
		else
			s.normal.background = input_normal;
		
		// Blinks the cursor every quarter second, e.g. 1.3 s gives 5, and 5 % 2 = 1, so the cursor
		// shows.
		int cycle= (int)(Time.realtimeSinceStartup*4);
		cycle %= 2;						
		string cursor = string.Empty;
		if (fieldSelected == numfield && cycle != 0)
			cursor = "l";
			
		if (is_password)
			GUI.Label(r, new string("*"[0], text.Length) + cursor, s);
		else
			GUI.Label(r, text + cursor, s);
				
		return text;
		
	}

	
	// Loading Screen
	[NonSerialized]
	public static Texture fulltext;

	[NonSerialized]
	public static Rect fullrect;

	[NonSerialized]
	public static Rect loadingrect;

	[NonSerialized]
	public static Texture loadingtext;

	[NonSerialized]
	public static Color color_black;

	public static void LoadTextures()
	{
		// Runs only once, so every rect keeps the screen size from the first call.
		if (texts == null) 
		{
						// Loading
			texts = new Texture[4];			
			texts[0] = (Texture2D)Resources.Load("Textures/loading0", typeof(Texture2D));
			texts[1] = (Texture2D)Resources.Load("Textures/loading1", typeof(Texture2D));
			texts[2] = (Texture2D)Resources.Load("Textures/loading2", typeof(Texture2D));
			texts[3] = (Texture2D)Resources.Load("Textures/loading3", typeof(Texture2D));
			
			GUIStyle labelstyle = Styles.getGUIStyleLabel();

			style = new GUIStyle();
			style.alignment = TextAnchor.MiddleCenter;
			style.normal.textColor = Color.white;
			style.font = labelstyle.font;


			// Loading Screen
			fullrect = new Rect(0,0,Screen.width, Screen.height);						
			fulltext = (Texture2D)Resources.Load("Textures/h2", typeof(Texture2D));
			color_black = new Color(0, 0, 0, 0.85f);
			loadingtext = (Texture2D)Resources.Load("Textures/ic_reload", typeof(Texture2D));			
			// A square one fifth of the screen width, centred horizontally, e.g. 800x1280 gives x
			// 320, y 640 - 200 = 440, size 160.
			loadingrect = new Rect(Screen.width * 0.4f,Screen.height / 2  - Screen.width * 0.25f ,Screen.width * 0.2f, Screen.width * 0.2f);

			// Promos
			butstyle = new GUIStyle();
			
			// Promo rects stack downward: image, then title, then description, then the two
			// buttons, each placed from the previous rect's bottom.
			promoimgrect = new Rect(Screen.width * 0.3f, Screen.height * 0.05f, Screen.width * 0.4f, Screen.width * 0.4f);
			promotitrect = new Rect(Screen.width * 0.1f,promoimgrect.yMax + Screen.height * 0.05f, Screen.width * 0.8f, Screen.height * 0.05f);
			promodescrect = new Rect(Screen.width * 0.1f, promotitrect.yMax + Screen.height * 0.02f,Screen.width * 0.8f, Screen.height * 0.1f);
			
			promostyle = new GUIStyle();
			promostyle.alignment = TextAnchor.UpperCenter;
			promostyle.normal.textColor = Color.white;
			promostyle.font = labelstyle.font;
			promostyle.wordWrap = true;

			butok = (Texture2D)Resources.Load("Textures/ic_ok", typeof(Texture2D));
			butno = (Texture2D)Resources.Load("Textures/ic_logout", typeof(Texture2D));
			
			butokrect = new Rect(Screen.width * 0.75f,promodescrect.yMax + Screen.height * 0.02f, Screen.width * 0.15f, Screen.width * 0.15f);
			butnorect = new Rect(Screen.width * 0.58f,promodescrect.yMax + Screen.height * 0.02f, Screen.width * 0.15f, Screen.width * 0.15f);		

			// Pantalla
			bgcross = (Texture2D)Resources.Load("Textures/bgcross", typeof(Texture2D));
			// Spans from 4% of screen height above the title to a fifth of a button's height below
			// the OK button.
			bgcrossrect = new Rect(0, promotitrect.yMin - Screen.height * 0.04f, Screen.width, (butokrect.yMax + butokrect.height * 0.2f) - (promotitrect.yMin - Screen.height * 0.04f) );
			
			// More Games
			more = new Rect(Screen.width * 0.2f, butnorect.yMax + Screen.height * 0.1f,Screen.width * 0.6f, Screen.height * 0.1f);
		}		
	}

	public static void LoadingScreen()
	{				
		LoadTextures();
		Color oldcolor = GUI.color;
		// Draws the full-screen texture tinted 85% opaque black, then restores the colour so later
		// GUI isn't tinted.
		GUI.color = color_black;
		GUI.DrawTexture(fullrect, fulltext);
		GUI.color = oldcolor;

		GUI.Label(fullrect, "Loading...", style);		
		
		float xpanel = (loadingrect.xMin + loadingrect.xMax) / 2;
		float ypanel = (loadingrect.yMin + loadingrect.yMax) / 2;
		// Moves to the icon centre, rotates 200 degrees per second of Time.time, then moves back,
		// so the icon spins in place; the matrix is reset afterwards so later GUI is not rotated.
		GUI.matrix = Matrix4x4.TRS(new Vector3(xpanel, ypanel, 0), Quaternion.identity, Vector3.one) * Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, Time.time * 200), Vector3.one) * Matrix4x4.TRS(new Vector3(-xpanel, -ypanel, 0), Quaternion.identity, Vector3.one);
		GUI.DrawTexture(loadingrect, loadingtext);
		GUI.matrix = Matrix4x4.identity;
		
	}


	// Promociones cruzadas */

	[NonSerialized]
	public static GUIStyle butstyle;
	[NonSerialized]
	public static GUIStyle promostyle;
	[NonSerialized]
	public static Rect promoimgrect;
	[NonSerialized]
	public static Rect promotitrect;
	[NonSerialized]
	public static Rect promodescrect;
	[NonSerialized]
	public static Texture butok;
	[NonSerialized]
	public static Texture butno;
	[NonSerialized]
	public static Rect butokrect;
	[NonSerialized]
	public static Rect butnorect;
	[NonSerialized]
	public static Rect more;
	
	[NonSerialized]
	public static Texture bgcross;
	[NonSerialized]
	public static Rect bgcrossrect;

	
	/// <summary>
	/// Draws black text offset by one wpx/wpy unit, then white text at the original spot; the style
	/// is left white, and r is a struct copy, so the caller's rect is unchanged.
	/// </summary>
	public static void showTextShadow(Rect r, string t, GUIStyle st)
	{
		
		st.normal.textColor = Color.black;
		r.x += Styles.wpx;
		r.y += Styles.wpy;
		GUI.Label(r, t, st);
		
		st.normal.textColor = Color.white;
		r.x -= Styles.wpx;
		r.y -= Styles.wpy;
		GUI.Label(r, t, st);
		
	}
	
	/// <summary>
	/// Returns 0 if nothing was pressed this call, 1 for the OK button and 2 for the other button.
	/// </summary>
	public static int showCrossPromoScreen(string title, string desc, Texture image)
	{
		int result = 0;
		LoadTextures();
		
		Color oldcolor = GUI.color;
		GUI.color = color_black;
		GUI.DrawTexture(fullrect, fulltext);
		GUI.color = oldcolor;	
		
		GUI.DrawTexture(bgcrossrect, bgcross);
		showTextShadow(promotitrect, title, promostyle);		
		showTextShadow(promodescrect, desc, promostyle);	
		
		if (image != null)
		{
			// Keeps the image's aspect ratio at a fixed height and recentres it, e.g. height 320
			// with a 512x256 image gives width 640 and x (800 - 640) / 2 = 80.
			promoimgrect.width = promoimgrect.height * image.width / image.height;
			promoimgrect.x = (Screen.width - promoimgrect.width) / 2;
			GUI.DrawTexture(promoimgrect, image);
		}	
		
		// One style is shared by both buttons, so its background is swapped just before each
		// button is drawn.
		butstyle.normal.background = (Texture2D)butok;

		if (GUI.Button(butokrect, "", butstyle))
		{
			result = 1;
		}
		
		butstyle.normal.background = (Texture2D)butno;
		if (GUI.Button(butnorect, "", butstyle))
		{
			result = 2;
		}
			
		moreGames(more);
		
		return result;
	}
	
	public static void moreGames(Rect r)
	{
		// No button is drawn while Globals.isAmazon is true.
		if (Globals.isAmazon) return;
		
		if (GUI.Button(r, "More Games", Styles.getGUIStyleButton()))
		{
			Application.OpenURL("market://search?q=pub:Example+Studio");	
		}
	}

}
