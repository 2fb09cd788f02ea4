/*
 * Lazily created singleton that persists across scenes. It holds Game Center leaderboard and
 * authentication handlers and interstitial-ad methods that only log. The handlers take
 * GK_LeaderboardResult and Result objects.
 */
using UnityEngine;

using SA.Common.Models;


public class IOSGameCenterManager : MonoBehaviour {

	private static IOSGameCenterManager _instance;
	
	public static IOSGameCenterManager instance
	{
		get
		{
			if(_instance == null) { 
				
				GameObject go = new GameObject ("IOSGameCenterManager");
				_instance = go.AddComponent<IOSGameCenterManager>();
			}			
			
			return _instance;
		}
	}

	private static bool IsInitialized = false;
	// Use this for initialization
	void Awake () {
		// Keeps the object that the getter created alive across scene loads, so _instance stays
		// set and no second one is built.
		DontDestroyOnLoad(gameObject);
	}
	
	private string leaderBoardId = "Level_00";
	private string leaderBoardId2 = "Level_01";


	public void ShowInterstitialAd() { 
		Debug.Log("Show Interstitial");
	}
	
	
	
	private  void HandleInterstitialAdDidFinishAction () {
		
		Debug.Log("OnInterstitialFinish, LOAD INTERSTITIAL AGAIN");
		
	}
	
	private void HandleInterstitialAdDidLoadAction() {
		Debug.Log("HandleInterstitialAdDidLoadAction event fired");
		
	}



	
	/// <summary>
	/// On success, reads the current player's all-time score among friends and shows its
	/// leaderboard, score and rank in a native popup. A match with leaderBoardId2 only logs.
	/// </summary>
	private void OnLeadrboardInfoLoaded(GK_LeaderboardResult result) {
		
		
		if(result.IsSucceeded) {
			GK_Score score = result.Leaderboard.GetCurrentPlayerScore(GK_TimeSpan.ALL_TIME, GK_CollectionType.FRIENDS);
			IOSNativePopUpManager.showMessage("Leaderboard " + score.LeaderboardId, "Score: " + score.LongScore + "\nRank:" + score.Rank);
			
			Debug.Log("double score representation: " + score.DecimalFloat_2);
			Debug.Log("long score representation: " + score.LongScore);
			
			if(score.LeaderboardId.Equals(leaderBoardId2)) {
				Debug.Log("Updating leaderboard 2 score");
			}
			
		}
	}

	/// <summary>
	/// The success branch is empty.
	/// </summary>
	private void OnAuthFinished(Result res) {
		if (res.IsSucceeded) {
		}
	}



}
