// Stand-in for the Parse server connection: the settings, and the JSON file that holds every object (reread on each call, so processes sharing it see each other's writes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Parse
{
	public static class ParseStandIn
	{
		public static string StorePath = Environment.GetEnvironmentVariable("PARSE_STORE") ?? "parse-store.json";
		public static string DeviceId = Environment.GetEnvironmentVariable("PARSE_DEVICE") ?? "device1";
		public static string ConfigPath = Environment.GetEnvironmentVariable("PARSE_CONFIG");

		// Forgets what this process holds (current user, installation, config, push handlers), as a fresh start would.
		public static void Reset()
		{
			ParseUser.Forget();
			ParseInstallation.current = null;
			ParseConfig.current = null;
			ParsePush.Forget();
		}
	}

	// The file: {"seq": n, "clock": time, "sessions": {device: userObjectId}, "classes": {className: [record]}};
	// a record is the object's fields plus objectId, createdAt, updatedAt.
	internal class Db
	{
		Dictionary<string, object> root;
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		internal static Db Load()
		{
			string path = ParseStandIn.StorePath;
			var root = File.Exists(path) ? MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
			return new Db { root = root ?? new Dictionary<string, object>() };
		}

		// Written aside and renamed, so another process never reads half a file.
		internal void Save()
		{
			string path = ParseStandIn.StorePath, temp = path + "." + Environment.ProcessId + ".tmp";
			File.WriteAllText(temp, JsonSerializer.Serialize(root, options));
			File.Move(temp, path, true);
		}

		Dictionary<string, object> Section(string key)
		{
			if (!(root.TryGetValue(key, out object v) && v is Dictionary<string, object> d)) root[key] = d = new Dictionary<string, object>();
			return d;
		}

		internal Dictionary<string, object> Sessions => Section("sessions");

		List<object> List(string cls)
		{
			var classes = Section("classes");
			if (!(classes.TryGetValue(cls, out object v) && v is List<object> l)) classes[cls] = l = new List<object>();
			return l;
		}

		internal IEnumerable<Dictionary<string, object>> Records(string cls) => List(cls).Cast<Dictionary<string, object>>();

		internal Dictionary<string, object> Find(string cls, string id) => Records(cls).FirstOrDefault(r => Equals(r["objectId"], id));

		internal Dictionary<string, object> First(string cls, string key, object value) => Records(cls).FirstOrDefault(r => Equals(Field(r, key), value));

		internal static object Field(Dictionary<string, object> r, string key) => r.TryGetValue(key, out object v) ? v : null;

		internal void Remove(string cls, Dictionary<string, object> r) => List(cls).Remove(r);

		internal Dictionary<string, object> Add(string cls)
		{
			long seq = (root.TryGetValue("seq", out object s) ? Convert.ToInt64(s) : 0) + 1;
			root["seq"] = seq;
			string now = Now();
			var r = new Dictionary<string, object> { { "objectId", "o" + seq.ToString("D9") }, { "createdAt", now }, { "updatedAt", now } };
			List(cls).Add(r);
			return r;
		}

		// UTC time, strictly increasing within the file, so "createdAt" orders objects as they were made.
		internal string Now()
		{
			DateTime t = DateTime.UtcNow;
			if (root.TryGetValue("clock", out object c) && c is string last && Time(last) >= t) t = Time(last).AddMilliseconds(1);
			return (string)(root["clock"] = t.ToString("o", CultureInfo.InvariantCulture));
		}

		internal static DateTime Time(string s) => DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
	}
}
