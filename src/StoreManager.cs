using FuzzNetClient.Store.Core;

/// <summary>
/// The store's storefronts and their items, as the server last sent them.
/// </summary>
public class StoreManager : SingletonMonoBehaviour<StoreManager>
{
    public StoreFront[] StoreFronts = new StoreFront[0];

    /// <summary>
    /// The item the reward points at, or null.
    /// </summary>
    public StoreItem FindItemFromReference(ItemReferenceReward reference)
    {
        if (reference == null) return null;
        foreach (var storeFront in StoreFronts)
        {
            foreach (var item in storeFront.Items)
            {
                if (item.ItemId == reference.ItemId) return item;
            }
        }
        return null;
    }
}
