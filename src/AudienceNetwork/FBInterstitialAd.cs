/*
 * Interstitial ad callback signatures, in plain and error forms, with internal variants that add a
 * leading integer id.
 */
namespace AudienceNetwork
{
	public delegate void FBInterstitialAdBridgeCallback();

	public delegate void FBInterstitialAdBridgeErrorCallback(string error);

	internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);

	internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
}
