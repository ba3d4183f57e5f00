// Stand-in for the game server's client library (FuzzNetClient): the store's data and the requests that
// fetch it, converted to and from JSON objects as the service sends them.
using System;
using System.Collections.Generic;
using FuzzNetClient.HugoTrollRace2.StoreItems;
using UnityEngine;

namespace FuzzNetClient.Store.Core
{
	// A cost or reward of a store item. In JSON it names its kind under "Type".
	public abstract class Package
	{
		static readonly Type[] Kinds = { typeof(InAppPurchaseCost), typeof(ObjectTagRewardPackage), typeof(ItemReferenceReward), typeof(CoinPackage), typeof(GemPackage), typeof(TokenPackage) };

		public Dictionary<string, object> Serialise()
		{
			Dictionary<string, object> data = new Dictionary<string, object> { { "Type", GetType().Name } };
			Write(data);
			return data;
		}

		public static Package Deserialise(Dictionary<string, object> data)
		{
			string kind = JsonData.String(data, "Type");
			Type type = Array.Find(Kinds, k => k.Name == kind);
			if (type == null)
				return null;
			Package package = (Package)Activator.CreateInstance(type);
			package.Read(data);
			return package;
		}

		protected abstract void Write(Dictionary<string, object> data);
		protected abstract void Read(Dictionary<string, object> data);
	}

	// Paid with real money through the device's store, under a product id for each store.
	public class InAppPurchaseCost : Package
	{
		public string GooglePlay;
		public string iOS;
		public bool IsNonConsumable;

		protected override void Write(Dictionary<string, object> data)
		{
			data["GooglePlay"] = GooglePlay;
			data["iOS"] = iOS;
			data["IsNonConsumable"] = IsNonConsumable;
		}

		protected override void Read(Dictionary<string, object> data)
		{
			GooglePlay = JsonData.String(data, "GooglePlay");
			iOS = JsonData.String(data, "iOS");
			IsNonConsumable = JsonData.Bool(data, "IsNonConsumable");
		}
	}

	public class ObjectTagRewardPackage : Package
	{
		public string Tag;

		protected override void Write(Dictionary<string, object> data) { data["Tag"] = Tag; }
		protected override void Read(Dictionary<string, object> data) { Tag = JsonData.String(data, "Tag"); }
	}

	// Another store item, given as the reward, and the storefront it is in.
	public class ItemReferenceReward : Package
	{
		public int ItemId;
		public string StoreRef;

		protected override void Write(Dictionary<string, object> data)
		{
			data["ItemId"] = ItemId;
			data["StoreRef"] = StoreRef;
		}

		protected override void Read(Dictionary<string, object> data)
		{
			ItemId = JsonData.Int(data, "ItemId");
			StoreRef = JsonData.String(data, "StoreRef");
		}
	}

	public class StoreItem
	{
		public int ItemId;
		public string Name;
		public Package[] Costs = new Package[0];
		public Package[] Rewards = new Package[0];

		public Dictionary<string, object> Serialise()
		{
			return new Dictionary<string, object>
			{
				{ "ItemId", ItemId }, { "Name", Name },
				{ "Costs", Array.ConvertAll(Costs, c => (object)c.Serialise()) }, { "Rewards", Array.ConvertAll(Rewards, r => (object)r.Serialise()) }
			};
		}

		public void Deserialise(Dictionary<string, object> data)
		{
			ItemId = JsonData.Int(data, "ItemId");
			Name = JsonData.String(data, "Name");
			Costs = JsonData.Array(data, "Costs", Package.Deserialise);
			Rewards = JsonData.Array(data, "Rewards", Package.Deserialise);
		}
	}

	public class StoreFront
	{
		public string Name;
		public StoreItem[] Items = new StoreItem[0];

		public Dictionary<string, object> Serialise()
		{
			return new Dictionary<string, object> { { "Name", Name }, { "Items", Array.ConvertAll(Items, i => (object)i.Serialise()) } };
		}

		public void Deserialise(Dictionary<string, object> data)
		{
			Name = JsonData.String(data, "Name");
			Items = JsonData.Array(data, "Items", d => { StoreItem item = new StoreItem(); item.Deserialise(d); return item; });
		}
	}

	public class GetStoreDataVersion : FuzzNetRequest
	{
		protected internal override FuzzNetResponse CreateResponse() { return new GetStoreDataVersionResponse(); }
	}

	// The revision of the store's data, and the lowest version of the game that can read it.
	public class GetStoreDataVersionResponse : FuzzNetResponse
	{
		public int RevisionNumber;
		public int CriticalVersion;

		protected override Dictionary<string, object> SerialiseData()
		{
			return new Dictionary<string, object> { { "RevisionNumber", RevisionNumber }, { "CriticalVersion", CriticalVersion } };
		}

		public override void Deserialise(Dictionary<string, object> data)
		{
			RevisionNumber = JsonData.Int(data, "RevisionNumber");
			CriticalVersion = JsonData.Int(data, "CriticalVersion");
		}
	}

	public class GetStoreFronts : FuzzNetRequest
	{
		protected internal override FuzzNetResponse CreateResponse() { return new GetStoreFrontsResponse(); }
	}

	public class GetStoreFrontsResponse : FuzzNetResponse
	{
		public StoreFront[] StoreFronts = new StoreFront[0];

		protected override Dictionary<string, object> SerialiseData()
		{
			return new Dictionary<string, object> { { "StoreFronts", Array.ConvertAll(StoreFronts, s => (object)s.Serialise()) } };
		}

		public override void Deserialise(Dictionary<string, object> data)
		{
			StoreFronts = JsonData.Array(data, "StoreFronts", d => { StoreFront front = new StoreFront(); front.Deserialise(d); return front; });
		}
	}
}

namespace FuzzNetClient.HugoTrollRace2.StoreItems
{
	public class CoinPackage : FuzzNetClient.Store.Core.Package
	{
		public int Coins;

		protected override void Write(Dictionary<string, object> data) { data["Coins"] = Coins; }
		protected override void Read(Dictionary<string, object> data) { Coins = JsonData.Int(data, "Coins"); }
	}

	public class GemPackage : FuzzNetClient.Store.Core.Package
	{
		public int Gems;

		protected override void Write(Dictionary<string, object> data) { data["Gems"] = Gems; }
		protected override void Read(Dictionary<string, object> data) { Gems = JsonData.Int(data, "Gems"); }
	}

	public class TokenPackage : FuzzNetClient.Store.Core.Package
	{
		public int Tokens;

		protected override void Write(Dictionary<string, object> data) { data["Tokens"] = Tokens; }
		protected override void Read(Dictionary<string, object> data) { Tokens = JsonData.Int(data, "Tokens"); }
	}
}

namespace FuzzNetClient.Store.Cache
{
	// The copies of server answers that ship with the game, in its Resources folder.
	public class CacheManager
	{
		public static readonly CacheManager Instance = new CacheManager();

		public TextAsset LoadCachedFile(string name) { return Resources.Load(name) as TextAsset; }
	}
}

// Namespaces the scripts name, from which they use nothing yet.
namespace FuzzNetClient.Store { static class NamespaceMarker { } }
namespace FuzzNetClient.Store.Xml { static class NamespaceMarker { } }
namespace FuzzNetClient.Store.Patchers { static class NamespaceMarker { } }
