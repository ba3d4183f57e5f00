/*
 * Handles prices and purchases through the MySDKCaller billing SDK. Prepare ignores its costs and
 * loads a JSON price list from streaming assets in a coroutine. The list maps operator to product
 * id to an entry with a price, and only the current operator's prices are kept. Purchases go to
 * the SDK by GooglePlay id, and its JSON result comes back through WelsaNoPurchaseCallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Store.Core;
using MiniJSON;
using System;
using System.IO;

public class WelsaNoInAppPurchasePlatform : GenericInAppPurchasePlatform 
{
	System.Action<PurchaseEvent> m_onPurchaseCompleteEvent;
	private Dictionary<string, string> m_PriceLookup = new Dictionary<string, string>();

	override public bool MatchesProductId(string productId, InAppPurchaseCost inAppPurchaseCost)
	{
		return productId == inAppPurchaseCost.GooglePlay;
	}

	override public bool CanMakePurchases()
	{
		return true;
	}

	override public void Prepare(StoreFront[] StoreFronts)
	{
		Prepare(new InAppPurchaseCost[0]);
	}

	override public void Prepare(InAppPurchaseCost[] inAppPurchaseCosts)
	{
		preparationIsComplete = false;

		StartCoroutine(_LoadPriceList());
	}

	private IEnumerator _LoadPriceList()
	{
		WWW lData = new WWW(Path.Combine(Application.streamingAssetsPath, "com_welsano_billing_ids.txt"));

		// Yielding the WWW waits for the file to load. A load error only logs, so preparation
		// complete is never fired on that path.
		yield return lData;

		if (string.IsNullOrEmpty(lData.error))
		{
			_ProcessPriceList(lData.text);
		}
		else
		{
			Debug.LogError("Error reading naughty list: " + lData.error);
		}
	}

	private void _ProcessPriceList(string lJsonString)
	{
		Dictionary<string, object> lDecodedData = Json.Deserialize(lJsonString) as Dictionary<string, object>;

		m_PriceLookup = new Dictionary<string, string>();

		string lOperator = MySDKCaller.Billing.Instance.GetOperator();

		if (lOperator.Equals("Evaluation"))
		{
			lOperator = "ChinaMobile"; // Test Evaluation API
		}

		if (lDecodedData.ContainsKey(lOperator))
		{
			Dictionary<string, object> lCurrentOperatorData = lDecodedData[lOperator] as Dictionary<string, object>;

			foreach (KeyValuePair<string, object> kv in lCurrentOperatorData)
			{
				Dictionary<string, object> lEntry = kv.Value as Dictionary<string, object>;

				if (lEntry.ContainsKey("price"))
				{
					// Add throws on a duplicate product id; a price that is not a string is stored
					// as null.
					m_PriceLookup.Add(kv.Key, lEntry["price"] as string);
				}
				else
				{
					Debug.LogError("Unable to locate price field in json data.");
				}
			}
		}

		// Preparation completes even when the operator has no entry, which leaves the lookup
		// empty.
		preparationIsComplete = true;
		FirePreparationCompleteEvent();
	}

	override public string GetCostOfItem(InAppPurchaseCost InAppPurchase)
	{
		if (m_PriceLookup != null && m_PriceLookup.ContainsKey(InAppPurchase.GooglePlay))
		{
			return m_PriceLookup[InAppPurchase.GooglePlay];
		}
		else
		{
			// An item without a price shows the localised Buy label.
			return LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Buy.ToString());
		}
	}

	override public void GetCostOfItem(InAppPurchaseCost InAppPurchase, Action<string> lCallback)
	{
		if (lCallback != null)
		{
			lCallback.Invoke(GetCostOfItem(InAppPurchase));
		}
	}

	override protected void PrePreparationUpdate()
	{

	}

	override protected void PostPreparationUpdate()
	{

	}

	override public void PerformPurchase(InAppPurchaseCost InAppPurchase)
	{
		DebugLog("PerformPurchase called for IAP: " + InAppPurchase.GooglePlay);
		// The SDK gets this object's name and the callback method's name, so the result returns to
		// WelsaNoPurchaseCallback.
		MySDKCaller.Billing.Instance.DoBilling(InAppPurchase.GooglePlay, name, "WelsaNoPurchaseCallback");
	}

	void WelsaNoPurchaseCallback(string lResultJson)
	{
		MySDK.MySDKBillingResult lResult = new MySDK.MySDKBillingResult(lResultJson);

		DebugLog("WelsaNoPurchaseCallback called with result: " + lResultJson);

		if (lResult.ResultCode == MySDK.MySDKBillingResult.BILLING_RESULT_SUCCESS)
		{
			// Success reports BillingIndex as the product id, with a fixed locale tag, a zero
			// price and empty receipt fields.
			FirePurchaseSuccessEvent(lResult.BillingIndex, "zh_CN", 0, string.Empty, string.Empty);
		}
		else
		{
			FirePurchaseFailureEvent();
		}
	}

	private static void DebugLog(string lLog)
	{
	}

	private static void DebugLogWarning(string lLog)
	{
	}

	private static void DebugLogError(string lLog)
	{
	}
}
