/*
 * Turns store product ids into coins or vehicle unlocks, pays the rewarded-video bonus, and shows
 * or hides the buy-cash panel and the watch-ad button. Awake keeps the first instance and destroys
 * the GameObject of any later one. Start shows the watch-ad button when a rewarded video is
 * already ready. Every coin and unlock change goes through PlayerData.
 */
using System;
using UnityEngine;

/// <summary>
/// Scene singleton of the garage: coins, vehicle unlocks, store results and the watch-ad button.
/// </summary>
public class GarageManager : MonoBehaviour
{
	public static GarageManager instance;

	public GameObject buyCashPanel;
	public GameObject showAdsButton;
	public int videoReward = 400;

	void Awake()
	{
		if(instance != null && instance != this)
		{
			Destroy(this.gameObject);
		}
		else {
			instance = this;
		}
	}

	void Start()
	{
		if(AndroidAdsManager.instance.IsRewardedVideoReady)
		{
			ActivateShowAds();
		}
	}

	public void AddCash(int amount, bool playSound)
	{
		PlayerData.SetCoins(PlayerData.coins + amount);
		if(playSound && Database.isSFXon && audio != null)
		{
			audio.Play();
		}
	}

	public void UnlockCar(VehicleType type)
	{
		PlayerData.SetUnlockedVehicle((int)type);
	}

	// Coin packs end in "<amount>coins"; vehicle products end in the vehicle's name.
	public void UpdatePurchase(string productId)
	{
		// The text after the last dot is used, for example "pack.60000coins" gives "60000coins"
		// and 60000 coins are added. An id with no dot is taken whole.
		string item = productId.Substring(productId.LastIndexOf('.') + 1);
		VehicleType type;
		if(item.EndsWith("coins"))
		{
			// int.Parse throws when the text before "coins" is not a number.
			AddCash(int.Parse(item.Substring(0, item.Length - "coins".Length)), true);
		}
		else if(Enum.TryParse<VehicleType>(item, true, out type))
		{
			UnlockCar(type);
		}
		else
		{
			Debug.Log("Unknown product: " + productId);
		}
	}

	public void CloseBuyCash()
	{
		buyCashPanel.SetActive(false);
	}

	public void ActivateShowAds()
	{
		showAdsButton.SetActive(true);
	}

	public void DeactivateShowAds()
	{
		showAdsButton.SetActive(false);
	}

	public void SuccessfulAds()
	{
		AddCash(videoReward, true);
	}
}
