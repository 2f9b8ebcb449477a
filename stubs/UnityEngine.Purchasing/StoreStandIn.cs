// Stand-in for Unity IAP (UnityEngine.Purchasing): billing answers unpaid; only a test's own PayNext() makes the next purchase succeed.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public static class StoreStandIn
	{
		static int paid;
		static readonly List<string> owned = new List<string>();

		public static IEnumerable<string> Owned => owned;

		public static void PayNext() => paid++;
		internal static void Forget() { paid = 0; owned.Clear(); }   // a new run: nothing paid or owned

		public static bool Purchase(string productId)
		{
			if (paid == 0)
			{
				Engine.Out.WriteLine("purchase " + productId + ": failed (unpaid)");
				return false;
			}
			paid--;
			owned.Add(productId);
			Engine.Out.WriteLine("purchase " + productId + ": paid");
			return true;
		}
	}
}
