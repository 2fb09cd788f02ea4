/*
 * Plays a fade-in, hold and fade-out splash, then loads the next scene. With isSylanor set, it
 * loads saved data early, plays the intro sound and goes to the Splash scene, requesting a banner
 * unless ads were removed. Otherwise it starts the play service unless the player cancelled login.
 * It sends first-time players to the Tutorial once and everyone else to the Garage. A click skips
 * the wait.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
	public GameObject blackScreen;
	public float inTime;
	public float onTime;
	public float outTime;
	public bool isSylanor = false;
	public AudioSource sylanorFx;
	void Awake(){
		if(isSylanor){
			PlayerData.LoadLocalData();
			AndroidPaymentManager.instance.Init();
		}
	}
	void Start(){		
		if(isSylanor){
			if(Database.isSFXon){
				audio.PlayDelayed(1.4f);
				sylanorFx.PlayDelayed(1.4f);
			}
			Database.adRemoved = PlayerData.adRemoved;
		}
		else{
			if(PlayerPrefs.GetInt("CancelLogin",0) == 1){
				Debug.Log("REMEMBER, PLAYER CANCELED LOGIN");
			}
			else{
				Debug.Log("Init Play Service");
				AndroidGameCenterManager.instance.Init();
			}
			Database.rateCount = PlayerPrefs.GetInt("RateCount");			
			Database.roomTemp = PlayerPrefs.GetString("RoomTemp", string.Empty);
			PhotonNetwork.networkingPeer.QuickResendAttempts = 2;
			PhotonNetwork.networkingPeer.SentCountAllowance = 6;
		}
		// With inTime 1, onTime 2 and outTime 1, alpha falls to 0 over 1 s, holds until 3 s and
		// rises to 1 by 4 s, when LoadLevel fires.
		iTween.FadeTo(blackScreen,iTween.Hash("alpha",0f,"time",inTime,"easetype","easeOutSine"));			
		iTween.FadeTo(blackScreen,iTween.Hash("alpha",1f,"time",outTime,"delay",inTime + onTime,"easetype","easeOutSine"));
		Invoke("LoadLevel",inTime+onTime+outTime);
	}	
	void LoadLevel(){
		if(isSylanor){	
			Application.LoadLevel("Splash");
			if(!Database.adRemoved){
				LoadAd();
			}
		}
		else{
			PlayerPrefs.SetInt("isReturned",0);
			if(PlayerPrefs.GetInt("ShowTut",0)==0){
				if(PlayerData.coins == 0 && PlayerData.highscoreLevel[0] == 0){
					Database.firstTimer = true;
				}
				PlayerPrefs.SetInt("ShowTut",1);
				Application.LoadLevel("Tutorial");
			}
			else{
				Application.LoadLevel("Garage");
			}
		}
	}
	void LoadAd(){		
		AndroidAdsManager.instance.RequestBanner();
		AndroidAdsManager.instance.InitAdmob();
	}
	void Update(){
		if(Input.GetMouseButtonDown(0)){
			LoadLevel();
		}
	}
}
