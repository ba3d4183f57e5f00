// Stand-in for the ad service (BrivaRo.Adverts), which can't be had here: written from the game's calls. It
// is plain: no ad network is present, so no ad is ever ready. Init asks the game's server (the FuzzNet
// stand-in) for the ad priorities, and hands on the server flags and each sector's settings it answers.
using System;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.AdPriority;

namespace BrivaRo.Adverts
{
	public enum AdvertDisplayResult
	{
		NotReady,
		Failed,
		Shown
	}

	public interface IAdManager
	{
		void handleActiveStateChange(bool paused);
		void showAd(string sectorName, Action<AdvertDisplayResult> onComplete);
	}

	public interface IAdProvider
	{
		string getName();
		void init(Dictionary<string, object> settings);
	}

	public class FFAdSector
	{
		public enum AdType
		{
			Interstitial,
			Video
		}

		public string name;
		public AdType sectorType;
	}

	public class FuzzNetAdManager : IAdManager
	{
		public enum LoggingMode
		{
			Silent
		}

		public static FuzzNetAdManager Instance { get; private set; }
		public static Action<IAdProvider> OnPluginCreated;
		public static Func<string, AdPriority.AdSectorMetaData, bool> CustomMetaDataValidationMethod;
		public static event Action<FFAdSector> OnPresentSector;
		public static event Action<string[]> OnProcessServerFlags;

		readonly List<FFAdSector> m_Sectors = new List<FFAdSector>();

		public bool IsActive { get; private set; } = true;

		public static IAdManager CreateInstance(LoggingMode mode)
		{
			Instance = new FuzzNetAdManager();
			return Instance;
		}

		public void Init(AuthenticatedFuzzNetter fuzzNetter, string gameVersion, int deviceTier)
		{
			AdPriority request = new AdPriority { GameVersion = gameVersion, DeviceTier = deviceTier };
			fuzzNetter.Send(request, new BasicFuzzNetter.Options { networkErrorAsFuzzNetError = true });
			request.fuzznetRequestCompleteCallback = r =>
			{
				AdPriorityResponse response = r.fuzznetResponse as AdPriorityResponse;
				if (response == null)
					return;
				if (OnProcessServerFlags != null)
					OnProcessServerFlags(response.ServerFlags);
				foreach (AdPriority.AdSectorMetaData sector in response.Sectors)
					if (CustomMetaDataValidationMethod == null || CustomMetaDataValidationMethod(sector.sectorName, sector))
						m_Sectors.Add(new FFAdSector { name = sector.sectorName, sectorType = sector.isVideo ? FFAdSector.AdType.Video : FFAdSector.AdType.Interstitial });
			};
		}

		public FFAdSector FindSector(string sectorName)
		{
			return m_Sectors.Find(s => s.name == sectorName);
		}

		public void handleActiveStateChange(bool paused) { IsActive = !paused; }

		// There is no ad network here, so no ad is ready to show, and no sector is presented.
		public void showAd(string sectorName, Action<AdvertDisplayResult> onComplete)
		{
			onComplete(AdvertDisplayResult.NotReady);
		}
	}
}
