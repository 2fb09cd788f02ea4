/*
 * Static wrapper around the iOS StoreKit payment manager. init registers thirteen product ids and
 * event handlers once, then loads the store on every call. Purchases go through buyItem and
 * RestorePurchases; results arrive through the registered handlers. A new purchase is passed to
 * the garage as its product id, and a restored purchase is mapped to a vehicle unlock.
 */
using System.Collections.Generic;
using SA.Common.Models;
using SA.IOSNative.StoreKit;
using UnityEngine;

public class IOSPaymentManager
{
	public const string CASH_10000 = "com.sylanor.miniracingadventures.10000coins";

	public const string CASH_60000 = "com.sylanor.miniracingadventures.60000coins";

	public const string CASH_150000 = "com.sylanor.miniracingadventures.150000coins";

	public const string CASH_500000 = "com.sylanor.miniracingadventures.500000coins";

	public const string MINI_FJ = "com.sylanor.miniracingadventures.minifj";

	public const string WORMINATOR = "com.sylanor.miniracingadventures.worminator";

	public const string CHAMP_DRAGSTER = "com.sylanor.miniracingadventures.champdragster";

	public const string ROCK_CREEPER = "com.sylanor.miniracingadventures.rockcreeper";

	public const string DIRT_RACER = "com.sylanor.miniracingadventures.dirtracer";

	public const string LOCOMOTRUX = "com.sylanor.miniracingadventures.locomotrux";

	public const string MAD_BEAST = "com.sylanor.miniracingadventures.madbeast";

	public const string RETRO_RALLY = "com.sylanor.miniracingadventures.retrorally";

	public const string RAPTOR = "com.sylanor.miniracingadventures.raptor";

	public const string MOTORONAXLE = "com.sylanor.miniracingadventures.motoronaxle";

	public const string BASILISK = "com.sylanor.miniracingadventures.basilisk";

	public const string MUDBOGGER = "com.sylanor.miniracingadventures.mudbogger";

	public const string SWAMPBUGGY = "com.sylanor.miniracingadventures.swampbuggy";

	/// <summary>
	/// Set after the first init subscribes the handlers, and again when the store reports a
	/// successful load.
	/// </summary>
	public static bool IsInited;

	public static void init()
	{
		Debug.Log("PaymentManager.init();");
		// The guard stops repeated init calls from adding duplicate product ids and subscribing
		// handlers more than once, which would run each callback several times.
		if (!IsInited)
		{
			Debug.Log("PaymentManager Adding PRODUCTS");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.10000coins");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.60000coins");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.150000coins");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.500000coins");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.minifj");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.worminator");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.champdragster");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.rockcreeper");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.dirtracer");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.locomotrux");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.madbeast");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.retrorally");
			PaymentManager.Instance.AddProductId("com.sylanor.miniracingadventures.raptor");
			Debug.Log("PaymentManager Adding EVENT LISTENERS");
			PaymentManager.OnVerificationComplete += HandleOnVerificationComplete;
			PaymentManager.OnStoreKitInitComplete += OnStoreKitInitComplete;
			PaymentManager.OnTransactionComplete += OnTransactionComplete;
			PaymentManager.OnRestoreComplete += OnRestoreComplete;
			IsInited = true;
		}
		// Runs on every init call, even when setup was already done, so a failed store load can be
		// retried by calling init again.
		PaymentManager.Instance.LoadStore(false);
	}

	/// <summary>
	/// Returns immediately; the outcome reaches OnTransactionComplete.
	/// </summary>
	public static void buyItem(string productId)
	{
		PaymentManager.Instance.BuyProduct(productId);
	}

	/// <summary>
	/// Each restored product later comes back through OnTransactionComplete with the Restored
	/// state, and the overall result through OnRestoreComplete.
	/// </summary>
	public static void RestorePurchases()
	{
		PaymentManager.Instance.RestorePurchases();
	}

	/// <summary>
	/// Maps a product id to an index through a lookup table, then unlocks the matching vehicle.
	/// </summary>
	private static void UnlockProducts(string productIdentifier)
	{
		string text = productIdentifier;
		if (text != null)
		{
			Dictionary<string, int> dictionary = new Dictionary<string, int>(13);
			dictionary.Add("com.sylanor.miniracingadventures.10000coins", 0);
			dictionary.Add("com.sylanor.miniracingadventures.60000coins", 1);
			dictionary.Add("com.sylanor.miniracingadventures.150000coins", 2);
			dictionary.Add("com.sylanor.miniracingadventures.500000coins", 3);
			dictionary.Add("com.sylanor.miniracingadventures.minifj", 4);
			dictionary.Add("com.sylanor.miniracingadventures.worminator", 5);
			dictionary.Add("com.sylanor.miniracingadventures.champdragster", 6);
			dictionary.Add("com.sylanor.miniracingadventures.rockcreeper", 7);
			dictionary.Add("com.sylanor.miniracingadventures.dirtracer", 8);
			dictionary.Add("com.sylanor.miniracingadventures.locomotrux", 9);
			dictionary.Add("com.sylanor.miniracingadventures.madbeast", 10);
			dictionary.Add("com.sylanor.miniracingadventures.retrorally", 11);
			dictionary.Add("com.sylanor.miniracingadventures.raptor", 12);
			int value;
			// Unknown ids fail the lookup and do nothing.
			if (dictionary.TryGetValue(text, out value))
			{
				// Indices 0 to 3 have no case, so restoring a coin pack leaves the garage
				// unchanged.
				switch (value)
				{
				case 4:
					GarageManager.instance.UnlockCar(VehicleType.MiniFJ);
					break;
				case 5:
					GarageManager.instance.UnlockCar(VehicleType.Worminator);
					break;
				case 6:
					GarageManager.instance.UnlockCar(VehicleType.ChampDragster);
					break;
				case 7:
					GarageManager.instance.UnlockCar(VehicleType.RockCreeper);
					break;
				case 8:
					GarageManager.instance.UnlockCar(VehicleType.DirtRacer);
					break;
				case 9:
					GarageManager.instance.UnlockCar(VehicleType.Locomotrux);
					break;
				case 10:
					GarageManager.instance.UnlockCar(VehicleType.MadBeast);
					break;
				case 11:
					GarageManager.instance.UnlockCar(VehicleType.RetroRally);
					break;
				case 12:
					GarageManager.instance.UnlockCar(VehicleType.Raptor);
					break;
				}
			}
		}
	}

	private static void OnTransactionComplete(PurchaseResult response)
	{
		Debug.Log("OnTransactionComplete: " + response.ProductIdentifier);
		Debug.Log("OnTransactionComplete: state: " + response.State);
		// Runs before the state switch, so the cash purchase screen closes on every outcome.
		GarageManager.instance.CloseBuyCash();
		switch (response.State)
		{
		case PurchaseState.Purchased:
			Debug.Log("PURCHASED!");
			// New purchases are given to the garage by product id, unlike restores, which are
			// mapped to vehicles here.
			GarageManager.instance.UpdatePurchase(response.ProductIdentifier);
			break;
		case PurchaseState.Restored:
			UnlockProducts(response.ProductIdentifier);
			break;
		case PurchaseState.Deferred:
			// Deferred means the purchase is waiting for approval; the message only reports the
			// product and state, and nothing is unlocked.
			IOSNativePopUpManager.showMessage("Store Kit Response", "product " + response.ProductIdentifier + " state: " + response.State);
			break;
		case PurchaseState.Failed:
			// Failed purchases show a popup, then log the error code and message.
			IOSNativePopUpManager.showMessage("Check Your Internet", "Purchase " + response.State + "!");
			Debug.Log("Transaction failed with error, code: " + response.Error.Code);
			Debug.Log("Transaction failed with error, description: " + response.Error.Message);
			break;
		}
	}

	private static void OnRestoreComplete(RestoreResult res)
	{
		// Shows the overall restore result only; per-product unlocks have already come through
		// OnTransactionComplete.
		if (res.IsSucceeded)
		{
			IOSNativePopUpManager.showMessage("Success", "Restore Completed");
		}
		else
		{
			IOSNativePopUpManager.showMessage("Error: " + res.Error.Code, res.Error.Message);
		}
	}

	private static void HandleOnVerificationComplete(VerificationResponse response)
	{
		// Only displays and logs the verification result; no unlock depends on it.
		IOSNativePopUpManager.showMessage("Verification", "Transaction verification status: " + response.Status);
		Debug.Log("ORIGINAL JSON: " + response.OriginalJSON);
	}

	private static void OnStoreKitInitComplete(Result result)
	{
		// On success the store is marked initialised; on failure the error code and description
		// are only logged, and a later init call retries LoadStore.
		if (result.IsSucceeded)
		{
			IsInited = true;
			int num = 0;
			foreach (Product item in PaymentManager.Instance.Products)
			{
				if (item.IsAvailable)
				{
					num++;
				}
			}
		}
		else
		{
			string text = "StoreKit Init Failed. Error code: " + result.Error.Code + "\n" + "Error description:" + result.Error.Message;
			Debug.Log(text);
		}
	}
}
