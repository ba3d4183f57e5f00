using System;
using System.Collections.Generic;
using FuzzNetClient.Store.Core;

/// <summary>
/// Finds the store item a purchase was for, by its product id, and hands it to RewardRedemptpionHandler.
/// </summary>
public class InAppPurchaseRewardManager : SingletonMonoBehaviour<InAppPurchaseRewardManager>
{
    public event Action<StoreItem> RewardRedemptpionHandler;

    private readonly List<StoreItem> m_Items = new List<StoreItem>();

    /// <summary>
    /// Keeps the items that are bought with real money.
    /// </summary>
    public void Prepare(StoreFront[] storeFronts)
    {
        m_Items.Clear();
        foreach (var storeFront in storeFronts)
        {
            foreach (var item in storeFront.Items)
            {
                if (Array.Exists(item.Costs, c => c is InAppPurchaseCost)) m_Items.Add(item);
            }
        }
    }

    public void RedeemPurchase(string productId)
    {
        GenericInAppPurchasePlatform platform = InAppPurchaseManager.Instance.Platform;
        StoreItem item = m_Items.Find(i => Array.Exists(i.Costs, c => c is InAppPurchaseCost && platform.MatchesProductId(productId, (InAppPurchaseCost)c)));
        if (item == null)
        {
            UnityEngine.Debug.LogError("[InAppPurchase] No store item for product " + productId);
        }
        else if (RewardRedemptpionHandler != null)
        {
            RewardRedemptpionHandler(item);
        }
    }
}
