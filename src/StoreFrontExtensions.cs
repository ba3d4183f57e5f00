using FuzzNetClient.HugoTrollRace2.StoreItems;
using FuzzNetClient.Store.Xml;
using FuzzNetClient.Store.Core;

/// <summary>
/// Helper extensions to provide easier access to Storefront attributes
/// </summary>
public static class StoreFrontExtensions
{
    /// <summary>
    /// Get is StoreFront is clothing
    /// </summary>
    /// <param name="pStoreFront"></param>
    /// <returns></returns>
    public static bool IsClothing( this StoreFront pStoreFront )
    {
        // Only these storefront names count as clothing; every other name, including a differently
        // cased one, gives false.
        switch( pStoreFront.Name )
        {
            case "Gear":
            case "Skateboard":
            case "Headgear":
                return true;

            default:
                return false;
        }
    }
}
