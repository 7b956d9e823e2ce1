/*
 * Static state and drawing for an ad break screen shown between games. goToInterstital stores the
 * message and turns the break on only in the lite build once executions exceeds one. While
 * is_interstitial is set, showInsterstitial is meant to run on each GUI pass. It shows a pending
 * ad once, then draws a purchase button and, after five seconds, a continue button. Either button
 * ends the break and resets the timer.
 */
using UnityEngine;
using Boo.Lang;
[System.Serializable]
public class InterstitialScene : MonoBehaviour {
	[System.NonSerialized]
	public static string interstitialMsg = string.Empty;
	[System.NonSerialized]
	public static float time_start = 0.0f;
	[System.NonSerialized]
	public static bool show_ad = false;
	[System.NonSerialized]
	public static int executions = 0;
	[System.NonSerialized]
	public static bool is_interstitial = false;

	public static void showInsterstitial() {
		if(show_ad)	{
			mobileIntegration.showInterstitial();
			show_ad = false;
		}
		// Zero means the timer has not started, so the first draw records the start time that
		// gates the continue button.
		if(time_start==0) time_start = Time.time;
		GUI.DrawTexture(Styles.bg_rect, Styles.bg);
		if(GUI.Button(new Rect(Screen.width*0.125f, Screen.height*0.14285715f, Screen.width*0.75f, Screen.height*0.42857143f), LocaleManager.getLiteral("Remove ads and break"), Styles.getGUIStyleButton())) {
			mobileIntegration.initInApp();
			mobileIntegration.purchaseComplete();
			is_interstitial = false;
			time_start = 0;
		}
		if(Time.time - time_start>5f && GUI.Button(new Rect(Screen.width*0.2f, Screen.height*0.71428573f, Screen.width*0.6f, Screen.height*0.14285715f), LocaleManager.getLiteral("Continue"), Styles.getGUIStyleButton())) {
			is_interstitial = false;
			time_start = 0;
		}
	}

	public static void goToInterstital(string msg) {
		interstitialMsg = msg;
		if(Globals.isLite && InterstitialScene.executions>1) InterstitialScene.is_interstitial = true;
		else InterstitialScene.is_interstitial = false;
	}
}
