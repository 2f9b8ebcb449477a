/*
 * Obsolete placement load-failure callback; any use triggers a compiler warning.
 */
using System;

namespace Batch
{
	[Obsolete("Use FailedToLoadInterstitialForPlacementHandler")]
	public delegate void FailedToLoadAdForPlacementHandler(string placement);
}
