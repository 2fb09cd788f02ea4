// Stand-in for the iOS native plug-in: the store (a billing stand-in that answers unpaid: loading
// the store succeeds, every buy fails, a restore restores only what the host registered with
// PaymentManager.Instance.AddRestorableProduct), Game Center leaderboard data, the iCloud
// key-value store (kept in memory) and native popups (logged).
using System;
using System.Collections.Generic;
using SA.Common.Models;
using SA.Common.Pattern;
using UnityEngine;

namespace SA.IOSNative.StoreKit
{
	public class Product
	{
		public string Id;
		public bool IsAvailable;
	}

	public enum PurchaseState { Purchased, Restored, Deferred, Failed }

	public class PurchaseResult : Result
	{
		public string ProductIdentifier { get; private set; }
		public PurchaseState State { get; private set; }

		public PurchaseResult(string productIdentifier, PurchaseState state, Error error = null) : base(error)
		{
			ProductIdentifier = productIdentifier;
			State = state;
		}
	}

	public class RestoreResult : Result
	{
		public RestoreResult() { }
	}

	public class VerificationResponse
	{
		public int Status;
		public string OriginalJSON = "";
	}

	public class PaymentManager : Singleton<PaymentManager>
	{
#pragma warning disable 67 // no purchase ever succeeds, so nothing is verified
		public static event Action<VerificationResponse> OnVerificationComplete;
#pragma warning restore 67
		public static event Action<Result> OnStoreKitInitComplete;
		public static event Action<PurchaseResult> OnTransactionComplete;
		public static event Action<RestoreResult> OnRestoreComplete;

		public List<Product> Products = new List<Product>();
		readonly List<string> productIds = new List<string>();
		readonly List<string> restorable = new List<string>();

		public void AddProductId(string productId)
		{
			if (!productIds.Contains(productId)) productIds.Add(productId);
		}

		// Host-facing: a product the next RestorePurchases reports as restored (none by default).
		public void AddRestorableProduct(string productId)
		{
			if (!restorable.Contains(productId)) restorable.Add(productId);
		}

		public void LoadStore(bool forceReload)
		{
			Products = productIds.ConvertAll(id => new Product { Id = id, IsAvailable = true });
			Debug.Log("[Store stand-in] store loaded, " + Products.Count + " products");
			OnStoreKitInitComplete?.Invoke(new Result());
		}

		public void BuyProduct(string productId)
		{
			Debug.Log("[Store stand-in] buying " + productId + " fails: no payment is taken");
			OnTransactionComplete?.Invoke(new PurchaseResult(productId, PurchaseState.Failed,
				new Error(1, "The store stand-in takes no payment")));
		}

		public void RestorePurchases()
		{
			foreach (string id in restorable.ToArray())
				OnTransactionComplete?.Invoke(new PurchaseResult(id, PurchaseState.Restored));
			OnRestoreComplete?.Invoke(new RestoreResult());
		}
	}
}

public static class IOSNativePopUpManager
{
	public static void showMessage(string title, string message)
	{
		Debug.Log("[iOS popup stand-in] " + title + ": " + message);
	}
}

public enum GK_TimeSpan { TODAY, ALL_TIME }

public enum GK_CollectionType { GLOBAL, FRIENDS }

public class GK_Score
{
	public string LeaderboardId;
	public long LongScore;
	public int Rank;
	public GK_TimeSpan TimeSpan;
	public GK_CollectionType Collection;

	public double DecimalFloat_2 { get { return LongScore / 100.0; } }
}

public class GK_Leaderboard
{
	public List<GK_Score> CurrentPlayerScores = new List<GK_Score>();

	public GK_Score GetCurrentPlayerScore(GK_TimeSpan timeSpan, GK_CollectionType collection)
	{
		return CurrentPlayerScores.Find(s => s.TimeSpan == timeSpan && s.Collection == collection);
	}
}

public class GK_LeaderboardResult : Result
{
	/// <summary>
	/// Nothing in this stub sets Leaderboard, so it stays null, while the plug-in's result carries
	/// the leaderboard that was loaded.
	/// </summary>
	public GK_Leaderboard Leaderboard { get; private set; }
}

public class iCloudManager : Singleton<iCloudManager>
{
	public readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
	public readonly Dictionary<string, byte[]> Data = new Dictionary<string, byte[]>();

	public void setFloat(string key, float value) { Floats[key] = value; }

	public void setData(string key, byte[] data) { Data[key] = data == null ? null : (byte[])data.Clone(); }
}
