/*
 * Native ad callback signatures: plain and error forms, internal forms with a leading integer id,
 * and one validation callback taking a success flag.
 */
namespace AudienceNetwork
{
	public delegate void FBNativeAdBridgeCallback();

	public delegate void FBNativeAdBridgeErrorCallback(string error);

	internal delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);

	internal delegate void FBNativeAdBridgeExternalCallback(int uniqueId);

	public delegate void FBNativeAdHandlerValidationCallback(bool success);
}
