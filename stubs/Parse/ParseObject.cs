// Stand-in for Parse's ParseObject, ParseUser and ParseInstallation, kept in the file that ParseStandIn names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseObject
	{
		internal readonly Dictionary<string, object> data = new Dictionary<string, object>();
		internal readonly HashSet<string> dirty = new HashSet<string>();

		public ParseObject(string className) { ClassName = className; }

		public string ClassName { get; }
		public string ObjectId { get; internal set; }
		public DateTime? CreatedAt { get; internal set; }
		public bool IsDirty => ObjectId == null || dirty.Count > 0;

		// A missing key throws KeyNotFoundException, as in Parse.
		public object this[string key]
		{
			get => data[key];
			set { data[key] = value; dirty.Add(key); }
		}

		public bool ContainsKey(string key) => data.ContainsKey(key);

		public T Get<T>(string key) => To<T>(this[key]);

		public bool TryGetValue<T>(string key, out T result)
		{
			result = default;
			if (!data.TryGetValue(key, out object v)) return false;
			try { result = To<T>(v); return true; }
			catch (InvalidCastException) { return false; }
		}

		// Parse's conversions: primitives through Convert ("3" -> 3, 2.5 -> 2.5f), lists and maps to the asked interface.
		internal static T To<T>(object v)
		{
			if (v is T t) return t;
			if (v == null) return default;
			Type type = typeof(T);
			if (type.IsPrimitive) return (T)Convert.ChangeType(v, type, CultureInfo.InvariantCulture);
			if (v is IList list && type.IsAssignableFrom(typeof(List<object>))) return (T)(object)list.Cast<object>().ToList();
			if (v is IDictionary map && type.IsAssignableFrom(typeof(Dictionary<string, object>)))
				return (T)(object)map.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => map[k]);
			throw new InvalidCastException("Cannot convert " + v.GetType().Name + " to " + type.Name);
		}

		public Task SaveAsync() => Run(() => Save(this));

		public Task<ParseObject> FetchAsync()
		{
			try
			{
				Load(Db.Load().Find(ClassName, ObjectId) ?? throw NotFound());
				return Task.FromResult(this);
			}
			catch (ParseException e) { return Task.FromException<ParseObject>(e); }
		}

		public Task DeleteAsync() => Run(() =>
		{
			var db = Db.Load();
			db.Remove(ClassName, db.Find(ClassName, ObjectId) ?? throw NotFound());
			db.Save();
		});

		public static ParseQuery<ParseObject> GetQuery(string className) => new ParseQuery<ParseObject>(className);

		/// <summary>
		/// The action finishes before the task is returned, so every save, fetch and delete here is
		/// done synchronously; the Parse SDK completes its tasks after the server answers.
		/// </summary>
		internal static Task Run(Action a)
		{
			try { a(); return Task.CompletedTask; }
			catch (ParseException e) { return Task.FromException(e); }
		}

		internal static ParseException NotFound() => new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");

		internal static ParseObject FromRecord(string cls, Dictionary<string, object> r)
		{
			ParseObject o = cls == "_User" ? new ParseUser() : cls == "_Installation" ? new ParseInstallation() : new ParseObject(cls);
			o.Load(r);
			return o;
		}

		void Load(Dictionary<string, object> r)
		{
			data.Clear();
			dirty.Clear();
			foreach (var kv in r)
				if (kv.Key != "password") SetField(kv.Key, kv.Value);
		}

		void SetField(string key, object value)
		{
			switch (key)
			{
				case "objectId": ObjectId = (string)value; break;
				case "createdAt": CreatedAt = Db.Time((string)value); break;
				case "updatedAt": break;
				default: data[key] = value; break;
			}
		}

		// Sends the changed keys (all of them for a new object), lets the server react, then takes
		// the server's values for the keys it did not send.
		internal static void Save(ParseObject o)
		{
			var db = Db.Load();
			var r = o.ObjectId == null ? db.Add(o.ClassName) : db.Find(o.ClassName, o.ObjectId) ?? throw NotFound();
			var sent = new HashSet<string>(o.ObjectId == null ? o.data.Keys : o.dirty);
			foreach (string k in sent) r[k] = o.data[k];
			r["updatedAt"] = db.Now();
			ParseServer.AfterSave(db, o.ClassName, r);
			db.Save();
			foreach (var kv in r)
				if (!sent.Contains(kv.Key) && kv.Key != "password") o.SetField(kv.Key, kv.Value);
			o.dirty.Clear();
		}
	}

	public class ParseUser : ParseObject
	{
		static ParseUser current;
		static bool loaded;

		public ParseUser() : base("_User") { }

		public string Username
		{
			get => TryGetValue("username", out string u) ? u : null;
			set => this["username"] = value;
		}

		public string Password { set => this["password"] = value; }

		// Kept per device in the file, as the real SDK keeps it on the device.
		public static ParseUser CurrentUser
		{
			get
			{
				if (!loaded)
				{
					loaded = true;
					var db = Db.Load();
					var r = db.Sessions.TryGetValue(ParseStandIn.DeviceId, out object id) ? db.Find("_User", id as string) : null;
					current = r == null ? null : (ParseUser)FromRecord("_User", r);
				}
				return current;
			}
		}

		internal static void SetCurrent(ParseUser user)
		{
			current = user;
			loaded = true;
			var db = Db.Load();
			db.Sessions[ParseStandIn.DeviceId] = user.ObjectId;
			db.Save();
		}

		internal static void Forget() { current = null; loaded = false; }

		/// <summary>
		/// Only a taken username is refused here; the Parse SDK also refuses an empty username or
		/// password before sending.
		/// </summary>
		public Task SignUpAsync() => Run(() =>
		{
			if (Db.Load().First("_User", "username", Username) != null)
				throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username.");
			Save(this);
			SetCurrent(this);
		});

		/// <summary>
		/// The lookup reads the local file; the Parse SDK sends the credentials to the server,
		/// which does the check.
		/// </summary>
		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			var r = Db.Load().Records("_User").FirstOrDefault(u => Equals(Db.Field(u, "username"), username) && Equals(Db.Field(u, "password"), password));
			if (r == null) return Task.FromException<ParseUser>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "invalid login parameters"));
			var user = (ParseUser)FromRecord("_User", r);
			SetCurrent(user);
			return Task.FromResult(user);
		}
	}

	public class ParseInstallation : ParseObject
	{
		internal static ParseInstallation current;

		public ParseInstallation() : base("_Installation") { }

		// One per device id; the device token is the device id.
		public static ParseInstallation CurrentInstallation
		{
			get
			{
				if (current != null) return current;
				var r = Db.Load().First("_Installation", "installationId", ParseStandIn.DeviceId);
				if (r != null) return current = (ParseInstallation)FromRecord("_Installation", r);
				current = new ParseInstallation();
				current["installationId"] = current["deviceToken"] = ParseStandIn.DeviceId;
				return current;
			}
		}

		public string DeviceToken => TryGetValue("deviceToken", out string t) ? t : null;

		public string TimeZone
		{
			get => TryGetValue("timeZone", out string z) ? z : null;
			set => this["timeZone"] = value;
		}

		public int Badge
		{
			get => TryGetValue("badge", out int b) ? b : 0;
			set => this["badge"] = value;
		}
	}
}
