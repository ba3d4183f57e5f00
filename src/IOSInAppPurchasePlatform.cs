using UnityEngine;
using SelnoRelClient;
using SelnoRelClient.Store.Core;
using SelnoRelClient.Store.Patchers;
using SelnoRelClient.SimpleIAP.SimpleVerification;
using SelnoRelClient.MiniJSON;

public class IOSInAppPurchasePlatform : GenericInAppPurchasePlatform
{
	override public bool MatchesProductId(string productId, InAppPurchaseCost inAppPurchaseCost)
	{
		return productId == inAppPurchaseCost.iOS;
	}
}
