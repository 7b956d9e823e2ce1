/*
 * Credits screen that cycles through the entries of two parallel string arrays. Chained iTween
 * value tweens drive it: one slides the text in from the right by moving anim_pos from 1 to 0, and
 * the other fades anim_alpha from 0 to 1. The slide's completion callback picks the next index and
 * restarts both tweens after a 3-second pause. OnGUI reads current, anim_pos and anim_alpha each
 * frame to draw the entry's icon and its shadowed text.
 */
using UnityEngine;

[System.Serializable]
public class Credits : MonoBehaviour {
 	public GUIStyle butstyle;

 	/// <summary>
 	/// Read in step with credits by the same index, so an empty title leaves only the credit text.
 	/// The cycle wraps on credits.Length, so this array must be at least as long.
 	/// </summary>
 	private string[] titles = {string.Empty, "Game Design:", "Programming:", "2D art:", 
    "QA Testers:", "Marketing:", "Community & support:", 
    string.Empty, "Special Thanks:", string.Empty};
    
 	private string[] credits = 
    {"a Studio Example production", 
     "\n\nAnn Example\nBen Sample", 
     "\n\nAnn Example\nBen Sample\nCarl Demo\nDana Test\nEric Mock", 
     "\n\nFay Draft", 
     "\n\nCarl Demo\nGil Stub\nHal Dummy", 
     "\n\nIda Proto", 
     "\n\nJan Model\nKim Pattern",
     "Powered by Unity3D",
     "\n\nLou Figure & Max Token",
     "2012 Studio Example" };

 	public float anim_pos;
 	public float anim_alpha;
 	public int current;
 	public int next;
 	public Rect r;

 	public GUIStyle gs;
 	public Rect more;
 	public Credits() : base() {}
	
 	public virtual void Start() {
  		Globals.Init();
  		Globals.setHighFrameRate();

  		Styles.getGUIStyleH1();
  		anim_pos = 1;

  		iTween.ValueTo(gameObject, 
    												iTween.Hash(
      													"from",1f,
														"to",0f,
													    "onupdate","startAnimUpdate",
														"onstart","start2AnimAlpha",
														"oncomplete","startAnimComplete",
														"time",2,
														"delay",0.0f, 
   														"easetype","easeOutElastic"
    ));
		
  		anim_alpha = 0;

    	iTween.ValueTo(gameObject, 
    												iTween.Hash(
      													"from",0f,
														"to",1f,
														"onstart","start2AnimAlpha",
													    "onupdate","startAnimAlpha",
														"time",1,
														"delay",0.5f, 
   														"easetype","easeOutQuad"
    ));



  	gs = new GUIStyle();
  	gs.font = Resources.Load("Fonts/BRLNSR_" + Styles.font_sizes[Styles.screen_size][2]) as Font;

  	r = new Rect(0, 0, 10, 10);

  	more = new Rect(Screen.width*0.2f, Screen.height*0.7f, Screen.width*0.6f, Screen.height*0.1f);
 }

	/// <summary>
	/// Copies next into current on every step, so the shown entry switches on the first update of a
	/// new slide. Through the 3-second delay the old entry stays in place.
	/// </summary>
	public virtual void startAnimUpdate(float size) {
		current = next;
		anim_pos = size;
	}
	
	public virtual void start2AnimAlpha() {
		anim_alpha = 0;
	}
	
	public virtual void startAnimAlpha(float size) {
		anim_alpha = size;
	}

	public virtual void startAnimComplete() {
		// Wraps the index: from 9, next becomes 10, which equals the length 10, so it goes back to
		// 0.
		next = current+1;

		if (next >= credits.Length) {
			next = 0;
		}
		
    	iTween.ValueTo(gameObject, 
    												iTween.Hash(
      													"from",1f,
														"to",0f,
													    "onupdate","startAnimUpdate",
														"oncomplete","startAnimComplete",
														"onstart","start2AnimAlpha",
														"time",2,
														"delay",3.0f, 
   														"easetype","easeOutElastic"
    ));
		
  		iTween.ValueTo(gameObject, 
    												iTween.Hash(
      													"from",0f,
														"to",1f,
													    "onupdate","startAnimAlpha",
														"onstart","start2AnimAlpha",
														"time",1,
														"delay",3.0f, 
   														"easetype","easeOutQuad"
    ));
    
    
  	}

	public virtual void Update() {
		if (Application.platform == RuntimePlatform.Android) {	
			if (Input.GetKeyUp(KeyCode.Escape)) {
		  		Application.LoadLevel("StartGame");
			}
		}
	}
	
 	public virtual void OnGUI() {
		Styles.loadSkin();
		Styles.showTitle(LocaleManager.getLiteral("Credits"),false,true,"StartGame",true,false,true);
		
		Color color = GUI.color;
		color.a = anim_alpha;
		GUI.color = color;
		GUI.DrawTexture(new Rect(Screen.width*0.4f, Screen.height*0.2f, Screen.width*0.2f, Screen.width*0.2f), 
		  Ficha.tex_fichas[current]);
		  
  		// The x offset is Screen.width*anim_pos, so 0.5 on an 800-pixel screen starts the
  		// full-width text box at 400.
  		drawText(0 + Screen.width*anim_pos, Screen.height*0.4f, 
  				Screen.width, Screen.height*0.4f, current, Color.black, TextAnchor.UpperCenter);
  		
  		GUIExtras.moreGames(more);
 	}

	/// <summary>
	/// Draws the title and the credit in the same rect, each twice: first shifted by one layout
	/// unit in black as a shadow, then in place in yellow or grey. Most credit strings open with
	/// blank lines so they sit below the title.
	/// </summary>
	public virtual void drawText(float x, float y, float w, float h, int t, Color c, TextAnchor a) {
  		r.xMin = x;
  		r.yMin = y;
  		r.xMax = x + w;
  		r.yMax = y + h;
  		gs.alignment = a;

  		Color color = GUI.color;
 		color.a = anim_alpha;
  		GUI.color = color;
  		r.x += Styles.wpx;
  		r.y += Styles.wpy;
  		gs.normal.textColor = Color.black;
  		GUI.Label(r, LocaleManager.getLiteral(titles[t]), gs);
  		r.x -= Styles.wpx;
  		r.y -= Styles.wpy;
  		gs.normal.textColor = Color.yellow;
  		GUI.Label(r, LocaleManager.getLiteral(titles[t]), gs);
  		r.x += Styles.wpx;
  		r.y += Styles.wpy;
  		gs.normal.textColor = Color.black;
  		GUI.Label(r, LocaleManager.getLiteral(credits[t]), gs);
  		r.x -= Styles.wpx;
  		r.y -= Styles.wpy;
  		gs.normal.textColor = Color.grey;
  		GUI.Label(r, LocaleManager.getLiteral(credits[t]), gs);
 	}  
}
