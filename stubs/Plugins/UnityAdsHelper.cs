// Stand-in for the video-ads helper script: showing an ad only logs it (no ad network here).
using UnityEngine;

public static class UnityAdsHelper
{
	public static void ShowAd(string zone, bool rewarded)
	{
		Debug.Log("[Video ads stand-in] ShowAd zone=" + zone + " rewarded=" + rewarded);
	}
}
