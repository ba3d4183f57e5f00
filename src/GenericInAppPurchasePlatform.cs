using System;
using FuzzNetClient.Store.Core;
using UnityEngine;

/// <summary>
/// A device's store for in-app purchases. This base has no store behind it: it is ready at once, knows no prices
/// and can sell nothing. Each platform overrides what its store does, and reports through the events below.
/// </summary>
public class GenericInAppPurchasePlatform : MonoBehaviour
{
    public event Action OnPreparationComplete;
    /// <summary>
    /// Product id, currency, price, receipt and signature of a purchase that went through.
    /// </summary>
    public event Action<string, string, double, string, string> OnPurchaseSuccess;
    public event Action OnPurchaseFailure;

    public bool preparationIsComplete { get; protected set; }

    public virtual bool MatchesProductId(string productId, InAppPurchaseCost inAppPurchaseCost)
    {
        return false;
    }

    public virtual bool CanMakePurchases()
    {
        return false;
    }

    public virtual void Prepare(StoreFront[] StoreFronts)
    {
        Prepare(new InAppPurchaseCost[0]);
    }

    public virtual void Prepare(InAppPurchaseCost[] inAppPurchaseCosts)
    {
        FirePreparationCompleteEvent();
    }

    /// <summary>
    /// The price to show, or an empty string when the store has none.
    /// </summary>
    public virtual string GetCostOfItem(InAppPurchaseCost InAppPurchase)
    {
        return string.Empty;
    }

    public virtual void GetCostOfItem(InAppPurchaseCost InAppPurchase, Action<string> lCallback)
    {
        if (lCallback != null) lCallback(GetCostOfItem(InAppPurchase));
    }

    public virtual void PerformPurchase(InAppPurchaseCost InAppPurchase)
    {
        FirePurchaseFailureEvent();
    }

    protected virtual void PrePreparationUpdate()
    {
    }

    protected virtual void PostPreparationUpdate()
    {
    }

    private void Update()
    {
        if (preparationIsComplete) PostPreparationUpdate();
        else PrePreparationUpdate();
    }

    protected void FirePreparationCompleteEvent()
    {
        preparationIsComplete = true;
        if (OnPreparationComplete != null) OnPreparationComplete();
    }

    protected void FirePurchaseSuccessEvent(string productId, string currency, double price, string receipt)
    {
        FirePurchaseSuccessEvent(productId, currency, price, receipt, string.Empty);
    }

    protected void FirePurchaseSuccessEvent(string productId, string currency, double price, string receipt, string signature)
    {
        if (OnPurchaseSuccess != null) OnPurchaseSuccess(productId, currency, price, receipt, signature);
    }

    protected void FirePurchaseFailureEvent()
    {
        if (OnPurchaseFailure != null) OnPurchaseFailure();
    }
}
