/*
 * Shows a gift box at a random spawn point when three or more hours have passed since the
 * timestamp saved in PlayerPrefs "PlayHour", or when an unclaimed gift is flagged in
 * "GiftAvailable". Opening the box pays 400 cash and clears the flag. Timestamps are stored as
 * strings converted with DateTime.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GiftManager : MonoBehaviour {


	public List<Transform> spawnpoints = new List<Transform>();
	public GameObject giftbox;
	public Animation giftAnim;
	public List<ParticleSystem> fx = new List<ParticleSystem>();
	bool hasOpened = false;

	void Start () {

		// HourCheck runs twice. If the first call finds three hours passed, it sets GiftAvailable
		// and restamps PlayHour. The second call then returns false, so the flag is what shows the
		// box.
		HourCheck();

		if(HourCheck() || PlayerPrefs.GetInt("GiftAvailable") == 1) {
			Debug.Log("GiftAvailable");
			// The integer Range(0,5) yields 0 to 4, so spawnpoints needs at least five entries.
			giftbox.transform.position = spawnpoints[UnityEngine.Random.Range(0,5)].transform.position;
			giftAnim.Play("Idle");
		} else {
			giftbox.SetActive(false);
		}
	}

	/// <summary>
	/// On the first run it stores the current time and returns false. Later, at 3 or more total
	/// hours, it flags a gift, restamps the time and returns true.
	/// </summary>
	public bool HourCheck() {

		string oldTime = PlayerPrefs.GetString("PlayHour", string.Empty);

		if (oldTime == string.Empty) {
			Debug.Log("First Timer");
			oldTime = Convert.ToString(DateTime.Now);
			PlayerPrefs.SetString("PlayHour", oldTime);
			return false;

		} else {

			DateTime oldDate = Convert.ToDateTime(oldTime);
			DateTime currDate = DateTime.Now;
			
			TimeSpan diff = currDate.Subtract (oldDate);
			
			// diff.Hours is only the hours component (0 to 23); the check below uses TotalHours.
			Debug.Log("Hour Check Diff : "+diff.Hours);

			if(diff.TotalHours >= 3) {

				PlayerPrefs.SetInt("GiftAvailable", 1);
				Debug.Log("Hourly Reward!");
				string curTime = Convert.ToString(currDate);
				PlayerPrefs.SetString("PlayHour", curTime);
				return true;
			}
		}
		return false;

	}

	public void OpenGift() {
		// hasOpened limits the payout to one per object. The object is destroyed 2.8 s later,
		// after sliding down 2 units over 0.8 s following a 0.8 s delay.
		if(!hasOpened) {
			PlayFX();
			giftAnim.Play("Open");
			Debug.Log("Parent : "+giftAnim.transform.parent);
			giftAnim.transform.parent.animation.Stop();

			if(Database.isSFXon) {
				giftAnim.transform.parent.parent.audio.Play();
			}

			GarageManager.instance.AddCash(400,false);

			PlayerPrefs.SetInt("GiftAvailable", 0);
			Destroy(gameObject, 2.8f);
			hasOpened = true;

			iTween.MoveBy(gameObject, iTween.Hash(	"y",-2f,
			                                      "time", 0.8f,
			                                      "delay", 0.8f));
		}
	}

	void PlayFX() {

		foreach(ParticleSystem p in fx) {
			p.Play();
		}

	}


	void HourlyGift() {
		Debug.Log("Hourly Gift");
	}

}
