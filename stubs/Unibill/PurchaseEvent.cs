// Stand-in for the Unibill billing plug-in, which can't be had here: written from the game's calls. There is no
// device store here: the products register without prices, the biller reports that it started with a biller
// error, a purchase of a product not registered fails, and every other purchase is cancelled, unless a test calls
// AcceptNextPurchase first.
using System;
using System.Collections.Generic;

namespace Unibill
{
	public class ProductDefinition
	{
		public string Id;
		public PurchaseType Type;

		public ProductDefinition(string id, PurchaseType type)
		{
			Id = id;
			Type = type;
		}
	}
}

public enum UnibillState
{
	SUCCESS,
	INITIALISED_WITH_BILLER_ERROR,
	CRITICAL_ERROR
}

public class PurchasableItem
{
	public string Id;
	public string localizedPriceString = string.Empty;
	public string isoCurrencySymbol = string.Empty;
	public decimal priceInLocalCurrency;
}

public class PurchaseEvent
{
	public PurchasableItem PurchasedItem;
	public string Receipt;
}

public static class Unibiller
{
	static string s_NextReceipt;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;

	public static bool Initialised { get; private set; }
	public static PurchasableItem[] AllPurchasableItems { get; private set; } = new PurchasableItem[0];

	public static void Initialise(List<Unibill.ProductDefinition> products)
	{
		AllPurchasableItems = products.ConvertAll(p => new PurchasableItem { Id = p.Id }).ToArray();
		Initialised = true;
		if (onBillerReady != null)
			onBillerReady(UnibillState.INITIALISED_WITH_BILLER_ERROR);
	}

	// For a test: the next purchase goes through, with this receipt.
	public static void AcceptNextPurchase(string receipt) { s_NextReceipt = receipt; }

	public static void initiatePurchase(string productId, string developerPayload)
	{
		PurchasableItem item = Array.Find(AllPurchasableItems, i => i.Id == productId);
		string receipt = s_NextReceipt;
		s_NextReceipt = null;
		if (item == null)
		{
			if (onPurchaseFailed != null)
				onPurchaseFailed(new PurchasableItem { Id = productId });
		}
		else if (receipt == null)
		{
			if (onPurchaseCancelled != null)
				onPurchaseCancelled(item);
		}
		else if (onPurchaseCompleteEvent != null)
			onPurchaseCompleteEvent(new PurchaseEvent { PurchasedItem = item, Receipt = receipt });
	}
}
