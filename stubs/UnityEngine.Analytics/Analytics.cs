// Stand-in for Unity Analytics (UnityEngine.Analytics): prints each custom event with its parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		/// <summary>
		/// Always Ok; Unity can refuse events with too many parameters.
		/// </summary>
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			var parts = (eventData ?? new Dictionary<string, object>()).OrderBy(kv => kv.Key, StringComparer.Ordinal)
				.Select(kv => kv.Key + "=" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
			Engine.Out.WriteLine("analytics: " + customEventName + " {" + string.Join(", ", parts) + "}");
			return AnalyticsResult.Ok;
		}
	}
}
