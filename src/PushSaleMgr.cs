using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using FuzzNetClient;
using bul = FuzzNetClient.HugoTrollRace2.GameBulletins;

/// <summary>
/// This manager is used to manage the current active push sale, and facilitates keeping state on 
/// wether or not a user has been notified that a push sale has triggered.
/// 
/// This manager will catch push sale bulletins and create a push sale message in
/// the MessageManager. This is where you can filter the bulletins depending on your desired criteria.
/// </summary>
public class PushSaleMgr : SingletonMonoBehaviour<PushSaleMgr>
{
	public bul.PushSalesBulletin activeSale { get; private set; }

	private string lastSeenIdentifier;

    public void Start()
	{
		//check for previous sale info that we have not seen.
		User.Instance.GetSetting("PushSale LastSeen", out lastSeenIdentifier);

		string saleData;
		// Restores the last stored sale at start-up as the active sale, and shows it again if it has
		// not been marked seen and has not expired.
		if (User.Instance.GetSetting("PushSale", out saleData))
		{
			bul.PushSalesBulletin sale = new bul.PushSalesBulletin();
			sale.Deserialise(Json.Deserialize(saleData) as Dictionary<string, object>);
			activeSale = sale;

            //if this is a sale we have not see before AND it's not expired, let us know about it!
            if (lastSeenIdentifier != sale.Identifier && sale.EndTimestamp > FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow)) {
                MessageManager.Instance.CreateMessage("PushSale", sale);
            }
		}
	}

	/// <summary>
	/// Ignores a repeat of the active sale or an already-ended one. Otherwise it stores the sale so
	/// it survives a restart, and raises the popup message.
	/// </summary>
	public void OnBulletin(bul.PushSalesBulletin sale)
	{
		//if this sale is the same as the one we already have, don't do anything.
		if (activeSale != null && activeSale.Identifier == sale.Identifier)
			return;

		//don't do anything if the sale has ended
		if (sale.EndTimestamp <= FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow))
			return;

		activeSale = sale;

		User.Instance.SetSetting("PushSale", sale.Serialise());

		MessageManager.Instance.CreateMessage("PushSale", sale);	// Create the message that will show the UI
    }

	/// <summary>
	/// activeSale must be set first, or this throws. The stored identifier stops the same sale
	/// being shown again at the next start.
	/// </summary>
	public void MarkAsSeen()
	{
		lastSeenIdentifier = activeSale.Identifier;
        User.Instance.SetSetting("PushSale LastSeen", activeSale.Identifier);
	}

	[Multiline]	// Renders the editor taller than usual for input
	[SerializeField]	// Makes this private variable visible in the inspector
	private string debugSalesBulletin;

	[ContextMenu("Execute Debug Bulletin")]
	public void ExecuteDebugBulletin()
	{
		TriggerDebugBulletin(debugSalesBulletin, 3, false);
	}

	// Passes in JSON that has already been crafted in Sales Scheduler, then modifies it to last for the specified time
	private void TriggerDebugBulletin(string pJSON, float pExpiryMinutes, bool randomId)
	{
		// Prepare message
		bul.PushSalesBulletin messageContents = (bul.PushSalesBulletin)FuzzNetClient.FuzzNetClientTools.ConvertObject(
			(Dictionary<string, object>)MiniJSON.Json.Deserialize(pJSON));

		// Switched to a random Identifier in order to test weekly sales with, as it was caching previously shown sales messages.
		messageContents.Identifier = "Test Bulletin:" + (randomId ? Random.Range(0, int.MaxValue).ToString() : "0");
		messageContents.StartTimestamp = 0;
		// Epoch values are in milliseconds, so 3 minutes adds 3 * 60 * 1000 = 180000.
		messageContents.EndTimestamp = FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow) + (long)(pExpiryMinutes * 60.0f * 1000.0f);
		messageContents.TimeWindow = 0;

		Debug.Log("[PushSalePopup] Triggering debug sale");
		BulletinManager.Instance.HandleBulletins (new FuzzNetClient.Bulletin.Core.Bulletin[] {(FuzzNetClient.Bulletin.Core.Bulletin)messageContents});
	}
}
