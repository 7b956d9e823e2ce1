/*
 * Runs a timed how-to-play slideshow that the player can also step through. Start records in
 * PlayerPrefs that the tutorial was seen, picks the exit scene from Game.is_single_player and
 * loads the tile textures. Update moves to the next step after its time plus a half-second fade,
 * but stops on the last step. OnGUI fades each step in and out through the GUI.color alpha,
 * restores full opacity, and draws Repeat and Next buttons; Next on the last step loads the exit
 * scene. Every step change zeroes time_tutorial and resets the new step.
 */
using System;

[Serializable]
public class Tutorial : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Slides in order. The first argument is how long the slide stays before fading, the second is
	/// its caption and the third an equation string. Step 0 has time 0, so it passes after 0.5 s.
	/// </summary>
	private TutorialStep[] tutorial = new TutorialStep[] {
		new TutorialStep(0, string.Empty, string.Empty),
		new TutorialStep(3, "Welcome to Number Island!\n\nThis is a game played by two players.", string.Empty),
		new TutorialStep(3, "You can play against your friends, some random internet player or the AI.", string.Empty),
		new TutorialStep(3, "You will play the basic rules of the classic game Scrabble...", string.Empty),
		new TutorialStep(3, "...but this time using numbers!", string.Empty),
		new TutorialStep(6, "You will have to build correct numbers like this:", "3+2=5"),
		new TutorialStep(6, "Each turn you will have to add new numbers, connected with previous numbers, horizontal or vertical.", string.Empty),
		new TutorialStep(6, "Your equations always need to include an equal:", "b=b"),
		new TutorialStep(6, "But it can also include two or more equals:", "3=2+1=3"),
		new TutorialStep(6, "You can join numbers to do bigger numbers:", "8*8=64"),
		new TutorialStep(6, "You will get the points of all the tiles placed in the board.", string.Empty),
		new TutorialStep(6, "You will get bonus points for the absolute value of your numbers.", string.Empty),
		new TutorialStep(6, "Are you ready?", string.Empty)
	};
	private int current;
	private float time_tutorial;
	private float transition_time = 0.5f;
	private UnityEngine.GUIContent prev;
	private UnityEngine.GUIContent next;
	/// <summary>
	/// Scene loaded when the player leaves: Game in single-player mode, GameList otherwise.
	/// </summary>
	private string exitpage;
	
	public virtual void Start()
	{
		Globals.Init();
		Globals.setHighFrameRate();		
		mobileIntegration.trackPageView("Tutorial");
		if( Game.is_single_player )
			exitpage = "Game";
		else
			exitpage = "GameList";
		// The flag is saved when the tutorial opens, so leaving early still counts as done.
		UnityEngine.PlayerPrefs.SetInt ("TutorialDone",1);
		UnityEngine.PlayerPrefs.Save ();
		time_tutorial = 0;
		
		// load skin
		Ficha.tex_fichas = new UnityEngine.Texture[21];
		Ficha.tex_fichas[0] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_0",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[1] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_1",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[2] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_2",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[3] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_3",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[4] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_4",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[5] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_5",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[6] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_6",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[7] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_7",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[8] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_8",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[9] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_9",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[10] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_\u002b",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[11] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_\u002d",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[12] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_x",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[13] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_entre",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[14] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_igual",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[15] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/fitxa_512_blanca",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[16] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/Fx3",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[17] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/Fx2",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[18] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/Sx3",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[19] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/Sx2",typeof(UnityEngine.Texture2D));
		Ficha.tex_fichas[20] = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Textures/center",typeof(UnityEngine.Texture2D));
		
		prev = new UnityEngine.GUIContent("Repeat",(UnityEngine.Texture)UnityEngine.Resources.Load("Textures/ic_prev"));
		next = new UnityEngine.GUIContent("Next",(UnityEngine.Texture)UnityEngine.Resources.Load("Textures/ic_next"));
	}
	
	public virtual void Update()
	{
		time_tutorial += UnityEngine.Time.deltaTime;
		
		// There is no wrap: the last step stays until the player presses Next. For example, step 1
		// has time 3, so it becomes step 2 after just over 3.5 s.
		if( time_tutorial > tutorial[current].time + transition_time && current < tutorial.Length-1 )
		{
			current++;
			time_tutorial = 0;
			tutorial[current].reset();
		}
	}
	
	public virtual void OnGUI()
	{
		Styles.showTitle ("How to play",false,true,exitpage);
		
		// Once the step's time has passed, alpha falls from 1 to 0 over transition_time: time 3
		// with time_tutorial 3.25 gives 1 - 0.25/0.5 = 0.5. The last step never fades.
		if( time_tutorial > tutorial[current].time )
		{
			if( current < tutorial.Length-1 )
			{
				float t = (time_tutorial - tutorial[current].time); 
				float alpha = 1.0f - t/transition_time;
				UnityEngine.Color color = UnityEngine.GUI.color;
				UnityEngine.GUI.color = color = new UnityEngine.Color(color.r,color.g,color.b,alpha);			
			}
		}
		else if( time_tutorial < transition_time)
		{
			// Fades the step in during its first transition_time, so 0.1 s gives alpha 0.2. A step
			// whose time is under 0.5 gets no fade-in once its time has passed, because the first
			// branch is taken instead.
			float t = (time_tutorial); 
			float alpha = t/transition_time;
			UnityEngine.Color color = UnityEngine.GUI.color;
			UnityEngine.GUI.color = color = new UnityEngine.Color(color.r,color.g,color.b,alpha);						
		}
		
		tutorial[current].show(time_tutorial);
		
		UnityEngine.GUILayout.Space(Ficha.bw);
		// Alpha is set back to 1 so the buttons stay fully visible whatever fade the step used.
		int alpha_t = 1;
		UnityEngine.Color color_t = UnityEngine.GUI.color;
		UnityEngine.GUI.color = color_t = new UnityEngine.Color(color_t.r, color_t.g, color_t.b, alpha_t);
		// The button row spans the width less 20 scaled units on each side, from 520 scaled units
		// down to 60 pixels above the bottom.
		UnityEngine.GUILayout.BeginArea(new UnityEngine.Rect(Styles.wpx * 20 , Styles.wpy * 520, UnityEngine.Screen.width-Styles.wpx * 40, UnityEngine.Screen.height-60-Styles.wpy * 520));
        UnityEngine.GUILayout.BeginHorizontal();
        // Repeat appears only after the first step. Clicking it moves back one step, and Next is
        // not drawn that frame; otherwise Next is drawn after a small gap.
        if( current>0 && UnityEngine.GUILayout.Button(prev,Styles.getGUIStyleButton( UnityEngine.ImagePosition.ImageAbove,(int)(0*Styles.wpx)),UnityEngine.GUILayout.ExpandWidth(true)) )
        {
        	current --;
        	time_tutorial = 0;
        	tutorial[current].reset();
        }
        else
        {
        	UnityEngine.GUILayout.Space(Styles.wpx * 6);
        	if (UnityEngine.GUILayout.Button(next, Styles.getGUIStyleButton(UnityEngine.ImagePosition.ImageAbove,(int)(0*Styles.wpx)),UnityEngine.GUILayout.ExpandWidth(true)))
			{
				// Next on the last step loads exitpage instead of advancing.
				if( current<tutorial.Length - 1 )
				{
					current++;
					time_tutorial = 0;
					tutorial[current].reset();
				}
				else
					UnityEngine.Application.LoadLevel(exitpage);
			}
		}
        UnityEngine.GUILayout.EndHorizontal();
        UnityEngine.GUILayout.EndArea ();
	}
}
