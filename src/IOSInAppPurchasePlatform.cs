/*
 * Gives the generic purchase platform its iOS rule: a product id matches a cost entry only when it
 * equals that entry's iOS id.
 */
using UnityEngine;
using FuzzNetClient;
using FuzzNetClient.Store.Core;
using FuzzNetClient.Store.Patchers;
using FuzzNetClient.SimpleIAP.SimpleVerification;
using MiniJSON;

public class IOSInAppPurchasePlatform : GenericInAppPurchasePlatform
{
	override public bool MatchesProductId(string productId, InAppPurchaseCost inAppPurchaseCost)
	{
		return productId == inAppPurchaseCost.iOS;
	}
}
