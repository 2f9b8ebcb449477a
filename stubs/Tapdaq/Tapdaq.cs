// Stand-in for the Tapdaq ads SDK (global Tapdaq, TapdaqNativeAd): no native ad; its events fire only from a test's own Raise call.
using System;
using UnityEngine;

public class TapdaqNativeAd
{
	public Tapdaq.TDNativeAdSize adSize;
	public Texture2D creativeImage;
}

public class Tapdaq
{
	public enum TDNativeAdUnit { Square, Newsfeed, Fullscreen, Banner }
	public enum TDNativeAdSize { Small, Medium, Large }
	public enum TDOrientation { Portrait, Landscape }

	public static event Action didFailToLoadNative;
	public static event Action hasNoNativeAdvertAvailable;
	public static event Action<string, string, string> hasNativeAdvertsAvailableForAdUnit;

	public static TapdaqNativeAd GetNativeAd(TDNativeAdUnit unit, TDNativeAdSize size, TDOrientation orientation) => null;
	public static void SendNativeImpression(TapdaqNativeAd ad) { }
	public static void SendNativeClick(TapdaqNativeAd ad) { }

	// Test hooks.
	public static void RaiseDidFailToLoadNative() => didFailToLoadNative?.Invoke();
	public static void RaiseHasNoNativeAdvertAvailable() => hasNoNativeAdvertAvailable?.Invoke();
	public static void RaiseHasNativeAdvertsAvailableForAdUnit(string adType, string adSize, string orientation) => hasNativeAdvertsAvailableForAdUnit?.Invoke(adType, adSize, orientation);
}
