// Stand-in for the Batch SDK's unlock part (BatchPlugin, Config, Offer, Feature): StartPlugin does nothing; an offer arrives only from a test's own call.
using System.Collections.Generic;
using UnityEngine;

namespace Batch
{
	public delegate void RedeemAutomaticOfferHandler(Offer offer);

	public class Config
	{
		public string AndroidAPIKey;
	}

	public class Feature
	{
		public string Reference { get; set; }
	}

	public class Offer
	{
		public List<Feature> Features { get; set; } = new List<Feature>();
		public Dictionary<string, string> AdditionalParameters { get; set; } = new Dictionary<string, string>();
	}

	public class UnlockModule
	{
		public event RedeemAutomaticOfferHandler RedeemAutomaticOffer;

		// Test hook: hands an offer to the subscribers as the service would.
		public void DeliverOfferForTest(Offer offer) => RedeemAutomaticOffer?.Invoke(offer);
		internal void Forget() => RedeemAutomaticOffer = null;
	}

	public class BatchPlugin
	{
		public static BatchPlugin instance { get; } = new BatchPlugin();

		public UnlockModule Unlock { get; } = new UnlockModule();

		public void StartPlugin(Config config) => Engine.Out.WriteLine("batch: started");
	}
}
