// Stand-in for the game server's client library (FuzzNetClient): the game's own requests (mystery box
// settings, friends' race counts, locale, Facebook sign-in, ad priorities, bulletins, the connectivity check)
// and their answers, converted to and from JSON objects as the service sends them.
using System;
using System.Collections.Generic;

namespace FuzzNetClient
{
	// A request with nothing in its answer.
	public class EmptyResponse : FuzzNetResponse
	{
		protected override Dictionary<string, object> SerialiseData() { return new Dictionary<string, object>(); }
		public override void Deserialise(Dictionary<string, object> data) { }
	}
}

namespace FuzzNetClient.Serviceside
{
	// A player as the server knows them.
	public class User
	{
		public string Identifier;
		public string DisplayName;
		public string ImageUrl;

		public Dictionary<string, object> Serialise() { return new Dictionary<string, object> { { "Identifier", Identifier }, { "DisplayName", DisplayName }, { "ImageUrl", ImageUrl } }; }

		public void Deserialise(Dictionary<string, object> data)
		{
			Identifier = JsonData.String(data, "Identifier");
			DisplayName = JsonData.String(data, "DisplayName");
			ImageUrl = JsonData.String(data, "ImageUrl");
		}

		internal static User From(Dictionary<string, object> data, string key)
		{
			User user = new User();
			object value;
			if (data.TryGetValue(key, out value) && value is Dictionary<string, object>)
				user.Deserialise((Dictionary<string, object>)value);
			return user;
		}
	}

	// Asks whether the server can be reached.
	public class Ping : FuzzNetRequest
	{
		protected internal override FuzzNetResponse CreateResponse() { return new EmptyResponse(); }
	}
}

namespace FuzzNetClient.HugoTrollRace2.MysteryBox
{
	public class MysteryBoxRequest : FuzzNetRequest
	{
		protected internal override FuzzNetResponse CreateResponse() { return new MysteryBoxResponse(); }
	}

	public class MysteryBoxPrizeData
	{
		public string prizeName;
		public double probability;
		public int quantityMin;
		public int quantityMax;
	}

	// The reward box's settings: whether it is on, how many ads a day may open it, and its prizes.
	public class MysteryBoxResponse : FuzzNetResponse
	{
		public bool IsEnabled;
		public int MaxAdViews;
		public MysteryBoxPrizeData[] PrizeList = new MysteryBoxPrizeData[0];

		protected override Dictionary<string, object> SerialiseData()
		{
			return new Dictionary<string, object>
			{
				{ "IsEnabled", IsEnabled }, { "MaxAdViews", MaxAdViews },
				{ "PrizeList", Array.ConvertAll(PrizeList, p => (object)new Dictionary<string, object> { { "prizeName", p.prizeName }, { "probability", p.probability }, { "quantityMin", p.quantityMin }, { "quantityMax", p.quantityMax } }) }
			};
		}

		public override void Deserialise(Dictionary<string, object> data)
		{
			IsEnabled = JsonData.Bool(data, "IsEnabled");
			MaxAdViews = JsonData.Int(data, "MaxAdViews");
			PrizeList = JsonData.Array(data, "PrizeList", d => new MysteryBoxPrizeData
			{
				prizeName = JsonData.String(d, "prizeName"),
				probability = Convert.ToDouble(d.ContainsKey("probability") ? d["probability"] : 0),
				quantityMin = JsonData.Int(d, "quantityMin"),
				quantityMax = JsonData.Int(d, "quantityMax")
			});
		}
	}
}

namespace FuzzNetClient.HugoTrollRace2.LeaderboardOverride
{
	// How many races a friend has run.
	public class FriendRunCounter
	{
		public Serviceside.User User = new Serviceside.User();
		public int Count;
	}

	public class GetFriendRaceCounts : FuzzNetRequest
	{
		protected internal override FuzzNetResponse CreateResponse() { return new GetFriendRaceCountsResponse(); }
	}

	public class GetFriendRaceCountsResponse : FuzzNetResponse
	{
		public FriendRunCounter[] FriendCounters = new FriendRunCounter[0];

		protected override Dictionary<string, object> SerialiseData()
		{
			return new Dictionary<string, object> { { "FriendCounters", Array.ConvertAll(FriendCounters, f => (object)new Dictionary<string, object> { { "User", f.User.Serialise() }, { "Count", f.Count } }) } };
		}

		public override void Deserialise(Dictionary<string, object> data)
		{
			FriendCounters = JsonData.Array(data, "FriendCounters", d =>
			{
				return new FriendRunCounter { Count = JsonData.Int(d, "Count"), User = Serviceside.User.From(d, "User") };
			});
		}
	}
}

namespace FuzzNetClient.HugoTrollRace2.Leaderboard
{
	public enum LeaderboardType
	{
		BestScore
	}
}

namespace FuzzNetClient.Localisation.Core
{
	// Asks for strings that ship with no build, by name, in a language.
	public class GetLocalisedStrings : FuzzNetRequest
	{
		public string[] StringNames = new string[0];
		public string LanguageCode;

		protected internal override FuzzNetResponse CreateResponse() { return new GetLocalisedStringsResponse(); }
	}

	// The strings found, each at the index of its name.
	public class GetLocalisedStringsResponse : FuzzNetResponse
	{
		public string[] StringNames = new string[0];
		public string[] Values = new string[0];

		protected override Dictionary<string, object> SerialiseData() { return new Dictionary<string, object> { { "StringNames", StringNames }, { "Values", Values } }; }

		public override void Deserialise(Dictionary<string, object> data)
		{
			StringNames = JsonData.List(data, "StringNames").ConvertAll(n => (string)n).ToArray();
			Values = JsonData.List(data, "Values").ConvertAll(v => (string)v).ToArray();
		}
	}

	// Tells the server the player's language and time zone (offset from UTC in milliseconds).
	public class RegisterUserLocale : FuzzNetRequest
	{
		public string LanguageCode;
		public long TimeZoneOffset;

		protected internal override FuzzNetResponse CreateResponse() { return new EmptyResponse(); }
	}
}

namespace FuzzNetClient.Facebook.SignIn
{
	// Joins the player's Facebook account to their game account.
	public class ConnectFacebook : FuzzNetRequest
	{
		protected internal override FuzzNetResponse CreateResponse() { return new EmptyResponse(); }
	}
}

namespace FuzzNetClient.AdPriority
{
	// Asks which ad sectors to use, with the server's flags for the game.
	public class AdPriority : FuzzNetRequest
	{
		public class AdSectorMetaData
		{
			public string sectorName;
			public bool isVideo;
			public string additionalMisc = string.Empty;
		}

		public string GameVersion;
		public int DeviceTier;

		protected internal override FuzzNetResponse CreateResponse() { return new AdPriorityResponse(); }
	}

	public class AdPriorityResponse : FuzzNetResponse
	{
		public string[] ServerFlags = new string[0];
		public AdPriority.AdSectorMetaData[] Sectors = new AdPriority.AdSectorMetaData[0];

		protected override Dictionary<string, object> SerialiseData()
		{
			return new Dictionary<string, object>
			{
				{ "ServerFlags", ServerFlags },
				{ "Sectors", Array.ConvertAll(Sectors, s => (object)new Dictionary<string, object> { { "sectorName", s.sectorName }, { "isVideo", s.isVideo }, { "additionalMisc", s.additionalMisc } }) }
			};
		}

		public override void Deserialise(Dictionary<string, object> data)
		{
			ServerFlags = JsonData.List(data, "ServerFlags").ConvertAll(f => (string)f).ToArray();
			Sectors = JsonData.Array(data, "Sectors", d => new AdPriority.AdSectorMetaData { sectorName = JsonData.String(d, "sectorName"), isVideo = JsonData.Bool(d, "isVideo"), additionalMisc = JsonData.String(d, "additionalMisc") });
		}
	}
}

namespace FuzzNetClient.Bulletin.Core
{
	// A message from the server to the player, such as a sale. In JSON it names its kind under "Type".
	public class Bulletin
	{
		public string Serialise() { return MiniJSON.Json.Serialize(ToDictionary()); }

		internal Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> data = new Dictionary<string, object> { { "Type", GetType().Name } };
			Write(data);
			return data;
		}

		protected virtual void Write(Dictionary<string, object> data) { }
		public virtual void Deserialise(Dictionary<string, object> data) { }
	}

	// Tells the server the player has dealt with these bulletins.
	public class MarkBulletinsAsRead : FuzzNetRequest
	{
		public string[] Identifiers = new string[0];

		protected internal override FuzzNetResponse CreateResponse() { return new EmptyResponse(); }
	}

	public class GetBulletins : FuzzNetRequest
	{
		protected internal override FuzzNetResponse CreateResponse() { return new GetBulletinsResponse(); }
	}

	public class GetBulletinsResponse : FuzzNetResponse
	{
		public Bulletin[] Bulletins = new Bulletin[0];

		protected override Dictionary<string, object> SerialiseData()
		{
			return new Dictionary<string, object> { { "Bulletins", Array.ConvertAll(Bulletins, b => (object)b.ToDictionary()) } };
		}

		public override void Deserialise(Dictionary<string, object> data)
		{
			Bulletins = JsonData.Array(data, "Bulletins", d => FuzzNetClientTools.ConvertObject(d) as Bulletin);
		}
	}
}

namespace FuzzNetClient.HugoTrollRace2.Config
{
	public class GetGlobalConfig : FuzzNetRequest
	{
		protected internal override FuzzNetResponse CreateResponse() { return new GetGlobalConfigResponse(); }
	}

	// The settings for the whole game: how the game's messages are paced, as a JSON object.
	public class GetGlobalConfigResponse : FuzzNetResponse
	{
		public Dictionary<string, object> MessageManagementData;

		protected override Dictionary<string, object> SerialiseData()
		{
			return new Dictionary<string, object> { { "MessageManagementData", MessageManagementData } };
		}

		public override void Deserialise(Dictionary<string, object> data)
		{
			MessageManagementData = data.ContainsKey("MessageManagementData") ? data["MessageManagementData"] as Dictionary<string, object> : null;
		}
	}
}

namespace FuzzNetClient.HugoTrollRace2.GameBulletins
{
	// A sale pushed to the player, running between two server times (milliseconds since 1970).
	public class PushSalesBulletin : Bulletin.Core.Bulletin
	{
		public string Identifier;
		public long StartTimestamp;
		public long EndTimestamp;
		public long TimeWindow;

		protected override void Write(Dictionary<string, object> data)
		{
			data["Identifier"] = Identifier;
			data["StartTimestamp"] = StartTimestamp;
			data["EndTimestamp"] = EndTimestamp;
			data["TimeWindow"] = TimeWindow;
		}

		public override void Deserialise(Dictionary<string, object> data)
		{
			Identifier = JsonData.String(data, "Identifier");
			StartTimestamp = JsonData.Long(data, "StartTimestamp");
			EndTimestamp = JsonData.Long(data, "EndTimestamp");
			TimeWindow = JsonData.Long(data, "TimeWindow");
		}
	}
}

namespace FuzzNetClient
{
	public static class FuzzNetClientTools
	{
		// The library object a JSON object describes, by the kind it names under "Type", or null.
		public static object ConvertObject(Dictionary<string, object> data)
		{
			string kind = JsonData.String(data, "Type");
			Type type = Array.Find(typeof(FuzzNetClientTools).Assembly.GetTypes(), t => t.Name == kind && t.Namespace != null && t.Namespace.StartsWith("FuzzNetClient"));
			if (type == null)
				return null;
			object converted = Activator.CreateInstance(type);
			type.GetMethod("Deserialise", new[] { typeof(Dictionary<string, object>) }).Invoke(converted, new object[] { data });
			return converted;
		}
	}

	// The server is closed for maintenance.
	public class DownForMaintenanceError : FuzzNetError
	{
		public DownForMaintenanceError() : base("The server is down for maintenance") { }
	}
}

namespace FuzzNetClient.Store.RewardCode
{
	public class RedeemRewardCode : FuzzNetRequest
	{
		public string RewardCode;

		protected internal override FuzzNetResponse CreateResponse() { return new RedeemRewardCodeResponse(); }
	}

	// The store items a code gives.
	public class RedeemRewardCodeResponse : FuzzNetResponse
	{
		public Store.Core.StoreItem[] RewardItems = new Store.Core.StoreItem[0];

		protected override Dictionary<string, object> SerialiseData()
		{
			return new Dictionary<string, object> { { "RewardItems", Array.ConvertAll(RewardItems, i => (object)i.Serialise()) } };
		}

		public override void Deserialise(Dictionary<string, object> data)
		{
			RewardItems = JsonData.Array(data, "RewardItems", d => { var item = new Store.Core.StoreItem(); item.Deserialise(d); return item; });
		}
	}

	// No such code was ever given out.
	public class NoSuchRewardCode : FuzzNetError
	{
		public NoSuchRewardCode() : base("No such reward code") { }
	}
}

namespace FuzzNetClient.SimpleIAP.SimpleVerification
{
	// Asks the server whether a Google Play receipt (Base64) is genuine.
	public class VerifyGooglePlayReceipt : FuzzNetRequest
	{
		public string Receipt;

		public VerifyGooglePlayReceipt(string receipt) { Receipt = receipt; }

		// Null until the server answers.
		public bool? IsConfirmedAndProperlySigned
		{
			get
			{
				VerifyGooglePlayReceiptResponse response = fuzznetResponse as VerifyGooglePlayReceiptResponse;
				return response == null ? (bool?)null : response.IsConfirmedAndProperlySigned;
			}
		}

		protected internal override FuzzNetResponse CreateResponse() { return new VerifyGooglePlayReceiptResponse(); }
	}

	public class VerifyGooglePlayReceiptResponse : FuzzNetResponse
	{
		public bool IsConfirmedAndProperlySigned;

		protected override Dictionary<string, object> SerialiseData() { return new Dictionary<string, object> { { "IsConfirmedAndProperlySigned", IsConfirmedAndProperlySigned } }; }
		public override void Deserialise(Dictionary<string, object> data) { IsConfirmedAndProperlySigned = JsonData.Bool(data, "IsConfirmedAndProperlySigned"); }
	}
}

namespace FuzzNetClient.Leaderboards.Standard
{
	// A player's place on a leaderboard.
	public class LeaderboardEntry
	{
		public Serviceside.User User = new Serviceside.User();
		public long Score;
		public bool IsMe;
	}

	// The best scores of the player's friends, with the player's own when asked.
	public class GetFriendsLeaderboard : FuzzNetRequest
	{
		public bool IncludeMe;

		protected internal override FuzzNetResponse CreateResponse() { return new GetFriendsLeaderboardResponse(); }
	}

	public class GetFriendsLeaderboardResponse : FuzzNetResponse
	{
		public LeaderboardEntry[] Entries = new LeaderboardEntry[0];

		protected override Dictionary<string, object> SerialiseData()
		{
			return new Dictionary<string, object> { { "Entries", Array.ConvertAll(Entries, e => (object)new Dictionary<string, object> { { "User", e.User.Serialise() }, { "Score", e.Score }, { "IsMe", e.IsMe } }) } };
		}

		public override void Deserialise(Dictionary<string, object> data)
		{
			Entries = JsonData.Array(data, "Entries", d => new LeaderboardEntry { User = Serviceside.User.From(d, "User"), Score = JsonData.Long(d, "Score"), IsMe = JsonData.Bool(d, "IsMe") });
		}
	}
}

namespace FuzzNetClient.HugoTrollRace2.FriendInteraction
{
	// Nudges a friend to play.
	public class PokeFriend : FuzzNetRequest
	{
		public string FriendIdentifier;

		public PokeFriend(string friendIdentifier) { FriendIdentifier = friendIdentifier; }

		protected internal override FuzzNetResponse CreateResponse() { return new EmptyResponse(); }
	}

	// Collects the races friends have run since the last collection, which starts their counts again.
	public class CollectFriendRaceCount : FuzzNetRequest
	{
		public string[] Identifiers = new string[0];

		protected internal override FuzzNetResponse CreateResponse() { return new EmptyResponse(); }
	}
}

namespace FuzzNetClient.HugoTrollRace2.Gifting
{
	// Sends a friend a gift from a mystery box.
	public class SendGift : FuzzNetRequest
	{
		public string GiftType;
		public int Quantity;
		public string TargetIdentifier;

		protected internal override FuzzNetResponse CreateResponse() { return new EmptyResponse(); }
	}

	// A gift a friend sent the player.
	public class GiftBulletin : Bulletin.Core.Bulletin
	{
		public string Identifier;
		public Serviceside.User Sender = new Serviceside.User();
		public string GiftType;
		public int Quantity;

		protected override void Write(Dictionary<string, object> data)
		{
			data["Identifier"] = Identifier;
			data["Sender"] = Sender.Serialise();
			data["GiftType"] = GiftType;
			data["Quantity"] = Quantity;
		}

		public override void Deserialise(Dictionary<string, object> data)
		{
			Identifier = JsonData.String(data, "Identifier");
			Sender = Serviceside.User.From(data, "Sender");
			GiftType = JsonData.String(data, "GiftType");
			Quantity = JsonData.Int(data, "Quantity");
		}
	}
}

namespace FuzzNetClient.NonSocialNetwork.SignIn
{
	// Gives the player's anonymous account a name of their own.
	public class ConnectNonSocial : FuzzNetRequest
	{
		public string AnonymousIdentifier;
		public string Username;

		public ConnectNonSocial(string anonymousIdentifier, string username)
		{
			AnonymousIdentifier = anonymousIdentifier;
			Username = username;
		}

		protected internal override FuzzNetResponse CreateResponse() { return new EmptyResponse(); }
	}

	// Another player has that name.
	public class UserNameAlreadyExists : FuzzNetError
	{
		public UserNameAlreadyExists() : base("The user name is taken") { }
	}
}
