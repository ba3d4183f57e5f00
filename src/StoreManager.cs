using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Core;

/// <summary>
/// The store's storefronts and their items, as the server last sent them, and the granting of what an item gives.
/// </summary>
public class StoreManager : SingletonMonoBehaviour<StoreManager>
{
    public StoreFront[] StoreFronts = new StoreFront[0];

    /// <summary>
    /// The item the reward points at, or null.
    /// </summary>
    public StoreItem FindItemFromReference(ItemReferenceReward reference)
    {
        return reference == null ? null : FindItem(item => item.ItemId == reference.ItemId);
    }

    /// <summary>
    /// Raised when a purchase that did not finish at once, bought with real money, has gone through.
    /// </summary>
    public event System.EventHandler<StoreItem> PurchaseComplete;

    private System.Action m_RetryPurchase;

    public StoreItem FindItemName(string name)
    {
        return FindItem(item => item.Name == name);
    }

    public StoreItem FindItemName(string storeFrontName, string name)
    {
        var storeFront = FindStoreFront(storeFrontName);
        return storeFront == null ? null : System.Array.Find(storeFront.Items, item => item.Name == name);
    }

    public StoreFront FindStoreFront(string storeFrontName)
    {
        return System.Array.Find(StoreFronts, storeFront => storeFront.Name == storeFrontName);
    }

    /// <summary>
    /// Owns the item and the items it refers to.
    /// </summary>
    public void MarkAsPurchased(StoreItem item)
    {
        User.Instance.Purchase(item.ItemId);
        foreach (var reward in item.Rewards)
        {
            if (reward is ItemReferenceReward) User.Instance.Purchase(((ItemReferenceReward)reward).ItemId);
        }
    }

    /// <summary>
    /// Buys the item with its first cost. Coins, gems or the current character's tokens are taken at once and the
    /// item given: true. Real money goes through the device's store, and PurchaseComplete follows if it is paid:
    /// false. Without enough of them the mini shop opens, and retry is called once the player has bought some: false.
    /// </summary>
    public bool Purchase(StoreItem item, System.Action retry)
    {
        Package cost = item.Costs.Length > 0 ? item.Costs[0] : null;
        if (cost is InAppPurchaseCost)
        {
            UI.Instance.DisplayWaitPanelWithCancelButton(true);
            InAppPurchaseManager.Instance.PerformPurchase((InAppPurchaseCost)cost);
            return false;
        }
        string currency = cost is GemPackage ? "Currency_Gems" : cost is TokenPackage ? "Tokens_" + CharacterManager.Instance.CharacterName : "Currency_Coins";
        int price = cost is GemPackage ? ((GemPackage)cost).Gems : cost is CoinPackage ? ((CoinPackage)cost).Coins : cost is TokenPackage ? ((TokenPackage)cost).Tokens : 0;
        int owned;
        User.Instance.GetSetting(currency, out owned);
        if (owned < price)
        {
            m_RetryPurchase = retry;
            ShopBaseSingleton<MiniShopPopup>.Instance.ShowMenu();
            return false;
        }
        User.Instance.IncrementSetting(currency, -price);
        ProcessItemRewards(item);
        MarkAsPurchased(item);
        return true;
    }

    private StoreItem FindItem(System.Predicate<StoreItem> match)
    {
        foreach (var storeFront in StoreFronts)
        {
            foreach (var item in storeFront.Items)
            {
                if (match(item)) return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Gives the player what the bought item holds, and owns it.
    /// </summary>
    public void ApplyInAppPurchase(StoreItem item)
    {
        ProcessItemRewards(item);
        User.Instance.Purchase(item.ItemId);
        if (PurchaseComplete != null) PurchaseComplete(this, item);
        System.Action retry = m_RetryPurchase;
        m_RetryPurchase = null;
        if (retry != null) retry();
    }

    /// <summary>
    /// Gives the player what the item holds: coins, gems, tokens of the current character, and the items it
    /// refers to, which they then own.
    /// </summary>
    public void ProcessItemRewards(StoreItem item)
    {
        foreach (var reward in item.Rewards)
        {
            if (reward is CoinPackage) User.Instance.IncrementSetting("Currency_Coins", ((CoinPackage)reward).Coins);
            else if (reward is GemPackage) User.Instance.IncrementSetting("Currency_Gems", ((GemPackage)reward).Gems);
            else if (reward is TokenPackage) User.Instance.IncrementSetting("Tokens_" + CharacterManager.Instance.CharacterName, ((TokenPackage)reward).Tokens);
            else if (reward is ItemReferenceReward) User.Instance.Purchase(((ItemReferenceReward)reward).ItemId);
        }
        UI.Instance.UpdateValues();
    }
}
