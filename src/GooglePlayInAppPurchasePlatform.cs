/*
 * Adapts store in-app purchases to Unibill on Google Play. Prepare collects the InAppPurchaseCost
 * entries, registers each by its GooglePlay id and initialises Unibiller. Once the biller reports
 * ready, it hooks the purchase events and fires preparation complete. The server verifies each
 * completed purchase's receipt before success or failure is fired. PerformPurchase starts a
 * purchase only when preparationIsComplete is true.
 */
using UnityEngine;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Store.Core;
using FuzzNetClient.SimpleIAP.SimpleVerification;
using MiniJSON;
using System;

public class GooglePlayInAppPurchasePlatform : GenericInAppPurchasePlatform
{
	/// <summary>
	/// Kept so that repeated Prepare calls reuse one delegate; removing it before adding it keeps
	/// Unibiller subscribed only once.
	/// </summary>
	System.Action<UnibillState> m_onBillerReady;
	System.Action<PurchaseEvent> m_onPurchaseCompleteEvent;

	override public bool MatchesProductId(string productId, InAppPurchaseCost inAppPurchaseCost)
	{
		return productId == inAppPurchaseCost.GooglePlay;
	}

	override public bool CanMakePurchases()
	{
		return Unibiller.Initialised;
	}

	override public void Prepare(StoreFront[] StoreFronts)
	{
		var puchases = new List<InAppPurchaseCost>();
		for (int i = 0; i < StoreFronts.Length; ++i)
		{
			for (int j = 0; j < StoreFronts[i].Items.Length; ++j)
			{
				for (int k = 0; k < StoreFronts[i].Items[j].Costs.Length; ++k)
				{
					// Costs of other kinds are skipped, so only InAppPurchaseCost entries reach
					// Unibill.
					var purchase = StoreFronts[i].Items[j].Costs[k] as InAppPurchaseCost;
					if (purchase != null)
					{
						puchases.Add(purchase);
					}
				}
			}
		}

		Prepare(puchases.ToArray());
	}

	override public void Prepare(InAppPurchaseCost[] inAppPurchaseCosts)
	{
		preparationIsComplete = false;

		Debug.Log("[InAppPurchase] Starting to populate PurchasableItems list for Unibill");
		var purchaseableItems = new List<Unibill.ProductDefinition>();

		for (int i = 0; i < inAppPurchaseCosts.Length; ++i)
		{
			// Products are keyed by the GooglePlay field, the same id that MatchesProductId,
			// GetCostOfItem and PerformPurchase use.
			var p = new Unibill.ProductDefinition(inAppPurchaseCosts[i].GooglePlay, inAppPurchaseCosts[i].IsNonConsumable ? PurchaseType.NonConsumable : PurchaseType.Consumable);
			purchaseableItems.Add(p);
		}

		m_onBillerReady = m_onBillerReady ?? (state => {
			// Initialising with a biller error is also treated as ready.
			if (state == UnibillState.SUCCESS || state == UnibillState.INITIALISED_WITH_BILLER_ERROR)
			{
				Debug.Log("[InAppPurchase] Unibill succesfully started " + (state == UnibillState.INITIALISED_WITH_BILLER_ERROR ? "with errors" : "without errors"));

				m_onPurchaseCompleteEvent = m_onPurchaseCompleteEvent ?? (e =>
				{
					// The receipt travels as Base64 of its UTF-8 bytes, and the same string is
					// handed on with the success event.
					string receipt = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(e.Receipt));
					var verifyRequest = new VerifyGooglePlayReceipt(receipt);
					verifyRequest.fuzznetRequestCompleteCallback = (FuzzNetRequest req) =>
					{
						if (req.fuzznetError != null)
						{
							// Because the request is sent with networkErrorAsFuzzNetError, an
							// unreachable server shows up here as a network access error, and the
							// purchase is still reported as a success. Any other error counts as a
							// failure.
							if (req.fuzznetError is FuzzNetClient.FuzznetNetworkAccessError)
							{
								Debug.Log("[InAppPurchase] Unable to reach server for Google verification, giving benefit of the doubt.");
								FirePurchaseSuccessEvent(e.PurchasedItem.Id, e.PurchasedItem.isoCurrencySymbol, (double)e.PurchasedItem.priceInLocalCurrency, receipt);
							}
							else
							{
								Debug.Log("[InAppPurchase] Google purchase failure - receipt rejected by SelnoRel verification server.");
								FirePurchaseFailureEvent();
							}
						}
						else
						{
							// Success requires the server to confirm both the receipt and its
							// signature.
							if (verifyRequest.IsConfirmedAndProperlySigned == true)
							{
								Debug.Log("[InAppPurchase] Google Receipt verified, is valid, signing also valid.");
								FirePurchaseSuccessEvent(e.PurchasedItem.Id, e.PurchasedItem.isoCurrencySymbol, (double)e.PurchasedItem.priceInLocalCurrency, receipt);
							}
							else
							{
								Debug.Log("[InAppPurchase] Google purchase failure - receipt verification check is not properly signed (or is invalid receipt).");
								FirePurchaseFailureEvent();
							}
						}
					};
					GameController.Instance.fuzzNetter.Send(verifyRequest, new BasicFuzzNetter.Options()
					{
						networkErrorAsFuzzNetError = true,
					});
				});

				Unibiller.onPurchaseCompleteEvent -= m_onPurchaseCompleteEvent;
				Unibiller.onPurchaseCompleteEvent += m_onPurchaseCompleteEvent;

				Unibiller.onPurchaseCancelled += (item) =>
				{
					FirePurchaseFailureEvent();
				};

				Unibiller.onPurchaseFailed += (item) =>
				{
					FirePurchaseFailureEvent();
				};

				FirePreparationCompleteEvent();
			}
			else
			{
				Debug.Log("[InAppPurchase] Unibill failed to initialise, check logs for details. OnPreparationComplete will never be called.");
			}
		});

		Unibiller.onBillerReady -= m_onBillerReady;
		Unibiller.onBillerReady += m_onBillerReady;

		Debug.Log("[InAppPurchase] Initialising Unibiller...");

		Unibiller.Initialise(purchaseableItems);
	}

	override public string GetCostOfItem(InAppPurchaseCost InAppPurchase)
	{
		for (int i = 0; i < Unibiller.AllPurchasableItems.Length; ++i)
		{
			if (Unibiller.AllPurchasableItems[i].Id == InAppPurchase.GooglePlay)
			{
				return Unibiller.AllPurchasableItems[i].localizedPriceString;
			}
		}

		Debug.Log("[InAppPurchase] No such GooglePlay Purchase: '" + InAppPurchase.GooglePlay + "'");
		// An unknown id is logged and returns the literal text ERROR in place of a price.
		return "ERROR";
	}

	override protected void PrePreparationUpdate()
	{

	}

	override protected void PostPreparationUpdate()
	{

	}

	override public void PerformPurchase(InAppPurchaseCost InAppPurchase)
	{
		if (preparationIsComplete)
		{
			Unibiller.initiatePurchase(InAppPurchase.GooglePlay, string.Empty);
		}
		else
		{
			Debug.Log("[InAppPurchase] PerformPurchase called before store is fully prepared.");
		}
	}
}
