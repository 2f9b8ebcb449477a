// Stand-in for the Tapdaq ads SDK (global Tapdaq, TapdaqNativeAd): a listener to hasNativeAdvertsAvailableForAdUnit is offered the native ads at once, each with a blank creative; impressions and clicks print.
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

	// The ads on offer, in the SDK's numbers (unit, size, orientation).
	static readonly (int unit, int size, int orientation)[] Offers = { (0, 2, 0), (3, 0, 0), (3, 2, 1), (3, 1, 0), (1, 2, 0) };

	// Ads are always there, so these never come.
	public static event Action didFailToLoadNative { add { } remove { } }
	public static event Action hasNoNativeAdvertAvailable { add { } remove { } }
	public static event Action<string, string, string> hasNativeAdvertsAvailableForAdUnit
	{
		add { foreach (var o in Offers) value(o.unit.ToString(), o.size.ToString(), o.orientation.ToString()); }
		remove { }
	}

	// The offered ad: a blank creative of the unit's size.
	public static TapdaqNativeAd GetNativeAd(TDNativeAdUnit unit, TDNativeAdSize size, TDOrientation orientation) =>
		new TapdaqNativeAd { adSize = size, creativeImage = new Texture2D(320 * ((int)size + 1), 50 * ((int)size + 1)) };
	public static void SendNativeImpression(TapdaqNativeAd ad) => Engine.Out.WriteLine("tapdaq: impression " + ad.adSize);
	public static void SendNativeClick(TapdaqNativeAd ad) => Engine.Out.WriteLine("tapdaq: click " + ad.adSize);
}
