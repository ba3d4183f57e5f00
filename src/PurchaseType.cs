/// <summary>
/// Whether a product bought with real money can be bought again (Consumable) or is owned for good.
/// </summary>
public enum PurchaseType
{
    Consumable,
    NonConsumable
}
