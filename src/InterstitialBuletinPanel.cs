/*
 * A queued message screen that shows an interstitial through HugoAdverts when that sector reports
 * available, then hides itself straight away. ReadyToDisplayMessage needs interstitial
 * availability and also either a completed purchase tutorial or a run count of at most one.
 */
using UnityEngine;

public class InterstitialBuletinPanel : UISingletonScreen<InterstitialBuletinPanel>, IMessage
{
	public static void CreateMessage()
	{
		MessageManager.Instance.CreateMessage( "Interstitial" );
	} // CreateMessage
	
	protected override string m_ScreenName { get { return "MenuInterstitial"; } } 

	public override void ShowMenu()
	{
		base.ShowMenu();

		MoonBug.Log( "[Adverts] Interstitial  display message activated. triggering interstitial if we have one!", false );
		if( HugoAdverts.Instance.IsAdSectorAvailable( HugoAdverts.AdSector.INTERSTITIAL ) )
		{
			HugoAdverts.Instance.DisplayAdvert( HugoAdverts.AdSector.INTERSTITIAL, null );
		}

		HideMenu();
	}

	public void MessageSetup(MessageManager.MessageData pMsg) {}
	
	public bool ReadyToDisplayMessage()
	{
		//On bad init scenario, never show
		bool lIsTutorialComplete = PurchaseTutorial.Instance != null && PurchaseTutorial.Instance.IsTutorialComplete();		
		// GetInt returns 0 for a missing key, so a missing count passes the run-count test.
		int lRunCount = PlayerPrefs.GetInt( "APP_RUN_COUNT" );
		
		return HugoAdverts.Instance.IsAdSectorAvailable( HugoAdverts.AdSector.INTERSTITIAL ) && ( lIsTutorialComplete || lRunCount <= 1 ) ;
	}
	public void OnMessageManagerWillShow( ){}

	public void OnTestMessage(out object pMessageData)
	{
		pMessageData = null;
	}

	bool IMessage.IsScreenActive
	{
		get {	return IsScreenActive;	}
	}
}
