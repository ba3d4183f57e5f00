/*
 * Caches store-front data in PlayerPrefs as serialised JSON with a revision number, seeded from
 * files shipped with the build. GetCachedStoreData first copies the shipped data in if it is
 * newer, then asks the server for its version. It downloads and stores only a newer revision whose
 * critical version the shipped data allows. Each error or refusal falls back to the cached copy,
 * and each path hands one response to the callback.
 */
using UnityEngine;
using System.Collections.Generic;
using FuzzNetClient;
using FuzzNetClient.Store.Cache;
using FuzzNetClient.Store.Core;
using FuzzNetClient.Store.Patchers;
using System;

public class StoreDataCacheManager
{
	private const string CACHED_STORE_DATA_STOREFRONTS_KEY = "CachedStoreData_GetStoreFrontsResponse";
	private const string CACHED_STORE_DATA_VERSION_KEY = "CachedStoreData_Version";

	private static void InitialisedShippedVersionOfCache()
	{
		var shippedVersionFile = CacheManager.Instance.LoadCachedFile("PreCached_StoreVersion");

		var decodedShippedVersionFile = MiniJSON.Json.Deserialize(shippedVersionFile.text) as Dictionary<string,object>;

		var shippedVersion = new GetStoreDataVersionResponse();

		shippedVersion.Deserialise(decodedShippedVersionFile);

		// Defaults to -1 when nothing is cached, so the shipped data is always copied on first
		// run.
		var cachedVersionNumber = PlayerPrefs.GetInt(CACHED_STORE_DATA_VERSION_KEY, -1);
		var shippedVersionNumber = shippedVersion.RevisionNumber;

		if (shippedVersionNumber > cachedVersionNumber)
		{
			var storefrontsFile = CacheManager.Instance.LoadCachedFile("PreCached_StoreFronts");

			PlayerPrefs.SetString(CACHED_STORE_DATA_STOREFRONTS_KEY, storefrontsFile.text);
			PlayerPrefs.SetInt(CACHED_STORE_DATA_VERSION_KEY, shippedVersionNumber);
			PlayerPrefs.Save();
		}
	}

	private static GetStoreFrontsResponse FetchCurrentlyCachedGetStoreFrontsResponse()
	{
		var cachedVersionNumber = PlayerPrefs.GetInt(CACHED_STORE_DATA_VERSION_KEY, -1);

		Debug.Log("[StoreDataCacheManager] Using locally cached content at version " + cachedVersionNumber);

		var storefrontData = PlayerPrefs.GetString(CACHED_STORE_DATA_STOREFRONTS_KEY, string.Empty);

		var decodedStorefrontData = MiniJSON.Json.Deserialize(storefrontData) as Dictionary<string,object>;

		var storefrontResponse = new GetStoreFrontsResponse();

		storefrontResponse.Deserialise(decodedStorefrontData);

		return storefrontResponse;
	}

	private static void UpdateCurrentlyCachedGetStoreFrontsResponse(GetStoreFrontsResponse response, int versionNumber)
	{
		var rawData = response.Serialise();

		PlayerPrefs.SetString(CACHED_STORE_DATA_STOREFRONTS_KEY, rawData);
		PlayerPrefs.SetInt(CACHED_STORE_DATA_VERSION_KEY, versionNumber);
		PlayerPrefs.Save();
	}

	private static bool CheckOnlineVersionIsNewerAndAcceptable(GetStoreDataVersionResponse onlineVersions)
	{
		var precachedVersionFile = CacheManager.Instance.LoadCachedFile("PreCached_StoreVersion");
		var decodedPrecachedVersionFile = MiniJSON.Json.Deserialize(precachedVersionFile.text) as Dictionary<string,object>;

		var precachedVersion = new GetStoreDataVersionResponse();
		precachedVersion.Deserialise(decodedPrecachedVersionFile);

		// A critical version above the shipped one is refused, whatever its revision.
		if (onlineVersions.CriticalVersion > precachedVersion.CriticalVersion)
		{
			return false;
		}

		var cachedVersionNumber = PlayerPrefs.GetInt(CACHED_STORE_DATA_VERSION_KEY, -1);
		var receivedVersionNumber = onlineVersions.RevisionNumber;

		// Otherwise only a strictly newer revision is fetched: with 5 cached, online 7 downloads
		// and online 5 does not.
		return cachedVersionNumber < receivedVersionNumber;
	}

	public static void GetCachedStoreData(BasicFuzzNetter selnoRelter, Action<GetStoreFrontsResponse> callback)
	{
		InitialisedShippedVersionOfCache();

		var versionRequest = new GetStoreDataVersion();

		// Without a client, the cached data is returned at once and no request is made.
		if (selnoRelter != null)
		{
			selnoRelter.Send(versionRequest, new BasicFuzzNetter.Options()
			{
				networkErrorAsFuzzNetError = true,
			});
		}
		else
		{
			callback(FetchCurrentlyCachedGetStoreFrontsResponse());
			return;
		}

		versionRequest.fuzznetRequestCompleteCallback = (FuzzNetRequest cacheRequest) =>
		{
			if (cacheRequest.fuzznetError != null)
			{
				// Because of networkErrorAsFuzzNetError, network failures arrive here as errors
				// and fall back to the cache.
				callback(FetchCurrentlyCachedGetStoreFrontsResponse());
			}
			else
			{
				GetStoreDataVersionResponse versionResponse = (GetStoreDataVersionResponse)cacheRequest.fuzznetResponse;

				if (!CheckOnlineVersionIsNewerAndAcceptable(versionResponse))
				{
					callback(FetchCurrentlyCachedGetStoreFrontsResponse());
				}
				else
				{
					var storeFrontsRequest = new GetStoreFronts();
					selnoRelter.Send(storeFrontsRequest, new BasicFuzzNetter.Options()
					{
						networkErrorAsFuzzNetError = true,
					});

					storeFrontsRequest.fuzznetRequestCompleteCallback = (FuzzNetRequest req) =>
					{
						if (req.fuzznetError != null)
						{

							callback(FetchCurrentlyCachedGetStoreFrontsResponse());
						}
						else
						{
							var storeFronts = (GetStoreFrontsResponse)req.fuzznetResponse;
							// Stores the revision from the version reply, so the next version
							// check compares against it.
							UpdateCurrentlyCachedGetStoreFrontsResponse(storeFronts, versionResponse.RevisionNumber);
							callback(storeFronts);
						}
					};
				}
			}
		};
	}
}
