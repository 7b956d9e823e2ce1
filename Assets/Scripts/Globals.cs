using UnityEngine;

/// <summary>Build-wide settings and helpers shared by every screen.</summary>
public class Globals
{
	/// <summary>This build shows ads and sells their removal; StartGame runs the first two launches as the full version.</summary>
	public static bool isLite = true;
	public static bool isAmazon = false;
	public static bool has_menu_bar = false;
	public static string url_android_full = "market://details?id=com.melrotia.angrynumbers";
	public static int frame_rate = 30;

	/// <summary>Every screen calls this first: it loads the texts of the current locale.</summary>
	public static void Init()
	{
		LocaleManager.loadCurrentLocale();
	}

	public static void setHighFrameRate()
	{
		frame_rate = 60;
	}

	public static void setLowFrameRate()
	{
		frame_rate = 30;
	}

	public static string getUrlCurrent()
	{
		return url_android_full;
	}

	public static void goToAppStore()
	{
		Application.OpenURL(getUrlCurrent());
	}
}
