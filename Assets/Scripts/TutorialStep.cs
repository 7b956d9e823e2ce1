/*
 * Describes one timed tutorial frame: a text caption followed by a row of Ficha objects, one for
 * each character of formula, that appear one after another. show lazily creates the Fichas,
 * recomputes the shared Ficha layout statics through reset, draws the caption through Styles, and
 * places the row just above the caption's bottom edge. Each Ficha fades in over time_per_ficha
 * seconds, and all have fully appeared by 60% of the step's time. Once the step's time has passed,
 * their appear phase is set to 0 and GUI.color alpha is set to hide_alpha.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;


[Serializable]
public class TutorialStep
{
	public float time;
	public string data;
	public string formula;
	private Ficha[] fichas;
	private float time_per_ficha;
	public float hide_alpha; // 0 transparente; 1 no transparente
	private Texture monkey;

	public TutorialStep(float tim, string d, string f) {
		monkey = null;
		time = tim;
		data = d;
		formula = f;
		// Spreads the appearances over 60% of the step. With time 5 and a five-character formula,
		// each Ficha gets 0.6 s. An empty formula divides by zero here, which in float arithmetic
		// gives infinity or NaN.
		time_per_ficha = time*0.6f/formula.Length;
	}

	public TutorialStep(float tim, string d, string f, Texture m) {
		monkey = m;
		time = tim;
		data = d;
		formula = f;
		time_per_ficha = time*0.6f/formula.Length;
	}

	public virtual void reset() {
		Ficha.main_w = Mathf.Min(Screen.width, Screen.height);
		// Fits n Fichas plus n+1 gaps of 1/20 width into 80% of the shorter screen side. With
		// main_w 500 and n 4, this gives floor(400/4.25) = 94, and sep = (400-376)/5 = 4.8.
		Ficha.bw = Mathf.Floor((Ficha.main_w * 0.8f) / (formula.Length + (formula.Length+1f)/20f));
		if (Ficha.bw>Ficha.main_w/4) Ficha.bw = Ficha.main_w/4;
		Ficha.sep = (Ficha.main_w * 0.8f - formula.Length * Ficha.bw) / (formula.Length + 1f);
		if (Ficha.sep>(Ficha.bw/8)) Ficha.sep = Ficha.bw/8; 
		Ficha.tablero_left = Ficha.main_w * 0.1f;
		// A single Ficha is centred instead. With main_w 500, its width is capped at 125, and
		// tablero_left becomes 187.5.
		if (formula.Length==1) Ficha.tablero_left = (Ficha.main_w-Ficha.bw)/2;
	}

	public virtual void show(float current_time) {
		show(current_time, false);
	}

	public virtual void show(float current_time, bool bocadillo) {
		// The row sits 82 scaled pixels above the caption's bottom edge, or 32 when data is not
		// empty.
		int extra = 82;
		if (data != string.Empty) extra = extra - 50;
		if (fichas == null) {
			fichas = new Ficha[formula.Length];
			for (int i=0; i<formula.Length; i++) {
				fichas[i] = new Ficha(formula[i], i, 0);
				fichas[i].status = StatusType.tutorial;
				fichas[i].es_user = false;
			}
		}
		reset();

		if (bocadillo) Styles.showLabelBocadillo(data, monkey);
		else Styles.showLabelShadowTutorial(data);

		// reset and the caption must come first, because this reads the rect the caption was just
		// given.
		Ficha.tablero_top = GUILayoutUtility.GetLastRect().yMax - extra*Styles.wpy;
		for (int i=0; i<fichas.Length; i++) {
			// Phase rises from 0 to 1 during the Ficha's own time slot. With a slot of 0.6, index
			// 2 at t = 1.5 gives 0.5. Fichas whose phase is 0 or less are not drawn yet.
			fichas[i].appear_phase = (current_time - time_per_ficha*i) / time_per_ficha;
			if (fichas[i].appear_phase>1) fichas[i].appear_phase = 1;
			if (fichas[i].appear_phase>0) {
				if (current_time>time) {
					fichas[i].appear_phase = 0;
					// GUI.color is left with the new alpha, so it also applies to anything drawn
					// after it in the same frame.
					Color color = GUI.color;
					color.a = hide_alpha;
					GUI.color = color;
				}
				fichas[i].drawFicha();
			}
		}
	}
}
