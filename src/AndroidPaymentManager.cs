/*
 * Registers the store's product ids with the Android billing client, connects it and logs the
 * setup result. The instance getter builds its own GameObject on first use, and Awake keeps that
 * object alive across scene loads. Init may be called any number of times, but only the first call
 * subscribes to the setup event, adds the products and connects. OnDestroy drops the subscription
 * again.
 */
using UnityEngine;

/// <summary>
/// Persistent singleton that starts the Android store with the same products as the iOS store.
/// </summary>
public class AndroidPaymentManager : MonoBehaviour
{
	private static AndroidPaymentManager _instance;
	public static AndroidPaymentManager instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = new GameObject("AndroidPaymentManager");
				_instance = go.AddComponent<AndroidPaymentManager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The ids are the iOS manager's constants, so both stores sell the same product ids.
	/// </summary>
	private static readonly string[] products = {
		IOSPaymentManager.CASH_10000, IOSPaymentManager.CASH_60000, IOSPaymentManager.CASH_150000, IOSPaymentManager.CASH_500000,
		IOSPaymentManager.MINI_FJ, IOSPaymentManager.WORMINATOR, IOSPaymentManager.CHAMP_DRAGSTER, IOSPaymentManager.ROCK_CREEPER,
		IOSPaymentManager.DIRT_RACER, IOSPaymentManager.LOCOMOTRUX, IOSPaymentManager.MAD_BEAST, IOSPaymentManager.RETRO_RALLY,
		IOSPaymentManager.RAPTOR, IOSPaymentManager.MOTORONAXLE, IOSPaymentManager.BASILISK, IOSPaymentManager.MUDBOGGER,
		IOSPaymentManager.SWAMPBUGGY
	};

	private bool isInited;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingSetupFinished;
	}

	public void Init()
	{
		if(isInited)
			return;
		isInited = true;
		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingSetupFinished;
		foreach(string id in products)
		{
			AndroidInAppPurchaseManager.Client.AddProduct(id);
		}
		AndroidInAppPurchaseManager.Client.Connect();
	}

	private void OnBillingSetupFinished(BillingResult result)
	{
		Debug.Log("Billing setup finished: " + (result.IsSuccess ? "success" : "failed") + " " + result.Message);
	}
}
