/*
 * Discontinued ad error codes and a placement callback, both marked obsolete, so using either
 * produces a compiler warning.
 */
using System;

namespace Batch
{
	[Obsolete("Batch Ads has been discontinued")]
	public enum AdsError
	{
		NETWORK_ERROR,
		NO_AD_AVAILABLE,
		UNKNOWN_PLACEMENT,
		UNEXPECTED_ERROR
	}

	[Obsolete("Use InterstitialReadyHandler")]
	public delegate void AdAvailableForPlacementHandler(string placement);
}
