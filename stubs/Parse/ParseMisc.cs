// Stand-in for Parse's ParseException, ParseConfig, ParsePush, ParseFacebookUtils and ParseCloud.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseException : Exception
	{
		public enum ErrorCode { ObjectNotFound = 101, ScriptFailed = 141, UsernameTaken = 202 }

		public ParseException(ErrorCode code, string message) : base(message) { Code = code; }

		public ErrorCode Code { get; }
	}

	// Values come from the JSON file ParseStandIn.ConfigPath names (env PARSE_CONFIG); none when there is none.
	public class ParseConfig
	{
		internal static ParseConfig current;
		readonly IDictionary<string, object> values;

		ParseConfig(IDictionary<string, object> values) { this.values = values; }

		public static ParseConfig CurrentConfig => current ?? (current = new ParseConfig(new Dictionary<string, object>()));

		public static Task<ParseConfig> GetAsync()
		{
			string path = ParseStandIn.ConfigPath;
			var values = !string.IsNullOrEmpty(path) && File.Exists(path) ? MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
			current = new ParseConfig(values ?? new Dictionary<string, object>());
			return Task.FromResult(current);
		}

		// A missing key throws KeyNotFoundException, as in Parse.
		public T Get<T>(string key) => ParseObject.To<T>(values[key]);
	}

	public class ParsePushNotificationEventArgs : EventArgs
	{
		internal ParsePushNotificationEventArgs(IDictionary<string, object> payload, string json) { Payload = payload; StringPayload = json; }

		public IDictionary<string, object> Payload { get; }
		public string StringPayload { get; }
	}

	public static class ParsePush
	{
		public static event EventHandler<ParsePushNotificationEventArgs> ParsePushNotificationReceived;

		// The device's part: the host calls this to deliver a push whose payload is a JSON object.
		public static void Deliver(string json)
		{
			var payload = MiniJSON.Json.Deserialize(json) as IDictionary<string, object> ?? new Dictionary<string, object>();
			ParsePushNotificationReceived?.Invoke(null, new ParsePushNotificationEventArgs(payload, json));
		}

		internal static void Forget() => ParsePushNotificationReceived = null;
	}

	// A linked user carries "facebookId".
	public static class ParseFacebookUtils
	{
		public static bool IsLinked(ParseUser user) => user != null && user.ContainsKey("facebookId");

		/// <summary>
		/// The token and expiration are ignored here; the Parse SDK saves them in the user's
		/// authData.
		/// </summary>
		public static Task LinkAsync(ParseUser user, string facebookId, string accessToken, DateTime expiration)
		{
			user["facebookId"] = facebookId;
			return user.SaveAsync();
		}

		public static Task<ParseUser> LogInAsync(string facebookId, string accessToken, DateTime expiration)
		{
			var r = Db.Load().First("_User", "facebookId", facebookId);
			ParseUser user;
			if (r != null) user = (ParseUser)ParseObject.FromRecord("_User", r);
			else
			{
				user = new ParseUser { Username = facebookId };
				user["facebookId"] = facebookId;
				ParseObject.Save(user);
			}
			ParseUser.SetCurrent(user);
			return Task.FromResult(user);
		}
	}

	public static class ParseCloud
	{
		/// <summary>
		/// The function runs in process before a finished task is returned; the Parse SDK calls the
		/// server and completes later.
		/// </summary>
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
		{
			try { return Task.FromResult((T)ParseServer.Call(name, parameters)); }
			catch (ParseException e) { return Task.FromException<T>(e); }
		}
	}
}
