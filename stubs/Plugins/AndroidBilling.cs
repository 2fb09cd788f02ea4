// Stand-in for the Android in-app billing plug-in. It answers unpaid: Connect sets up billing
// successfully, and no payment is taken and nothing is bought here.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BillingResult
{
	public bool IsSuccess;
	public string Message;

	public BillingResult(bool isSuccess, string message)
	{
		IsSuccess = isSuccess;
		Message = message;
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

	public readonly List<string> Products = new List<string>();

	public void AddProduct(string productId)
	{
		if (!Products.Contains(productId)) Products.Add(productId);
	}

	public void Connect()
	{
		Debug.Log("[Billing stand-in] billing set up, " + Products.Count + " products");
		ActionBillingSetupFinished?.Invoke(new BillingResult(true, "Billing set up"));
	}
}
