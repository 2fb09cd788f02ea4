// Stand-in for the Android in-app billing plug-in. It answers unpaid: Connect sets up billing
// successfully, every Purchase fails (no payment is taken, nothing is bought).
using System;
using System.Collections.Generic;
using UnityEngine;

public class BillingResult
{
	public bool IsSuccess;
	public string Message;
	public string ProductId;

	public BillingResult(bool isSuccess, string message, string productId = "")
	{
		IsSuccess = isSuccess;
		Message = message;
		ProductId = productId;
	}
}

public class AndroidInAppPurchaseManager
{
	static AndroidInAppPurchaseManager s_client;

	public static AndroidInAppPurchaseManager Client
	{
		get { return s_client ?? (s_client = new AndroidInAppPurchaseManager()); }
	}

	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionProductPurchased;

	public readonly List<string> Products = new List<string>();
	public bool IsConnected { get; private set; }

	public void AddProduct(string productId)
	{
		if (!Products.Contains(productId)) Products.Add(productId);
	}

	public void Connect()
	{
		IsConnected = true;
		Debug.Log("[Billing stand-in] billing set up, " + Products.Count + " products");
		ActionBillingSetupFinished?.Invoke(new BillingResult(true, "Billing set up"));
	}

	public void Purchase(string productId)
	{
		Debug.Log("[Billing stand-in] purchase of " + productId + " fails: no payment is taken");
		ActionProductPurchased?.Invoke(new BillingResult(false, "Purchase failed: the billing stand-in takes no payment", productId));
	}
}
