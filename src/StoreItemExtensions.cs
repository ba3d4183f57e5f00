/*
 * Helpers that read store items: their rewards, character links, device performance tags, and the
 * sprite, texture and locale names derived from item names. Character lookups match
 * ObjectTagRewardPackage tags against CharacterManager's name list. GetCharacters also follows
 * ItemReferenceReward entries into the referenced items, and GetRandomCharacter builds on that
 * list. Name helpers build resource names from the item's Name, depending on whether it starts
 * with "Skateboard", contains underscores or is paid through InAppPurchaseCost.
 */
using System;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Serviceside;
using FuzzNetClient.Store.Core;
using FuzzNetClient.Store;
using FuzzNetClient.HugoTrollRace2.StoreItems;

public static class StoreItemExtensions
{
	/// <summary>
	/// Swaps a derived base icon name for its graphic variant. Names not listed pass through
	/// GetSpriteName unchanged.
	/// </summary>
	private static Dictionary<string, string> m_IconMapping = new Dictionary<string, string>
	{
		{
			"Icon_DoubleCoins",
			"Icon_Graphic_DoubleCoins"
		},

		{
			"Icon_StarterPack",
			"Icon_Graphic_StarterPack"
		},

		{
			"Icon_CelebrityPack",
			"Icon_Graphic_CelebrityPack"
		},
		
		{
			"Icon_StarPack",
			"Icon_Graphic_StarPack"
		},

		{
			"Icon_SuperstarPack",
			"Icon_Graphic_SuperstarPack"
		},

		{
			"Icon_SuperstarSkaterPack",
			"Icon_Graphic_SuperstarSkaterPack"
		},
		
		{
			"Icon_ScoreBoost",
			"Icon_Graphic_ScoreBoost"
		},

		{
			"Icon_Skateboard",
			"Icon_Graphic_Skateboard"
		},

		{
			"Icon_BoostStart",
			"Icon_Graphic_BoostStart"
		},

		{
			"Icon_MysteryBox",
			"Icon_Graphic_MysteryBox"
		},

		{
			"Icon_Rocket",
			"Icon_Graphic_Rocket"
		},

		{
			"Icon_Magnet",
			"Icon_Graphic_Magnet"
		},

		{
			"Icon_ScoreMultiplier",
			"Icon_Graphic_ScoreMultiplier"
		},

		{
			"Icon_CoinMultiplier",
			"Icon_Graphic_CoinMultiplier"
		},

		{
			"Icon_CoinBag",
			"Icon_Graphic_CoinBag"
		},

		{
			"Icon_DoubleJump",
			"Icon_Graphic_DoubleJump"
		}
	};

	public static bool CheckCharacter(this StoreItem pStoreItem, string pCharacter)
	{
		// An item with no rewards, or a query with no character, counts as a match.
		if (pStoreItem.Rewards == null || pStoreItem.Rewards.Length == 0 || string.IsNullOrEmpty(pCharacter))
		{
			return true;
		}

		for (int i = 0; i < pStoreItem.Rewards.Length; i++)
		{
			if (pStoreItem.Rewards[i] is ObjectTagRewardPackage && (pStoreItem.Rewards[i] as ObjectTagRewardPackage).Tag == pCharacter)
			{
				return true;
			}
		}

		return false;
	}

	public static eAvatar[] GetCharacters(this StoreItem pStoreItem)
	{
		List<eAvatar> result = new List<eAvatar>();
		pStoreItem.GetCharacters(ref result);
		return result.ToArray();
	}

	/// <summary>
	/// Collects characters into the caller's list without duplicates, recursing into items named by
	/// ItemReferenceReward entries.
	/// </summary>
	public static void GetCharacters(this StoreItem pStoreItem, ref List<eAvatar> avatars)
	{
		for (int i = 0; i < pStoreItem.Rewards.Length; i++)
		{
			ObjectTagRewardPackage objectTagRewardPackage = pStoreItem.Rewards[i] as ObjectTagRewardPackage;
			if (objectTagRewardPackage != null)
			{
				int characterIndex = Array.IndexOf(CharacterManager.Instance.CharacterNames, objectTagRewardPackage.Tag);
				eAvatar avatar;
				if (CharacterManager.Instance.TryConvertToAvatar(characterIndex, out avatar) && !avatars.Contains(avatar))
				{
					avatars.Add(avatar);
				}
			}

			ItemReferenceReward itemReferenceReward = pStoreItem.Rewards[i] as ItemReferenceReward;
			if (itemReferenceReward != null)
			{
				StoreItem storeItem = StoreManager.Instance.FindItemFromReference(itemReferenceReward);
				if (storeItem != null)
				{
					GetCharacters(storeItem, ref avatars);
				}
			}
		}
	}

	public static eAvatar? GetRandomCharacter(this StoreItem pStoreItem, bool pIncludeLocked)
	{
		List<eAvatar> list = new List<eAvatar>();
		GetCharacters(pStoreItem, ref list);
		// After the list's Shuffle call, the first character that is enabled, and also unlocked
		// unless pIncludeLocked is set, is returned. If none qualifies, the result is null.
		list.Shuffle();
		for (int i = 0; i < list.Count; i++)
		{
			if (!CharacterManager.Instance.IsCharacterEnabled((int)list[i]))
			{
				continue;
			}
			// When pIncludeLocked is false, characters that are not unlocked are skipped.
			if (!pIncludeLocked && !CharacterManager.Instance.IsCharacterUnlocked((int)list[i]))
			{
				continue;
			}
			return list[i];
		}
		return null;
	}

	public static bool CheckPerformance(this StoreItem pStoreItem)
	{
		if (pStoreItem.Rewards == null || pStoreItem.Rewards.Length == 0)
		{
			return true;
		}
		// The first reward whose tag is Low, Medium or High decides the result. Other tags are
		// skipped, and an item without such a tag passes.
		for (int i = 0; i < pStoreItem.Rewards.Length; i++)
		{
			if (pStoreItem.Rewards[i] is ObjectTagRewardPackage)
			{
				switch ((pStoreItem.Rewards[i] as ObjectTagRewardPackage).Tag)
				{
				case "Low":
					// A "Low" item passes at MEDIUM or above in the enum's order. "Medium" passes
					// at LOW or at HIGH and above. "High" passes only at HIGH.
					if (PerformanceDetector.Instance.performanceLevel >= PerformanceDetector.PerformanceLevel.MEDIUM)
					{
						return true;
					}
					return false;
				case "Medium":
					if (PerformanceDetector.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.LOW || PerformanceDetector.Instance.performanceLevel >= PerformanceDetector.PerformanceLevel.HIGH)
					{
						return true;
					}
					return false;
				case "High":
					if (PerformanceDetector.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.HIGH)
					{
						return true;
					}
					return false;
				}
			}
		}
		return true;
	}

	public static bool HasKnownCharacters(this StoreItem pStoreItem)
	{
		// Unlike GetCharacters, only direct tag rewards are checked here, and referenced items are
		// not followed.
		for (int i = 0; i < pStoreItem.Rewards.Length; i++)
		{
			ObjectTagRewardPackage objectTagRewardPackage = pStoreItem.Rewards[i] as ObjectTagRewardPackage;
			if (objectTagRewardPackage != null)
			{
				int characterIndex = Array.IndexOf(CharacterManager.Instance.CharacterNames, objectTagRewardPackage.Tag);
				if (characterIndex != -1)
				{
					return true;
				}
			}
		}
		return false;
	}

	public static string GetGenericItemSpriteName(this StoreItem pStoreItem)
	{
		return "Icon_" + pStoreItem.Name;
	}

	public static string GetClothingItemTexturePath(this StoreItem pStoreItem, int pCharacterIndex)
	{
		// Skateboards share one thumbnail folder. Other items resolve per character, for example
		// "Characters/<name at pCharacterIndex>/Thumbnails/Hat_01".
		if (pStoreItem.Name.StartsWith("Skateboard"))
		{
			return "Thumbnails/" + pStoreItem.Name;
		}
		return string.Format("Characters/{0}/Thumbnails/{1}", CharacterManager.Instance.CharacterNames[pCharacterIndex], pStoreItem.Name);
	}

	public static string GetLocaleId(this StoreItem pStoreItem)
	{
		return GetLocalisedId(pStoreItem.Name);
	}

	public static string GetLocalisedId(string lStoreItemName)
	{
		if (lStoreItemName.StartsWith("Skateboard")) return lStoreItemName;
		
		// Names other than skateboards must contain an underscore. The part before the last one is
		// kept, so "Hat_Red_02" gives "Hat_Red".
		return lStoreItemName.Substring(0, lStoreItemName.LastIndexOf("_"));
	}

	public static string GetSpriteName(this StoreItem lStoreItem)
	{
		string spriteName = string.Empty;
		if (lStoreItem.Name.Equals("IAP_FreeChinaCoins"))
		{
			spriteName = string.Format("Icon_{0}", "coins_stack");
		}
		else
		{
			bool isInAppPurchase = lStoreItem.Costs != null && lStoreItem.Costs.Length > 0 && lStoreItem.Costs[0] is InAppPurchaseCost;	
		
			// Non-IAP names keep only the text before the first underscore. "Magnet_03" becomes
			// "Icon_Magnet", which the table then maps to "Icon_Graphic_Magnet". IAP items keep
			// the full name.
			if(!isInAppPurchase && lStoreItem.Name.Contains("_"))
			{
				spriteName = string.Format("Icon_{0}", lStoreItem.Name.Split('_') [0]);	
			}
			else
			{
				spriteName = string.Format("Icon_{0}", lStoreItem.Name);	
			}			
		}
		
		if(m_IconMapping.ContainsKey(spriteName))
		{
			spriteName = m_IconMapping[spriteName];
		}
		
		return spriteName;
	}
}
