/*
 * Shows a price or reward on a UI widget as a text label plus an optional icon: a coin, gem or
 * named sprite, a dice object, or a separate store-price label. Set hides every display first and
 * then enables only the ones for the given type, so a reused widget never keeps a stale icon.
 * SetFromItem reads the first cost of a store item and calls Set, either at once or, for in-app
 * purchases, from the callback once the store price string arrives. HasReceivedCosts is false from
 * the start of SetFromItem until Set runs.
 */
using System;
using UnityEngine;
using FuzzNetClient.Store.Core;
using FuzzNetClient.HugoTrollRace2.StoreItems;

public class PriceRewardLabel : MonoBehaviour
{
	public enum PriceRewardType
	{
		Coins = 0,
		Gems,
		IAP,
		GreenDice,
		Other,
	}

	[Header ("-= Images =-")]
	[SerializeField] private UISprite	m_Sprite;
	[SerializeField] private GameObject 	m_Dice;

	[Header ("-= Labels =-")]
	[SerializeField] private UILabel		m_SoftCurrencyCostLabel;
	[SerializeField] private UILabel		m_IAPLabel;

	/// <summary>
	/// True once Set has run; SetFromItem clears it, so for an in-app cost it stays false until the
	/// price callback fires.
	/// </summary>
	public bool HasReceivedCosts = false;

	public void Set(string lValue, PriceRewardType lType, string lSpriteValue = null)
	{
		// turn off all pricer displays
		if (m_IAPLabel != null) 
		{ 
			m_IAPLabel.gameObject.SetActive(false); 
		}

		if (m_Sprite != null) 
		{ 
			m_Sprite.gameObject.SetActive(false); 
		}

		if (m_Dice != null) 
		{ 
			m_Dice.gameObject.SetActive(false); 
		}

		if (m_SoftCurrencyCostLabel != null) 
		{ 
			m_SoftCurrencyCostLabel.gameObject.SetActive(false); 
		}
		
		// switch to the correct pricer display
		switch (lType)
		{
			case PriceRewardType.IAP:
			{
				// With no dedicated store-price label, the soft-currency label shows the price
				// instead.
				if (m_IAPLabel != null)
				{
					m_IAPLabel.gameObject.SetActive(true);
					m_IAPLabel.text = lValue;
				}
				else if (m_SoftCurrencyCostLabel != null)
				{
					m_SoftCurrencyCostLabel.gameObject.SetActive(true);
					m_SoftCurrencyCostLabel.text = lValue;
				}
				break;
			}
			case PriceRewardType.Coins:
			case PriceRewardType.Gems:
			case PriceRewardType.Other:
			{
				if (m_Sprite != null)
				{
					m_Sprite.gameObject.SetActive(true);
					// Other always takes the given sprite name, even when it is null; Coins and
					// Gems use it only when one is given, and otherwise fall back to the stock
					// icon.
					if (lType == PriceRewardType.Other || !String.IsNullOrEmpty(lSpriteValue))
					{
						UI.Instance.SetSprite(m_Sprite, lSpriteValue);
					}
					else
					{
						UI.Instance.SetSprite(m_Sprite, lType == PriceRewardType.Gems ? "Icon_Graphic_Gem" : "Icon_Graphic_Coin");
					}
				}
				if (m_SoftCurrencyCostLabel != null) 
				{ 
					m_SoftCurrencyCostLabel.gameObject.SetActive(true);
					m_SoftCurrencyCostLabel.text = lValue;
				}
				break;
			}
			case PriceRewardType.GreenDice:
			{
				if (m_Dice != null) 
				{ 
					m_Dice.SetActive(true);
				}
				if (m_SoftCurrencyCostLabel != null) 
				{ 
					m_SoftCurrencyCostLabel.gameObject.SetActive(true);
					m_SoftCurrencyCostLabel.text = lValue;
				}
				break;
			}
		}

		HasReceivedCosts = true;
	}

	public void SetFromItem(StoreItem lStoreItem)
	{
		HasReceivedCosts = false;		
		
		// Only the first cost decides the display; a cost of any type not checked here leaves the
		// displays as they were and HasReceivedCosts false.
		if (lStoreItem.Costs[0] is InAppPurchaseCost)
		{
			InAppPurchaseManager.Instance.GetCostOfItem(lStoreItem.Costs[0] as InAppPurchaseCost, delegate(string lCostString)
         {
				// An empty reply or the text ERROR shows the localised Buy text in place of a
				// price.
				if (string.IsNullOrEmpty(lCostString) || lCostString.Equals("ERROR"))
				{
					Set(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Buy.ToString()), PriceRewardType.IAP);
				}
				else
				{
					Set(lCostString, PriceRewardType.IAP);
				}
			});
		} 
		else if (lStoreItem.Costs[0] is GemPackage)
		{
			// For example, a gem package of 50 shows "50" beside the gem icon.
			Set((lStoreItem.Costs[0] as GemPackage).Gems.ToString(), PriceRewardType.Gems);
		} 
		else if (lStoreItem.Costs[0] is CoinPackage)
		{
			Set((lStoreItem.Costs[0] as CoinPackage).Coins.ToString(), PriceRewardType.Coins);
		} 
		else if (lStoreItem.Costs[0] is TokenPackage)
		{
			Set((lStoreItem.Costs[0] as TokenPackage).Tokens.ToString(), PriceRewardType.Other, CharacterManager.Instance.TokenGraphicName);
		}
	}
}
