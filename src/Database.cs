using UnityEngine;

/// <summary>
/// Session-wide settings and flags shared between scenes.
/// </summary>
public static class Database
{
	public static CONTROL control = CONTROL.BUTTON;
	public static bool isBattle;
	public static bool againstGhost;
	public static bool adRemoved;
	public static int playCount;
	public static bool isSFXon = true;
	public static string roomTemp = string.Empty;
	public static int rateCount;
	public static RaceMode racemode;
	public static bool firstTimer;
	public static bool dataLoaded;
	// Test builds keep the play-time limit of TimeOut.
	public static bool isTestBuild = true;

	public static void ShowInterstitials()
	{
		if(!adRemoved)
		{
			AndroidAdsManager.instance.ShowInterstitial();
		}
	}

	public static void DestroyAdmob()
	{
		AndroidAdsManager.instance.DestroyBanner();
	}
}
