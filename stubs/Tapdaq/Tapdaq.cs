// Stand-in for the Tapdaq ads SDK (global Tapdaq, TapdaqNativeAd): no native ad unless a test's own Raise call offers one; impressions and clicks print.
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

	// The offered ad: a blank creative of the unit's size.
	public static TapdaqNativeAd GetNativeAd(TDNativeAdUnit unit, TDNativeAdSize size, TDOrientation orientation) =>
		new TapdaqNativeAd { adSize = size, creativeImage = new Texture2D(320 * ((int)size + 1), 50 * ((int)size + 1)) };
	public static void SendNativeImpression(TapdaqNativeAd ad) => Engine.Out.WriteLine("tapdaq: impression " + ad.adSize);
	public static void SendNativeClick(TapdaqNativeAd ad) => Engine.Out.WriteLine("tapdaq: click " + ad.adSize);
	internal static void Forget() { didFailToLoadNative = null; hasNoNativeAdvertAvailable = null; hasNativeAdvertsAvailableForAdUnit = null; }

	// Test hooks.
	public static void RaiseDidFailToLoadNative() => didFailToLoadNative?.Invoke();
	public static void RaiseHasNoNativeAdvertAvailable() => hasNoNativeAdvertAvailable?.Invoke();
	public static void RaiseHasNativeAdvertsAvailableForAdUnit(string adType, string adSize, string orientation) => hasNativeAdvertsAvailableForAdUnit?.Invoke(adType, adSize, orientation);
}
