using UnityEngine;

public class InterstitialBuletinPanel : UISingletonScreen<InterstitialBuletinPanel>, IMessage
{
	public static void CreateMessage()
	{
		SingletonMonoBehaviour<MessageManager>.Instance.CreateMessage( "Interstitial" );
	} // CreateMessage
	
	protected override string m_ScreenName { get { return "MenuInterstitial"; } } 

	public override void ShowMenu()
	{
		base.ShowMenu();

		MoonBug.Log( "[Adverts] Interstitial  display message activated. triggering interstitial if we have one!", false );
		// The menu is hidden right after, whether or not an advert was shown.
		if( SingletonMonoBehaviour<HugoAdverts>.Instance.IsAdSectorAvailable( HugoAdverts.AdSector.INTERSTITIAL ) )
		{
			SingletonMonoBehaviour<HugoAdverts>.Instance.DisplayAdvert( HugoAdverts.AdSector.INTERSTITIAL, null );
		}

		HideMenu();
	}

	public void MessageSetup(MessageManager.MessageData pMsg) {}
	
	public bool ReadyToDisplayMessage()
	{
		//On bad init scenario, never show
		bool lIsTutorialComplete = UISingletonScreen<PurchaseTutorial>.Instance != null && UISingletonScreen<PurchaseTutorial>.Instance.IsTutorialComplete();		
		int lRunCount = PlayerPrefs.GetInt( "APP_RUN_COUNT" );
		
		// Shows only if an interstitial is available and either the tutorial is done or this is
		// the first run.
		return SingletonMonoBehaviour<HugoAdverts>.Instance.IsAdSectorAvailable( HugoAdverts.AdSector.INTERSTITIAL ) && ( lIsTutorialComplete || lRunCount <= 1 ) ;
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
