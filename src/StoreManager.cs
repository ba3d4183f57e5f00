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

    public StoreItem FindItemName(string name)
    {
        return FindItem(item => item.Name == name);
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
