// Stand-in for the Heyzap ads SDK: ads are always available; starting, fetching and showing print; a shown ad reports shown, then hidden (a rewarded video completed in between).
using UnityEngine;

namespace Heyzap
{
	public class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		/// <summary>
		/// The publisher id and options are ignored here, unlike in the SDK.
		/// </summary>
		public static void Start(string publisherId, int options) => Engine.Out.WriteLine("heyzap: started");
		public static void ShowMediationTestSuite() => Engine.Out.WriteLine("heyzap: test suite");
	}

	public class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);
		static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener l) => listener = l;
		public static void Fetch() => Engine.Out.WriteLine("heyzap: interstitial fetched");

		/// <summary>
		/// Both callbacks run before Show returns; the SDK sends them as the ad opens and closes.
		/// </summary>
		public static void Show()
		{
			Engine.Out.WriteLine("heyzap: interstitial shown");
			listener?.Invoke("show", "default");
			listener?.Invoke("hide", "default");
		}
	}

	public class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string adState, string adTag);
		static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener l) => listener = l;
		public static void Fetch() => Engine.Out.WriteLine("heyzap: rewarded video fetched");
		public static bool IsAvailable() => true;

		public static void Show()
		{
			Engine.Out.WriteLine("heyzap: rewarded video shown");
			listener?.Invoke("show", "default");
			listener?.Invoke("incentivized_result_complete", "default");
			listener?.Invoke("hide", "default");
		}
	}

	public class HZBannerShowOptions
	{
		public string Position;
	}

	public class HZBannerAd
	{
		public static void ShowWithOptions(HZBannerShowOptions options) => Engine.Out.WriteLine("heyzap: banner shown at " + options?.Position);
		public static void Hide() => Engine.Out.WriteLine("heyzap: banner hidden");
	}
}
