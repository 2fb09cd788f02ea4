/*
 * Button handlers that show a rewarded ad, show an interstitial on some plays and then reload the
 * scene, and open a store rating page.
 */
using UnityEngine;

public class GUIScript : MonoBehaviour 
{
	private string rateUrl;
	
	// Use this for initialization
	void Start () 
	{
		rateUrl = "market://details?id=com.sylanor.miniracingadventures";
	}
	
	void WatchAds () 
	{
		UnityAdsHelper.ShowAd("rewardedVideo", true);
	}
	
	void ShowInterstitial () 
	{
		Debug.Log("Replay Button. World : " + GameManager.instance.levelIdx);
        // For example, playCount 2, 4 and 8 show an interstitial, while 6 and 12 do not.
        if (Database.playCount % 2 == 0 && Database.playCount % 6 != 0) 
        {
			Database.ShowInterstitials();
            Debug.Log("Showing Interstitial");
		}
		
		// In multiplayer the scene is not reloaded here.
		if(Database.racemode != RaceMode.Multiplayer)
		{
			Application.LoadLevel(Application.loadedLevelName);
		}
	}
	
	void RateUs () 
	{
		Application.OpenURL(rateUrl);
	}
	
	
}
