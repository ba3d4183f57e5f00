// Stand-in for the game server's client library (FuzzNetClient), which can't be had here: written from the
// game's calls. Requests are sent through a fuzznetter; the game's server is a plain stand-in (FuzzNetServer):
// a request completes on a later frame with the answer of the handler that a test or the host registered for
// its type, passed through JSON as the real service would send it, or else with a network-access error.
using System;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;
using UnityEngine;

namespace FuzzNetClient
{
	public class FuzzNetError
	{
		public string message;

		public FuzzNetError(string message) { this.message = message; }
	}

	public class FuzznetNetworkAccessError : FuzzNetError
	{
		public FuzznetNetworkAccessError() : base("The server could not be reached") { }
	}

	public abstract class FuzzNetResponse
	{
		public string Serialise() { return Json.Serialize(SerialiseData()); }

		protected abstract Dictionary<string, object> SerialiseData();

		public abstract void Deserialise(Dictionary<string, object> data);
	}

	public abstract class FuzzNetRequest
	{
		public Action<FuzzNetRequest> fuzznetRequestCompleteCallback;
		public FuzzNetError fuzznetError;
		public FuzzNetResponse fuzznetResponse;

		// An empty answer of the kind the server sends back for this request.
		protected internal abstract FuzzNetResponse CreateResponse();
	}

	public class BasicFuzzNetter
	{
		public class Options
		{
			// Hand a failure to reach the server to the request as its error; otherwise the request waits and is
			// sent again until the server answers.
			public bool networkErrorAsFuzzNetError;
		}

		public void Send(FuzzNetRequest request, Options options = null)
		{
			FuzzNetServer.Queue(request, options ?? new Options());
		}
	}

	public class AuthenticatedFuzzNetter : BasicFuzzNetter
	{
	}

	// The game's server, a plain stand-in: it knows only the answers registered with Handle.
	public static class FuzzNetServer
	{
		// Answers every request of type T with what the handler returns; a handler may set the request's
		// fuzznetError instead.
		public static void Handle<T>(Func<T, FuzzNetResponse> handler) where T : FuzzNetRequest
		{
			Runner().handlers[typeof(T)] = request => handler((T)request);
		}

		internal static void Queue(FuzzNetRequest request, BasicFuzzNetter.Options options)
		{
			Runner().pending.Add(new ServerRunner.Pending { request = request, options = options, sentFrame = Time.frameCount });
		}

		static ServerRunner Runner()
		{
			ServerRunner[] runners = UnityEngine.Object.FindObjectsOfType<ServerRunner>();
			if (runners.Length > 0)
				return runners[0];
			GameObject server = new GameObject("FuzzNetServer");
			UnityEngine.Object.DontDestroyOnLoad(server);
			return server.AddComponent<ServerRunner>();
		}

		internal class ServerRunner : MonoBehaviour
		{
			internal class Pending
			{
				public FuzzNetRequest request;
				public BasicFuzzNetter.Options options;
				public int sentFrame;
			}

			internal readonly Dictionary<Type, Func<FuzzNetRequest, FuzzNetResponse>> handlers = new Dictionary<Type, Func<FuzzNetRequest, FuzzNetResponse>>();
			internal readonly List<Pending> pending = new List<Pending>();

			void Update()
			{
				foreach (Pending p in pending.ToArray())
				{
					if (p.sentFrame == Time.frameCount)
						continue;
					FuzzNetRequest request = p.request;
					Func<FuzzNetRequest, FuzzNetResponse> handler;
					if (handlers.TryGetValue(request.GetType(), out handler))
					{
						FuzzNetResponse answer = handler(request);
						if (request.fuzznetError == null)
						{
							request.fuzznetResponse = request.CreateResponse();
							request.fuzznetResponse.Deserialise(Json.Deserialize(answer.Serialise()) as Dictionary<string, object>);
						}
					}
					else if (p.options.networkErrorAsFuzzNetError)
						request.fuzznetError = new FuzznetNetworkAccessError();
					else
						continue;
					pending.Remove(p);
					if (request.fuzznetRequestCompleteCallback != null)
						request.fuzznetRequestCompleteCallback(request);
				}
			}
		}
	}

	// Reading the values of a JSON object.
	internal static class JsonData
	{
		public static int Int(Dictionary<string, object> data, string key)
		{
			object value;
			return data.TryGetValue(key, out value) && value != null ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : 0;
		}

		public static long Long(Dictionary<string, object> data, string key)
		{
			object value;
			return data.TryGetValue(key, out value) && value != null ? Convert.ToInt64(value, CultureInfo.InvariantCulture) : 0L;
		}

		public static string String(Dictionary<string, object> data, string key)
		{
			object value;
			return data.TryGetValue(key, out value) ? value as string : null;
		}

		public static bool Bool(Dictionary<string, object> data, string key)
		{
			object value;
			return data.TryGetValue(key, out value) && value is bool && (bool)value;
		}

		public static List<object> List(Dictionary<string, object> data, string key)
		{
			object value;
			return data.TryGetValue(key, out value) && value is List<object> ? (List<object>)value : new List<object>();
		}

		public static T[] Array<T>(Dictionary<string, object> data, string key, Func<Dictionary<string, object>, T> read)
		{
			return List(data, key).ConvertAll(item => read((Dictionary<string, object>)item)).ToArray();
		}
	}
}

// Times as the server counts them: milliseconds since 1970 (UTC). The library declares it outside its namespace,
// where the scripts find it without naming FuzzNetClient.
public static class FuzzNetTime
{
	static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static DateTime UtcNow { get { return DateTime.UtcNow; } }

	public static long DateTimeToEpoch(DateTime time) { return DateTimeToEpoch(time, true); }

	// A local time is converted first, and so is one of unspecified kind with convertToUtc; otherwise its clock
	// reading is taken as UTC.
	public static long DateTimeToEpoch(DateTime time, bool convertToUtc)
	{
		DateTime utc = convertToUtc || time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : DateTime.SpecifyKind(time, DateTimeKind.Utc);
		return (long)(utc - Epoch).TotalMilliseconds;
	}

	public static DateTime EpochToDateTime(long epoch, bool localTime)
	{
		DateTime time = Epoch.AddMilliseconds(epoch);
		return localTime ? time.ToLocalTime() : time;
	}
}
