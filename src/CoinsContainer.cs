/*
 * Supplies the coins setting key to the base display and opens the mini shop popup when more coins
 * are requested.
 */
using UnityEngine;

public class CoinsContainer : CurrencyContainerBase
{
    protected override string m_CurrencyName
    {
        get { return "Currency_Coins"; }
    }

    public override void AddCoinsCallback()
    {
        ShopBaseSingleton<MiniShopPopup>.Instance.ShowMenu();
    }
}
