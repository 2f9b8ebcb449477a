/*
 * Ad view callback signatures: public ones take nothing or an error string, internal ones put an
 * integer id first.
 */
namespace AudienceNetwork
{
	public delegate void FBAdViewBridgeCallback();

	public delegate void FBAdViewBridgeErrorCallback(string error);

	internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);

	internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
}
