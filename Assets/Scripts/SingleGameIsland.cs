/*
 * Draws the single-player map as a grid of level dots: red for levels below currentLevel, white
 * for later ones, and a pulsing red-over-white dot for the current one. Operator symbols appear
 * over every fifth dot. Start picks a short captioned tutorial for the current level. Update
 * advances current through its steps by elapsed time, and OnGUI fades each step in and out before
 * calling show. currentLevel is static, so it outlives this scene; Continue clamps it to the last
 * level and loads Game.
 */
using UnityEngine;
using System;
using UnityScript.Lang;

[Serializable]
public class SingleGameIsland : MonoBehaviour
{
	public Texture islandmap;

	public Texture bolablanca;

	public Texture bolaroja;	

	public Texture plus;

	public Texture minus;

	public Texture mult;

	public Texture div;

	public Texture win;

	public Texture tito_tut;

	public Texture mou;

	public Texture mou_lost;

	public Texture tito_win;

	private Rect risland;

	private Rect rbola;

	private Rect rbola_big;

	private Rect rsym;	

	private float startime;

	/// <summary>
	/// Pixel offset of the first dot, scaled by wpx and wpy.
	/// </summary>
	private float ofx;

	private float ofy;

	private GUIContent next;

	[NonSerialized]
	public static int currentLevel = default(int);

	/// <summary>
	/// Twenty x,y pairs; only Length is used here, which sets the number of dots and the clamp on
	/// currentLevel.
	/// </summary>
	[NonSerialized]
	public static int[][] level_coords = new int[][]
	{
		new int[2]{93, 295}, new int[2]{116, 284}, new int[2]{144, 290}, new int[2]{166, 300}, new int[2]{181, 326},
		new int[2]{201, 344}, new int[2]{215, 369}, new int[2]{240, 385}, new int[2]{268, 379}, new int[2]{276, 348},
		new int[2]{259, 329}, new int[2]{255, 299}, new int[2]{271, 276}, new int[2]{274, 246}, new int[2]{251, 230},
		new int[2]{249, 201}, new int[2]{286, 189}, new int[2]{309, 173}, new int[2]{338, 168}, new int[2]{366, 175}
	};

	/// <summary>
	/// Steps for this visit; the empty first step with time 0 gives a half-second blank pause
	/// before the first caption.
	/// </summary>
	private TutorialStep[] tutorial;

	/// <summary>
	/// Index of the step being shown; once it reaches tutorial.Length, the tutorial is no longer
	/// drawn.
	/// </summary>
	private int current;

	private float time_tutorial;

	/// <summary>
	/// Seconds spent fading a step in at its start and fading it out after its time ends.
	/// </summary>
	private float transition_time = 0.5F;

	public virtual void Start()
	{
		Globals.Init();
		Globals.setLowFrameRate();
		mobileIntegration.trackPageView("SingleGameIsland");
		mobileIntegration.showAd();

		Styles.getGUIStyleH1();		
		ofx = 60 * Styles.wpx;
        ofy = 220 * Styles.wpy;
		float w = Screen.width*0.96F;
		// Keeps the map texture's aspect at 96% of screen width; a 1000x500 texture on a
		// 720-pixel-wide screen gives w 691.2 and h 345.6.
		float h = islandmap.height*w/islandmap.width;
		risland = new Rect(Screen.width*0.02F,120*Styles.wpy,w,h);
		rbola = new Rect(0,0,bolablanca.width*Styles.wpx,bolablanca.height*Styles.wpy);
		rbola_big = new Rect(0,0,bolablanca.width*Styles.wpx*1.0F,bolablanca.height*Styles.wpy*1.0F);
		rsym = new Rect(0,0,40*Styles.wpx, 40*Styles.wpy);

		next = new GUIContent(LocaleManager.getLiteral("Continue"),Resources.Load("Textures/ic_next") as Texture);

		// Base time for the pulse and bob animations in OnGUI.
		startime = Time.time;
		
		// Only levels 0, 4, 5, 9, 10, 14, 15, 19 and 20 get steps; other levels get an empty
		// array, so Update and OnGUI skip the tutorial.
		if(currentLevel == 0){
			tutorial = new TutorialStep[]{
				new TutorialStep(0,"",""),
				new TutorialStep(5,LocaleManager.getLiteral("Welcome to Angry Numbers"),"",tito_tut),
				new TutorialStep(5,LocaleManager.getLiteral("your goal is to master"),"",mou),
				new TutorialStep(3,LocaleManager.getLiteral("The first challenge is"),"",plus),
			};
		}else if(currentLevel == 4){
			tutorial = new TutorialStep[]{
				new TutorialStep(0,"",""),
				new TutorialStep(5,LocaleManager.getLiteral("Time for the final battle"),"",plus),				
			};
		}else if(currentLevel == 5){
			tutorial = new TutorialStep[]{
				new TutorialStep(0,"",""),
				new TutorialStep(3,LocaleManager.getLiteral("you mastered the first symbol"),"",tito_win),
				new TutorialStep(4,LocaleManager.getLiteral("Now go for the:"),"",minus),				
				
			};
		}else if(currentLevel == 9){
			tutorial = new TutorialStep[]{
				new TutorialStep(0,"",""),
				new TutorialStep(5,LocaleManager.getLiteral("Time for the final"),"",minus),				
				
			};
		}else if(currentLevel == 10){
			tutorial = new TutorialStep[]{
				new TutorialStep(0,"",""),
				new TutorialStep(3,LocaleManager.getLiteral("doing it very well"),"",tito_win),
				new TutorialStep(4,LocaleManager.getLiteral("Now weve got the"),"",minus),		
				new TutorialStep(4,LocaleManager.getLiteral("Its time to go for the"),"",mult),						
			};
		}else if(currentLevel == 14){
			tutorial = new TutorialStep[]{
				new TutorialStep(0,"",""),
				new TutorialStep(5,LocaleManager.getLiteral("Time for the final battle"),"",mult),
				
			};
		}else if(currentLevel == 15){
			tutorial = new TutorialStep[]{
				new TutorialStep(0,"",""),
				new TutorialStep(3,LocaleManager.getLiteral("What a beast"),"",tito_win),
				new TutorialStep(4,LocaleManager.getLiteral("almost complete"),"*"),		
				new TutorialStep(4,LocaleManager.getLiteral("The final stage"),"",div),				
			};
		}else if(currentLevel == 19){
			tutorial = new TutorialStep[]{ 
				new TutorialStep(0,"",""),
				new TutorialStep(5,LocaleManager.getLiteral("Time for the final battle"),"",div),
				
			};
		}else if(currentLevel == 20){
			tutorial = new TutorialStep[]{ 
				new TutorialStep(0,"",""),	
				new TutorialStep(4,LocaleManager.getLiteral("You mastered"),"",tito_win),
				new TutorialStep(3,LocaleManager.getLiteral("Now you are ready"),"",tito_win),
				new TutorialStep(4,LocaleManager.getLiteral("Do you accept challenge"),"",tito_win),			
				
			};
		}else{
			tutorial = new TutorialStep[]{
			};
		}		
	}

	public virtual void Update()
	{
		if (Application.platform == RuntimePlatform.Android && Input.GetKeyUp(KeyCode.Escape))
        {
		    Application.LoadLevel("StartGame");
		}
		else
		{
	        // Each step lasts its time plus transition_time, so a 5-second step advances after 5.5
	        // s. Advancing resets the timer and calls reset on the next step, and after the last
	        // step current moves past the end.
	        if (current < tutorial.Length)
	        {
	            time_tutorial += Time.deltaTime;
	            if (!(time_tutorial <= tutorial[current].time + transition_time))
	            {
	                if (current < tutorial.Length - 1)
	                {
	                    current++;
	                    time_tutorial = 0;
	                    tutorial[current].reset();
	                }
	                else
	                {
	                    current++;
	                }
	            }
	        }
	    }
	}

	public virtual void OnGUI()
	{
		var t = Time.time - startime;  

		Styles.loadSkin();
		Styles.showTitle(LocaleManager.getLiteral("Welcome to Angry Numbers"),false,true,"StartGame");

		int i = 0;
		var rr = new Rect();
		GUILayout.Space(5*Styles.wpx);
		for(i=0;i<level_coords.Length;i++){
			if(i%5 == 4){
				rr = rbola_big;
			}else{
				rr = rbola;
			}			
			// Five columns 88*wpx apart and rows 110*wpy apart (integer i/5), each centred on its
			// point; i=7 lands in column 2, row 1, at 176*wpx+ofx and 110*wpy+ofy.
			rr.x = ((i%5 *440*Styles.wpx)/5)+ofx-rr.width/2;
			rr.y = ((i/5 *440*Styles.wpy)/4)+ofy-rr.height/2;	
			if(i < currentLevel){
				GUI.DrawTexture(rr,bolaroja);
			}else if(i == currentLevel){
				GUI.DrawTexture(rr,bolablanca);
				// Alpha runs 0 to 1 and back every 0.5 s, fading red over white; alpha is restored
				// to 1 afterwards.
				var alpha = ( 1 - (Mathf.Cos(t*4*Mathf.PI)+1) / 2F );
				var c2 = GUI.color;
				c2.a = alpha;
				GUI.color = c2;
				GUI.DrawTexture(rr,bolaroja);
				alpha = 1;
				c2 = GUI.color;
				c2.a = alpha;
				GUI.color = c2;				
			}else{
				GUI.DrawTexture(rr,bolablanca);	
			}
		}
		i = 0;
		// Draws symbols over every fifth dot up to the current level and over the current dot,
		// stopping at the first such index at or past currentLevel.
		for(i=0;i<=currentLevel;i++){
			if(i%5 == 4 || i == currentLevel){
				// Skips drawing when currentLevel is past the last dot.
				if(i < level_coords.Length){
					rsym.x = (((i%5) *440*Styles.wpx)/5)+ofx-rsym.width/2;
					// Places the symbol two symbol-heights above the dot centre; symbols at or
					// past the current level bob by 10% of their height.
					rsym.y = (((i/5) *440*Styles.wpy)/4)+ofy-rsym.height*2;		
					if(i >= currentLevel)
						rsym.y = rsym.y-Mathf.Cos(t*4*Mathf.PI)*rsym.height*0.1F;				
					if(i == 4){
						GUI.DrawTexture(rsym,plus);						
					}else if(i == 9){
						GUI.DrawTexture(rsym,minus);
					}else if(i == 14){
						GUI.DrawTexture(rsym,mult);
					}else if(i == 19){
						GUI.DrawTexture(rsym,div);
					}else if(i == currentLevel){
						GUI.DrawTexture(rsym,win);
					}
				}		
				if(i >= currentLevel)
					break;
			}
			
		}			
		
		// Space that pushes Continue toward the bottom; the tutorial area is then placed 80*wpy
		// above this height.
		var h = (int)(Screen.height - Styles.getTitleHeight() - 300*Styles.wpy);
		GUILayout.Space(h);

		GUILayout.BeginHorizontal();		
		GUILayout.Space(Screen.width/2);
		if(GUILayout.Button(next,Styles.getGUIStyleButton(ImagePosition.ImageAbove,(int)(100*Styles.wpx)),GUILayout.ExpandWidth(true))){
			// Keeps the level that Game receives within the map's range.
			if(currentLevel >= level_coords.Length) currentLevel = level_coords.Length - 1;
		    Application.LoadLevel("Game");
		}
		GUILayout.Space(50*Styles.wpx);
		GUILayout.EndHorizontal();

		if (current < tutorial.Length)
        {			
			
            GUILayout.BeginArea(new Rect(0,h-80*Styles.wpy,Screen.width,Screen.height/2));				
				// A step fades in over its first transition_time and fades out after its time
				// ends, except the last step, which stays fully shown. For a 5-second step, alpha
				// is 0.5 at 5.25 s.
				if (!(time_tutorial <= tutorial[current].time))
	            {
	                if (current < tutorial.Length - 1)
	                {	
			            var fadeTime = (time_tutorial-tutorial[current].time);
				        var alpha = ( 1 - fadeTime / transition_time );					
				        var c2 = GUI.color;
					    c2.a = alpha;
					    GUI.color = c2;
	                }
	            }else if(!(time_tutorial >= transition_time))
		        {
			        var alpha = time_tutorial/transition_time;					
					var c2 = GUI.color;
					c2.a = alpha;
					GUI.color = c2;
				}

				tutorial[current].show(time_tutorial,true);
			GUILayout.EndArea();
        }
	}
}
