// Stand-in for MiniJSON: hands on to System.Text.Json (objects -> Dictionary<string,object>, arrays -> List<object>, numbers -> long/double).
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static string Serialize(object obj) => JsonSerializer.Serialize(obj, options);

		// Like the original, bad or empty input gives null instead of throwing.
		public static object Deserialize(string json)
		{
			if (string.IsNullOrEmpty(json)) return null;
			try { using (var doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement); }
			catch (JsonException) { return null; }
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) d[p.Name] = ToObject(p.Value);
					return d;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (var v in e.EnumerateArray()) l.Add(ToObject(v));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
