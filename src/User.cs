/*
 * User profile that stores a best score and a list of owned item ids in its settings. The owned
 * list is loaded lazily from the "OwnedItems" setting, JSON of the form {"Items":[ids]}, and is
 * then kept in memory. Commits to the base profile are skipped while the game is in the Endless
 * state.
 */
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Serviceside;
using FuzzNetClient.Store.Core;
using MiniJSON;
using UnityEngine;

public class User : UserBase<User>
{
	/// <summary>
	/// Null until a purchase check or purchase first loads it.
	/// </summary>
	private List<int> m_PurchaseList;

	public int BestScore
	{
		get
		{
			int bestScore = 0;
			// Reads through the shared User.Instance rather than this object.
			User.Instance.GetSetting("BestScore", out bestScore);
			return bestScore;
		}
	}

	public List<int> PurchaseList
	{
		get
		{
			return m_PurchaseList;
		}
	}

	public bool CheckPurchase(int lId)
	{
		GetPurchases();
		if (m_PurchaseList.Count > 0 && m_PurchaseList.Find((int item) => { return item == lId; }) != 0)
		{
			return true;
		}
		return false;
	}

	public bool CheckPurchase(string lName)
	{
		GetPurchases();
		StoreItem lItem = StoreManager.Instance.FindItemName(lName);
		if ((lItem != null) && (m_PurchaseList.Count > 0) && m_PurchaseList.Find((int item) => { return item == lItem.ItemId; }) != 0)
		{
			return true;
		}
		return false;
	}

	public bool Purchase(int lId)
	{
		GetPurchases();
		if (!CheckPurchase(lId))
		{
			Dictionary<string, object> ownedItems = new Dictionary<string, object>();
			m_PurchaseList.Add(lId);
			// The whole list is re-serialised and replaces the stored setting on each new
			// purchase.
			ownedItems.Add("Items", m_PurchaseList);
			SetSetting("OwnedItems", Json.Serialize(ownedItems));
		}
		return false;
	}

	private void GetPurchases()
	{
		// Loads only once. Later calls rely on the in-memory list.
		if (this.m_PurchaseList == null)
		{
			string ownedItemsJson = string.Empty;
			if (!GetSetting("OwnedItems", out ownedItemsJson))
			{
				m_PurchaseList = new List<int>();
			}
			else
			{
				Dictionary<string, object> ownedItems = (Dictionary<string, object>)Json.Deserialize(ownedItemsJson);
				List<object> items = (List<object>)ownedItems["Items"];
				m_PurchaseList = new List<int>();
				for (int i = 0; i < items.Count; i++)
				{
					// Each entry goes through ToString and int.Parse, so any numeric type the JSON
					// parser yields becomes an int.
					m_PurchaseList.Add(int.Parse(items[i].ToString()));
				}
			}
		}
	}

	public override void TryCommitChanges()
	{
		if (GameController.Instance.state != GameController.State.Endless)
		{
			base.TryCommitChanges();
		}
	}
}
