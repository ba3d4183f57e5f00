using FuzzNetClient.Store.Core;
using UnityEngine;

/// <summary>
/// Buys store items with real money through the device's store (the platform on this object) and hands each
/// purchase that goes through to InAppPurchaseRewardManager.
/// </summary>
public class InAppPurchaseManager : SingletonMonoBehaviour<InAppPurchaseManager>
{
    public GenericInAppPurchasePlatform Platform;

    public override void Awake()
    {
        base.Awake();
        if (Platform == null) Platform = GetComponent<GenericInAppPurchasePlatform>() ?? gameObject.AddComponent<GenericInAppPurchasePlatform>();
        Platform.OnPurchaseSuccess += (productId, currency, price, receipt, signature) =>
        {
            UI.Instance.DisplayWaitPanelWithCancelButton(false);
            InAppPurchaseRewardManager.Instance.RedeemPurchase(productId);
        };
        Platform.OnPurchaseFailure += () => UI.Instance.DisplayWaitPanelWithCancelButton(false);
    }

    public void PerformPurchase(InAppPurchaseCost cost)
    {
        Platform.PerformPurchase(cost);
    }

    public void Prepare(StoreFront[] storeFronts)
    {
        Platform.Prepare(storeFronts);
    }

    /// <summary>
    /// The price the device's store shows for the cost, handed to the callback.
    /// </summary>
    public void GetCostOfItem(InAppPurchaseCost cost, System.Action<string> callback)
    {
        Platform.GetCostOfItem(cost, callback);
    }
}
