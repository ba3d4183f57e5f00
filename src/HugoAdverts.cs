/*
 * Wraps the FuzzNet ad manager for the game. Start creates the manager, hooks its static callbacks
 * and starts a coroutine that initialises it once the game's network object and performance
 * detector exist. DisplayAdvert turns an AdSector into a sector name and asks the manager to show
 * it. While the ad runs it keeps isTakeoverAdActive set, and for non-interstitial sectors music is
 * paused by the present callback and resumed by the completion wrapper. The metadata hook can arm
 * a one-shot flag that makes the next interstitial request fail with NotReady.
 */
using UnityEngine;
using System.Collections;
using BrivaRo.Adverts;
using System.Collections.Generic;
using System;

public class HugoAdverts : SingletonMonoBehaviour<HugoAdverts>
{
	/// <summary>
	/// GetSectorName maps each slot to the sector name the manager knows, and any unlisted value
	/// falls back to GeneralInterstitial.
	/// </summary>
	public enum AdSector
	{
		INTERSTITIAL,
		SAVE_ME,
		START_BOOST,
		MENU_OFFERS,
		SKATEBOARD_OFFER,
		WATERFALL,
		DOUBLE_VIDEO,
	} // AdSector

	#region Properties
	public bool isTakeoverAdActive { get; private set; }
	#endregion

	#region Methods
	private void Start()
	{
		isTakeoverAdActive = false;

		_adManager = FuzzNetAdManager.CreateInstance(  FuzzNetAdManager.LoggingMode.Silent );

		FuzzNetAdManager.OnPluginCreated = _OnProviderInit;
		FuzzNetAdManager.CustomMetaDataValidationMethod = _CustomMetaDataValidation;

		// Removing the handler before adding it means a repeated Start cannot subscribe it twice
		// to these static events. OnPluginCreated and the validation method are plain assignments,
		// so they replace any earlier handler.
		FuzzNetAdManager.OnPresentSector -= _OnAboutToShowSector;
		FuzzNetAdManager.OnPresentSector += _OnAboutToShowSector;

		FuzzNetAdManager.OnProcessServerFlags -= _OnProcessServerFlags;
		FuzzNetAdManager.OnProcessServerFlags += _OnProcessServerFlags;

		StartCoroutine( _DelayedInit() );
		
		GameController.Instance.PauseCallback += ApplicationPause;
	} // Start

	private IEnumerator _DelayedInit()
	{
		// Polls once per frame, and the manager is only initialised after both singletons exist.
		while( GameController.Instance.fuzzNetter == null ||  PerformanceDetector.Instance == null )
		{
			yield return null;
		}

		if( _adManager is FuzzNetAdManager )
		{
			int tierSetting = 0;
			// UNKNOWN is treated like HIGH and gives 3, MEDIUM gives 2 and LOW gives 1; any other
			// level leaves 0.
			switch( PerformanceDetector.Instance.performanceLevel )
			{
				case PerformanceDetector.PerformanceLevel.UNKNOWN:
				case PerformanceDetector.PerformanceLevel.HIGH:
					tierSetting = 3;
					break;
				case PerformanceDetector.PerformanceLevel.MEDIUM:
					tierSetting = 2;
					break;
				case PerformanceDetector.PerformanceLevel.LOW:
					tierSetting = 1;
					break;
			}
			
			( FuzzNetAdManager.Instance).Init( GameController.Instance.fuzzNetter, "1.02.1.4639", tierSetting );
		}

		while( MessageManager.Instance == null )
		{
			yield return null;
		}
	} // _DelayedInit

	private void Update()
	{
		if(GameController.Instance != null )
		{
		}
	} // Update

	private void ApplicationPause( bool pauseState )
	{
		// Only a resume is forwarded, so the value passed on is always false.
		if( _adManager != null && !pauseState )
		{
			_adManager.handleActiveStateChange( pauseState );
		}
	}

	private void _OnProviderInit( IAdProvider lProvider )
	{
		Dictionary<string, object> lPlatformSettings = new Dictionary<string, object>();

		string platform = lProvider.getName().ToLower();

		// The provider is initialised with an empty settings dictionary.
		lProvider.init( lPlatformSettings );
	}

	private void _OnProcessServerFlags( string[] lFlags )
	{
		for( int i = 0; i < lFlags.Length; i++ )
		{
			// Example: REDUCED_ANALYTICS_IDX=3 with a stored index of 1 stores 3 and sets
			// ReducedAnalytics to false, while a stored 3 leaves both alone. Any negative server
			// value is always written. The text after the first '=' must parse as an int, or
			// Convert.ToInt32 throws.
			if( lFlags[i].Contains( "REDUCED_ANALYTICS_IDX=" ) )
			{
				string lValueStr = lFlags[i].Split( '=' )[1];
				int lValueFromServer = Convert.ToInt32( lValueStr );
				int currentValue = -1;
				User.Instance.GetSetting( "ReducedAnalyticsIdx", out currentValue );

				if( currentValue < lValueFromServer ||
					lValueFromServer < 0 )
				{
					User.Instance.SetSetting( "ReducedAnalyticsIdx", lValueFromServer );
					User.Instance.SetSetting( "ReducedAnalytics", false );
				}
			}
		}
	}

	public void DisplayAdvert( AdSector sector, System.Action<AdvertDisplayResult> callback )
    {
		// The flag is cleared here, so only one interstitial request is refused per arming.
		if( sector == AdSector.INTERSTITIAL && m_ForceFailInterstitial )
		{
			m_ForceFailInterstitial = false;
			if( callback != null )
			{
				callback( AdvertDisplayResult.NotReady );
			}
			return;
		}

		if( _adManager != null )
		{
			// The completion wrapper reads this field when it runs, not the sector argument, so it
			// follows the latest DisplayAdvert call.
			m_LastSector = sector;
			isTakeoverAdActive = true;
			_adManager.showAd( GetSectorName( sector ), delegate(AdvertDisplayResult lResult){
				Debug.Log( "HugoAdverts, ad complete wrapper entry." );
				isTakeoverAdActive = false;
				if( callback != null )
				{
					callback(lResult);
					// Nulled so the caller's callback runs at most once even if the wrapper is
					// invoked again.
					callback = null;
				}
				
				//resume game after advert closed  - get music playing again
				if( m_LastSector != AdSector.INTERSTITIAL )
				{
	                if (MusicBehaviour.Instance != null)
	                    MusicBehaviour.Instance.PauseMusic(false);
				}
			});
		}
		else
        {
            // Without a manager the request fails at once with Failed.
            if (callback != null)
                callback(AdvertDisplayResult.Failed);
        }
    }

	public bool IsAdSectorAvailable( AdSector sector )
	{
		return false;
	}

	public string GetSectorName( AdSector lSector )
	{
		switch( lSector )
		{
			case AdSector.INTERSTITIAL:
				return "GeneralInterstitial";
			case AdSector.MENU_OFFERS:
				return "MenuRewards";
			case AdSector.SAVE_ME:
				return "SaveMe";
			case AdSector.START_BOOST:
				return "StartBoost";
            case AdSector.SKATEBOARD_OFFER:
                return "SkateboardOffer";
			case AdSector.WATERFALL:
				return "Waterfall";
			case AdSector.DOUBLE_VIDEO:
				return "DoubleVideo";
            default:
				return "GeneralInterstitial";
		}
	}

	private void _OnAboutToShowSector( FFAdSector lSector )
	{
		// Pauses music for every sector type except Interstitial, matching the resume in
		// DisplayAdvert's wrapper.
		if( lSector.sectorType != FFAdSector.AdType.Interstitial )
		{
				if (MusicBehaviour.Instance != null)
					MusicBehaviour.Instance.PauseMusic(true);
		}
	}

	#region Interstitial Hack
	//Runs metadata through our custom filters.
	//Currently one that will prevent interstitial spam.
	private bool _CustomMetaDataValidation(string lSectorName, FuzzNetClient.AdPriority.AdPriority.AdSectorMetaData lMetaData )
	{
		//If this is interstitial, check to see if we want to fire it off hardly ever.
		if( lSectorName.Equals( "GeneralInterstitial", System.StringComparison.OrdinalIgnoreCase ) )
		{
			// Checked until a GeneralInterstitial entry carries IGNORE_FIRST_REQUEST, and never
			// again after that. The method accepts every metadata entry.
			if( m_NeedToCheckInterstitialFlag )
			{
				if( lMetaData.additionalMisc.Contains( "IGNORE_FIRST_REQUEST" ) )
				{
					m_ForceFailInterstitial = true;
					m_NeedToCheckInterstitialFlag = false;
				}
			}
		}
		return true;
	}

	private bool m_ForceFailInterstitial;
	private bool m_NeedToCheckInterstitialFlag = true;
	#endregion

	private static void OnTapjoyPointsEarned( int lAmount )
	{
	}

	public FFAdSector GetSector( AdSector lSector )
	{
		// Returns null when the manager is null or is not a FuzzNetAdManager.
		if( _adManager is FuzzNetAdManager )
		{
			FuzzNetAdManager hack = _adManager as FuzzNetAdManager;
			return hack.FindSector( GetSectorName( lSector ) );
		}
		return null;
	}

    public FuzzNetAdManager GetManagerHack()
	{
		if( _adManager is FuzzNetAdManager )
		{
			return _adManager as FuzzNetAdManager;
		}
		return null;
	}
	#endregion

	#region Log Functions
	// If HUGOADVERTS_LOG is not defined then the method is not emmited.
	[System.Diagnostics.Conditional("HUGOADVERTS_LOG")]
	private static void DebugLog( string lLog )
	{
		Debug.Log( string.Format( "[Advert]{0}", lLog ) );
	}
	
	[System.Diagnostics.Conditional("HUGOADVERTS_LOG")]
	private static void DebugLogWarning( string lLog )
	{
		Debug.LogWarning( string.Format( "[Advert]{0}", lLog ) );
	}
	
	[System.Diagnostics.Conditional("HUGOADVERTS_LOG")]
	private static void DebugLogError( string lLog )
	{
		Debug.LogError( string.Format( "[Advert]{0}", lLog ) );
	}
	#endregion

	#region Member Variables
	private IAdManager _adManager;
	private AdSector m_LastSector;
	[SerializeField]
	private InterstitialBuletinPanel m_InterstitialPanel;
	#endregion
} // HugoAdverts
