// Stands in for InAppPurchase, the store plug-in. The store answers unpaid: Buy reports FAIL on a later
// frame and there is nothing to resume; only a test's own call (testNextBuyResult) makes it report a purchase.
using System;
using UnityEngine;

public class InAppPurchase
{
	public enum Result { SUCCESS, FAIL, RESUME }

	public static readonly InAppPurchase instance = new InAppPurchase();

	/// <summary>Set by a test only: the next Buy reports this result (with a receipt) instead of FAIL.</summary>
	public static Result? testNextBuyResult;

	Action<Result, string, string> onResult;

	public bool isResume { get; private set; }
	public int cntResume { get; private set; }
	public bool isConsume { get; private set; }
	public bool errConsume { get; private set; }

	public void Init(Action<Result, string, string> onResult, string[] productIds)
	{
		this.onResult = onResult;
	}

	public bool IsAvailable() { return true; }

	public void Buy(string productId)
	{
		Result result = testNextBuyResult ?? Result.FAIL;
		testNextBuyResult = null;
		string receipt = result == Result.FAIL ? string.Empty : "receipt-" + productId;
		var callback = onResult;
		Host.Post(() => { if (callback != null) callback(result, productId, receipt); });
	}

	public void Consume(string productId)
	{
		Debug.Log("InAppPurchase.Consume(" + productId + ")");
	}

	public void CompleteResume() { }
}
