/*
 * Builds Unity immediate-mode GUI styles sized for the current screen and draws the pieces shared
 * by screens: the background, the title bar with its Logout, Chat, Skip and Back buttons, and
 * labels with a drop shadow. Everything is static, so the button, input, label and tutorial styles
 * are single shared instances that callers and the drawing helpers change in place. Sizes come
 * from two scale factors measured against a 480x800 reference and from a font tier picked by
 * screen height. getGUIStyleH1 sets the scale factors, so any style built before it runs takes its
 * padding from whatever wpx and wpy hold at that moment. Shadowed text is drawn twice: black at
 * the layout position, then white two scaled pixels up and to the left.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class Styles : System.Object
{
	[NonSerialized] public static GUIStyle h1s;
	[NonSerialized] public static GUIStyle h1si;
	[NonSerialized] public static GUIStyle h2s;
	[NonSerialized] public static GUIStyle bs;
	[NonSerialized] public static GUIStyle ins;
	[NonSerialized] public static GUIStyle inslogin;
	[NonSerialized] public static GUIStyle labs;
	[NonSerialized] public static GUIStyle tut;
	[NonSerialized] public static GUIStyle labs_small;
	[NonSerialized] public static GUIStyle chat_window;
	[NonSerialized] public static GUIStyle resign_window;
	[NonSerialized] public static Texture bg;
	[NonSerialized] public static Texture bg_night;
	[NonSerialized] public static Texture bg_logo;
	[NonSerialized] public static Rect bg_rect;
	[NonSerialized] public static Rect logo_rect;
	[NonSerialized] public static float wpx;
	[NonSerialized] public static float wpy;
	/// <summary>
	/// Font sizes indexed as [screen_size][column], where column 0 is the smallest size and 3 the
	/// largest. The size is appended to "Fonts/BRLNSR_" to load a font, so with screen_size 1 and
	/// column 2 the path is "Fonts/BRLNSR_24".
	/// </summary>
	[NonSerialized] public static int[][] font_sizes = new int[][]{new int[]{12,12,16,24}, new int[]{12,16,24,30}, new int[]{16,24,30,36}, new int[]{24,30,36,42}};
	/// <summary>
	/// Row of font_sizes in use. It keeps this default until getScreenSize runs from loadSkin or
	/// getGUIStyleH1.
	/// </summary>
	[NonSerialized] public static int screen_size = 1;
	[NonSerialized] public static bool show_chat;
	[NonSerialized] public static bool show_resign;
	/// <summary>
	/// When this is non-zero, showTitle paints the Chat button text yellow. Pressing that button
	/// sets it back to 0.
	/// </summary>
	[NonSerialized] public static int chats_no_leidos = 0;
	[NonSerialized] public static GUISkin default_skin;
	/// <summary>
	/// True only in the frame where the Skip button in showTitle was pressed, since every showTitle
	/// call that shows Skip first resets it to false.
	/// </summary>
	[NonSerialized] public static bool skipped = false;

	/// <summary>
	/// Reference resolution; wpx and wpy are the screen size divided by these values.
	/// </summary>
	const float mainWidth = 480f; 
	const float mainHeight = 800f;
	/// <summary>
	/// Bottom edge of the title bar, recorded only when showTitle finishes without a button press.
	/// </summary>
	[NonSerialized] private static float title_height;

	private static void getScreenSize() {
		// Maps screen height to a font tier. For example, 600 gives 1, 800 gives 2, and 1920 gives
		// 3, which is the largest row.
		if (Screen.height <= 480) screen_size = 0;
		else if (Screen.height <= 700) screen_size = 1;
		else if (Screen.height <= 860) screen_size = 2;
		else if (Screen.height <= 1280) screen_size = 3;
		else screen_size = 3;
	}

	public static void loadSkin() {
		// The skin is loaded from Resources only once, but its fonts are reassigned on every call,
		// so a change in tier takes effect.
		if (default_skin == null) default_skin = (GUISkin)Resources.Load("default");
		
		getScreenSize();
		
		// Every font slot set here uses column 1 of the current tier.
		default_skin.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][1]);
		default_skin.button.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][1]);
		default_skin.GetStyle("labelbig").font = default_skin.button.font;
		default_skin.GetStyle("labelbigyellow").font = default_skin.button.font;
		default_skin.GetStyle("tilecounter").font = default_skin.button.font;

		GUI.skin = default_skin;
	}

	public static GUIStyle getGUIStyleH1() {
		getScreenSize();
	
		GUIStyle h1;
		// Screen scale factors used for all paddings. For example, a 960x1600 screen gives wpx = 2
		// and wpy = 2.
		wpx = (0f + Screen.width)/mainWidth;
		wpy = (0f + Screen.height)/mainHeight;

		h1 = new GUIStyle();
		
		// bg_rect must exist before the margin below can be derived from it.
		loadBackground();

		// Top margin scales with the drawn background height. A background height of 1600 gives a
		// margin of 1600*63/800 = 126.
		h1.margin.top = (int)(bg_rect.height * 63f / 800f);	

	    	h1.normal.background = (Texture2D)Resources.Load("Textures/h1", typeof(Texture2D));
		return h1;
	}

	public static float getTitleHeight() {
		return title_height;
	}

	public static GUIStyle getGUIStyleButton() {
		return getGUIStyleButton(ImagePosition.ImageAbove);
	}

	/// <summary>
	/// Shares bs with getGUIStyleButton and only swaps its font to column 1. The next
	/// getGUIStyleButton call puts column 2 back on that same instance.
	/// </summary>
	public static GUIStyle getGUIStyleButtonPeq() {
		getGUIStyleButton(ImagePosition.ImageAbove);
		bs.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][1]);
		return bs;
	}

	public static GUIStyle getGUIStyleButtonPeq(ImagePosition ip) {
		getGUIStyleButton(ip);
		bs.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][1]);
		return bs;
	}

	public static GUIStyle getGUIStyleButton(ImagePosition ip) {
		return getGUIStyleButton(ip, 5);
	}

	/// <summary>
	/// Creates bs once. Later calls update only the image position and font, so padding keeps the
	/// wpx and wpy values from the first build.
	/// </summary>
	public static GUIStyle getGUIStyleButton(ImagePosition ip, int margins) {
		if (bs!=null) {
			bs.imagePosition = ip;
			bs.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][2]);
			return bs;
		}
		bs = new GUIStyle();
		bs.alignment = TextAnchor.MiddleCenter;
		bs.normal.textColor = new Color(1, 1, 1, 1);
		bs.normal.background = (Texture2D)Resources.Load("Textures/button", typeof(Texture2D));
		bs.hover.background = (Texture2D)Resources.Load("Textures/button_ho", typeof(Texture2D));
		bs.hover.textColor = new Color(1, 1, 1, 1);
		bs.active.background = (Texture2D)Resources.Load("Textures/button_ho", typeof(Texture2D));
		bs.active.textColor = new Color(1, 1, 1, 1);
		bs.fontStyle = FontStyle.Normal;
		bs.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][2]);
		// Padding scales with the screen. With wpx = wpy = 2 this gives 10 on top and bottom and
		// 16 on the sides.
		bs.padding.top = (int)(5 * wpy);
		bs.padding.left = (int)(8 * wpx);
		bs.padding.right = (int)(8 * wpx);
		bs.padding.bottom = (int)(5 * wpy);
		bs.imagePosition = ip;
		return bs;
		}
	
	/// <summary>
	/// Style for the chat panel, using the chat texture and column 0, the smallest font of the
	/// tier.
	/// </summary>
	public static GUIStyle getGUIStyleChat() {
		if (chat_window!=null) return chat_window;
		GUIStyle ws = new GUIStyle();
		ws.alignment = TextAnchor.UpperLeft;
		ws.normal.textColor = new Color(1, 1, 1, 1);
		ws.normal.background = (Texture2D)Resources.Load("Textures/chat", typeof(Texture2D));
		ws.fontStyle = FontStyle.Normal;
		ws.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][0]);
		// The resign style below differs from this one only in its top padding, 23 instead of 25.
		ws.padding.top = (int)(25 * wpy);
		ws.padding.left = (int)(15 * wpx);
		ws.padding.right = (int)(15 * wpx);
		ws.padding.bottom = (int)(15 * wpy);
		return ws;
	}
	
	public static GUIStyle getGUIStyleResign() {
		if (resign_window!=null) return resign_window;
		GUIStyle ws = new GUIStyle();
		ws.alignment = TextAnchor.UpperLeft;
		ws.normal.textColor = new Color(1, 1, 1, 1);
		ws.normal.background = (Texture2D)Resources.Load("Textures/chat", typeof(Texture2D));
		ws.fontStyle = FontStyle.Normal;
		ws.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][0]);
		ws.padding.top = (int)(23 * wpy);
		ws.padding.left = (int)(15 * wpx);
		ws.padding.right = (int)(15 * wpx);
		ws.padding.bottom = (int)(15 * wpy);
		return ws;
	}

	public static GUIStyle getGUIStyleInput() {
		return getGUIStyleInput(true);
	}

	/// <summary>
	/// The font is reapplied on every call because ins is shared: big uses column 3 and otherwise
	/// column 1. At screen_size 2 that means 36 versus 24.
	/// </summary>
	public static GUIStyle getGUIStyleInput(bool big) {
		if (ins!=null) {
			if (big) ins.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][3]);
			else ins.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][1]);
			return ins;
		}
		ins = new GUIStyle();
		ins.alignment = TextAnchor.MiddleLeft;
		ins.normal.textColor = new Color(1, 1, 1, 1);
    	ins.normal.background = (Texture2D)Resources.Load("Textures/input_bg", typeof(Texture2D));
		ins.fontStyle = FontStyle.Normal;
		if (big) ins.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][3]);
		else ins.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][1]);
		ins.padding.top = (int)(15 * wpy);
		ins.padding.left = (int)(10 * wpx);
		ins.padding.right = (int)(10 * wpx);
		ins.padding.bottom = (int)(15 * wpy);
		return ins;
	}

	/// <summary>
	/// Same look as the big input style, but kept as a separate cached instance, so font changes
	/// made through getGUIStyleInput do not affect it.
	/// </summary>
	public static GUIStyle getGUIStyleInputLogin() {
		if (inslogin!=null) return inslogin;
		inslogin = new GUIStyle();
		inslogin.alignment = TextAnchor.MiddleLeft;
		inslogin.normal.textColor = new Color(1, 1, 1, 1);
    		inslogin.normal.background = (Texture2D)Resources.Load("Textures/input_bg", typeof(Texture2D));
		inslogin.fontStyle = FontStyle.Normal;
		inslogin.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][3]);
		inslogin.padding.top = (int)(15 * wpy);
		inslogin.padding.left = (int)(10 * wpx);
		inslogin.padding.right = (int)(10 * wpx);
		inslogin.padding.bottom = (int)(15 * wpy);
		return inslogin;
	}

	/// <summary>
	/// Creates a new style on each call; showTitle keeps one in h1si. It needs h1s for its texture,
	/// so it builds h1s first if needed.
	/// </summary>
	public static GUIStyle getGUIStyleH1Ins() {
		if (h1s==null) h1s = getGUIStyleH1();
		GUIStyle style = new GUIStyle();
		style.normal.textColor = Color.white;
		style.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][3]);
		// Height is the h1 texture's height multiplied by Screen.height and divided by the
		// texture's width.
		style.fixedHeight = h1s.normal.background.height*Screen.height/h1s.normal.background.width;
		style.padding.left = (int)(10 * wpx);
		style.padding.right = (int)(5 * wpx);
		style.clipping = TextClipping.Clip;
		style.alignment = TextAnchor.MiddleLeft;
		return style;
	}

	public static GUIStyle getGUIStyleH2() {
		GUIStyle style = new GUIStyle();
		style.padding.top = (int)(5 * wpy);
		style.padding.left = (int)(10 * wpx);
		style.padding.right = (int)(5 * wpx);
		style.padding.bottom = (int)(5 * wpy);
		style.normal.textColor = new Color(1, 1, 1, 1);
		style.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][2]);
		return style;
	}

	public static GUIStyle getGUIStyleTutorial() {
		if (tut!=null) {
			// The text colour is reset to white on reuse because showLabelShadowTutorial leaves
			// tut black between its two draws.
			tut.normal.textColor = Color.white;
			return tut;
		}
		tut = new GUIStyle();
		tut.normal.textColor = new Color(1, 1, 1, 1);
		tut.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][2]);
		tut.padding.top = (int)(100 * wpy);
		tut.padding.left = (int)(30 * wpx);
		tut.padding.right = (int)(30 * wpx);
		tut.padding.bottom = (int)(40 * wpy);
		tut.wordWrap = true;
		tut.alignment = TextAnchor.UpperCenter;
		return tut;
	}

	public static GUIStyle getGUIStyleLabel() {
		if (labs!=null) {
			// Reset to white because getGUIStyleLabelBlack and showLabelShadow turn this shared
			// instance black.
			labs.normal.textColor = Color.white;
			return labs;
		}
		labs = new GUIStyle();
		labs.normal.textColor = new Color(1, 1, 1, 1);
		labs.normal.background = (Texture2D)Resources.Load("Textures/blackbg");
		labs.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][2]);
		labs.padding.top = (int)(12 * wpy);
		labs.padding.left = (int)(12 * wpx);
		labs.padding.right = (int)(10 * wpx);
		labs.padding.bottom = (int)(10 * wpy);
		labs.margin.bottom = (int)(10 * wpy);
		labs.wordWrap = true;
		return labs;
	}

	/// <summary>
	/// Sets the shared labs instance to black text. It stays black until getGUIStyleLabel or
	/// showLabelShadow sets it back to white.
	/// </summary>
	public static GUIStyle getGUIStyleLabelBlack() {
		if (labs==null) getGUIStyleLabel();
		labs.normal.textColor = Color.black;
		return labs;
	}

	public static GUIStyle getGUIStyleLabelSmall() {
		if (labs_small!=null) return labs_small;
		labs_small = new GUIStyle();
		labs_small.normal.textColor = new Color(1, 1, 1, 1);
		labs_small.font = (Font)Resources.Load("Fonts/BRLNSR_"+font_sizes[screen_size][1]);
		labs_small.padding.top = 0;
		labs_small.padding.left = 0;
		labs_small.padding.right = 0;
		labs_small.padding.bottom = 0;
		labs_small.wordWrap = true;
		return labs_small;
	}

	/// <summary>
	/// The shorter overloads fill in defaults: margin and background on, chat, night and skip off.
	/// </summary>
	public static void showTitle(string title, bool logout, bool back, string backpage) {
		showTitle(title, logout, back, backpage, true, false);
	}

	public static void showTitle(string title, bool logout, bool back, string backpage, bool mt, bool chat) {
		showTitle(title, logout, back, backpage, mt, chat, false);
	}
	
	public static void showTitle(string title, bool logout, bool back, string backpage, bool mt, bool chat, bool night) {
		showTitle(title, logout, back, backpage, mt, chat, night, false);
	}

	/// <summary>
	/// Draws the background, then a horizontal bar holding the shadowed title and up to three
	/// buttons to its right. Each button is at most 20% of the screen width, and a press acts right
	/// away and ends the bar.
	/// </summary>
	public static void showTitle(string title, bool logout, bool back, string backpage, bool mt, bool chat, bool night, bool skip) {
		if (h1s==null) h1s = getGUIStyleH1();
		if (h1si==null) h1si = getGUIStyleH1Ins();
		if (h2s==null) h2s = getGUIStyleH2();
		// With mt, the day or night background is drawn with the logo. Without it, the night
		// background is drawn with no logo.
		if (mt) {
			if (night) showBackground2(true);
			else showBackground();
			// Para el margin superior
			GUILayout.BeginHorizontal();
			GUILayout.EndHorizontal();
		} else showBackground2(false);
		GUILayout.BeginHorizontal(h1s,GUILayout.MinWidth(Screen.width));
		// h1si's colour is saved so it can be borrowed for the black shadow pass and then restored
		// for the white pass.
		Color color_tmp = h1si.normal.textColor;
		h1si.normal.textColor = Color.black;
		// The title shrinks by 0.2 of the screen width for each extra button. With both chat and
		// skip it takes 0.4 of the width.
		float width = 0.8f;
		if (chat) width -= 0.2f;
		if (skip) width -= 0.2f;
		GUILayout.Label(title, h1si,GUILayout.ExpandWidth(true), GUILayout.Width(Screen.width*width));
		// The shadow copy is placed relative to the rect the layout just gave the title.
		Rect r = GUILayoutUtility.GetLastRect();
		r.x -= 2*wpx;
		r.y -= 2*wpy;
		h1si.normal.textColor = color_tmp;
		GUI.Label(r, title, h1si);
		// Logout removes the stored UID from PlayerPrefs, saves it to disk, then loads the
		// StartLogin scene.
		if (logout && GUILayout.Button(LocaleManager.getLiteral("Logout"), getGUIStyleButton(), GUILayout.MaxWidth(Screen.width*0.2f), GUILayout.ExpandHeight(true))) {
			PlayerPrefs.DeleteKey("UID");
			PlayerPrefs.Save();
			Application.LoadLevel("StartLogin");
			GUILayout.EndHorizontal();
		} else {
			if (chat) {
				GUIStyle bs_aux = null;
				bs_aux = getGUIStyleButton(ImagePosition.ImageAbove, 0);
				// On the GameList scene, the chat slot holds a Logout button instead of Chat.
				if (Application.loadedLevelName == "GameList") {
					if (GUILayout.Button(LocaleManager.getLiteral("Logout"),bs_aux,GUILayout.MaxWidth(Screen.width*0.2f),GUILayout.ExpandHeight(true))) {
						PlayerPrefs.DeleteKey("UID");
						PlayerPrefs.Save();
						Application.LoadLevel("StartLogin");
						GUILayout.EndHorizontal();
						return;
					}
				} else {
					// bs_aux is the shared bs instance, so the yellow tint has to be undone
					// further down or every later button would be tinted.
					if (chats_no_leidos!=0) bs_aux.normal.textColor = Color.yellow;
					if (GUILayout.Button(LocaleManager.getLiteral("Chat"),bs_aux,GUILayout.MaxWidth(Screen.width*0.2f),GUILayout.ExpandHeight(true))) {
						show_chat = !show_chat;
						chats_no_leidos = 0;
						GUILayout.EndHorizontal();
						return;
					}
				}
				// Restores white on the shared button style after the Chat button has been drawn.
				bs_aux.normal.textColor = Color.white;
				GUILayout.Space(wpx*5);
			}
			if (skip) {
				// Cleared every frame, so callers see true only in the frame the button is
				// clicked.
				skipped = false;
				if (GUILayout.Button(LocaleManager.getLiteral("Skip"),getGUIStyleButton(ImagePosition.ImageAbove, 0), GUILayout.MaxWidth(Screen.width*0.2f), GUILayout.ExpandHeight(true))) {
					skipped = true;
					GUILayout.EndHorizontal();
					return;
				}
				GUILayout.Space(wpx*5);
			}
			// Back hides the on-screen keyboard from GUIExtras, if one exists, before loading the
			// scene named by backpage.
			if (back && GUILayout.Button(LocaleManager.getLiteral("Back"),getGUIStyleButton(ImagePosition.ImageAbove, 0), GUILayout.MaxWidth(Screen.width*0.2f), GUILayout.ExpandHeight(true))) {
				if (GUIExtras.keyboard != null) GUIExtras.keyboard.active = false;
				Application.LoadLevel(backpage);
				GUILayout.EndHorizontal();
			} else {
				GUILayout.EndHorizontal();
				// Read after EndHorizontal, so the last rect is the whole title bar, and its
				// bottom becomes getTitleHeight's value.
				title_height = GUILayoutUtility.GetLastRect().yMax;
			}
		}
	}
	
	/// <summary>
	/// Draws a shadowed subtitle with h2s. It also builds h1s and h1si first, which sets wpx and
	/// wpy if nothing had done so yet.
	/// </summary>
	public static void showSubTitle(string title) {
		if (h1s==null) h1s = getGUIStyleH1();
		if (h1si==null) h1si = getGUIStyleH1Ins();
		if (h2s==null) h2s = getGUIStyleH2();
		Color color_tmp = h2s.normal.textColor;
		h2s.normal.textColor = Color.black;
		GUILayout.Label(title, h2s);
		Rect r = GUILayoutUtility.GetLastRect();
		r.x -= 2*wpx;
		r.y -= 2*wpy;
		h2s.normal.textColor = color_tmp;
		GUI.Label(r, title, h2s);
	}

	/// <summary>
	/// Runs once, while bg is null, so both rects keep the screen width that was current at that
	/// time.
	/// </summary>
	private static void loadBackground() {
		if (bg==null) {
			bg = (Texture2D)Resources.Load("Textures/bg_fondo", typeof(Texture2D));
			bg_logo = (Texture2D)Resources.Load("Textures/bg_logo", typeof(Texture2D));
			float w = Screen.width;
			// Fits the texture to the screen width and keeps its aspect ratio. A 480x800 texture
			// on a 720-wide screen gets height 1200.
			float h = (bg.height)*w/bg.width;
			bg_rect = new Rect(0,0,w,h);
			logo_rect = new Rect(0,0,Screen.width,(bg_logo.height)*Screen.width/bg_logo.width);
		}
	}

	/// <summary>
	/// The night texture is drawn into the day bg_rect, so loadBackground must have run first.
	/// </summary>
	private static void loadBackground2() {
		if (bg_night==null) bg_night = (Texture2D)Resources.Load("Textures/bg_fondo_night", typeof(Texture2D));
	}

	public static void showBackground() {
		loadBackground();
		GUI.DrawTexture(bg_rect, bg);
		GUI.DrawTexture(logo_rect, bg_logo);
	}

	/// <summary>
	/// The logo is drawn over the night background only when logo is true.
	/// </summary>
	public static void showBackground2(bool logo) {
		loadBackground2();
		GUI.DrawTexture(bg_rect, bg_night);
		if (logo) GUI.DrawTexture(logo_rect, bg_logo);
	}

	public static void showLabelShadow(string txt) {
		// Called to make sure labs exists; its return value is unused because the shared field is
		// drawn directly.
		getGUIStyleLabel();
		labs.normal.textColor = Color.black;
		GUILayout.Label(txt, labs);
		// The white pass goes two scaled pixels up and left of the black pass, so the black copy
		// shows as a shadow to the bottom right.
		Rect r = GUILayoutUtility.GetLastRect();
		r.x -= 2*wpx;
		r.y -= 2*wpy;
		labs.normal.textColor = Color.white;
		GUI.Label(r, txt, labs);
	}

	/// <summary>
	/// Same two-pass shadow as showLabelShadow, using the shared tutorial style.
	/// </summary>
	public static void showLabelShadowTutorial(string txt) {
		getGUIStyleTutorial();
		tut.normal.textColor = Color.black;
		GUILayout.Label(txt, tut);
		Rect r = GUILayoutUtility.GetLastRect();
		r.x -= 2*wpx;
		r.y -= 2*wpy;
		tut.normal.textColor = Color.white;
		GUI.Label(r, txt, tut);
	}

	/// <summary>
	/// Draws the text inside the "bocadillo" and "bocadilloins" styles from the current skin, with
	/// a texture to its right if monk is given.
	/// </summary>
	public static void showLabelBocadillo(string txt, Texture monk) {
		GUILayout.BeginHorizontal();
		GUILayout.Space(10*wpx);
		// A string cast to GUIStyle looks the style up by name in the active GUI.skin.
		GUILayout.BeginVertical((GUIStyle)"bocadillo");
		GUILayout.Space(10*wpy);
		if (monk == null) GUILayout.Label(txt,(GUIStyle)"bocadilloins");
		else {
			// The monk box is 120 reference pixels wide, and its height keeps the texture's aspect
			// ratio. A 240x360 texture gives a height of 180, which is then scaled by wpy.
			float width = 120f;
			float height = (monk.height)*width/monk.width;
			GUILayout.BeginHorizontal(GUILayout.MaxHeight(height*wpy));
			GUILayout.Label(txt,(GUIStyle)"bocadilloins",GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
			GUILayout.Space(5*wpy);
			GUILayout.Box(monk, GUILayout.Width(width*wpx), GUILayout.MaxHeight(height*wpy));
			GUILayout.EndHorizontal();
		}
		GUILayout.Space(10*wpy);
		GUILayout.EndHorizontal();
		GUILayout.Space(10*wpx);
		GUILayout.EndHorizontal();
	}
}
