/*
 * Holds one shared native ad that other scripts read through the static instance set in Awake.
 * While enabled it listens to the ad events; availability callbacks take a portrait banner,
 * replacing it later only with a larger size. Failure and no-ad events are only logged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapdaqNativeAdsManager : MonoBehaviour {

    public static TapdaqNativeAdsManager instance = null;

    public TapdaqNativeAd nativeAd = null;
    private bool nativeAdCreated = false;

    private void OnEnable(){
		Tapdaq.didFailToLoadNative += Tapdaq_DidFailToLoadNative;
		Tapdaq.hasNoNativeAdvertAvailable += Tapdaq_HasNoNativeAdvertAvailable;
		Tapdaq.hasNativeAdvertsAvailableForAdUnit += Tapdaq_HasNativeAdvertsAvailableForAdUnit;
    }


	private void Tapdaq_HasNativeAdvertsAvailableForAdUnit(string adType, string adSize, string orientation)
    {
		// int.Parse throws on non-numeric strings, ending the handler before any ad is taken.
		int adtype = int.Parse (adType);
		int adsize = int.Parse (adSize);
		int orientacion = int.Parse (orientation);

		Debug.Log ("Ad type: " + (Tapdaq.TDNativeAdUnit)adtype);
		Debug.Log ("adsize: " + (Tapdaq.TDNativeAdSize)adsize);
		Debug.Log ("orientation: " + (Tapdaq.TDOrientation)orientacion);

		int BANNER = 3;
		int PORTRAIT = 0;
		// The first portrait banner is always taken; after that, a held size 1 is replaced by size
		// 2 but not by size 1 again.
		if (!nativeAdCreated || (nativeAd != null && adsize > (int)nativeAd.adSize))
        {
			
			if (orientacion == PORTRAIT && adtype == BANNER) {
				nativeAd = Tapdaq.GetNativeAd ((Tapdaq.TDNativeAdUnit)adtype, (Tapdaq.TDNativeAdSize)adsize, (Tapdaq.TDOrientation)orientacion); 

				nativeAdCreated = true;
			}
        }
    }

	private void Tapdaq_HasNoNativeAdvertAvailable()
    {
        Debug.Log("No available");
    }

	private void Tapdaq_DidFailToLoadNative()
    {
        Debug.Log("Failed to load");
    }
   
	/// <summary>
	/// Unsubscribing mirrors OnEnable, so a disabled manager gets no callbacks.
	/// </summary>
	private void OnDisable()
    {
		Tapdaq.didFailToLoadNative -= Tapdaq_DidFailToLoadNative;
		Tapdaq.hasNoNativeAdvertAvailable -= Tapdaq_HasNoNativeAdvertAvailable;
		Tapdaq.hasNativeAdvertsAvailableForAdUnit -= Tapdaq_HasNativeAdvertsAvailableForAdUnit;
    }
        
    // Use this for initialization
    void Awake () {
        instance = this;
        // Readers see an empty, non-null ad until one is fetched.
        nativeAd = new TapdaqNativeAd();
    }
	
	// Use this for initialization
	void Start () {

	}
	// Update is called once per frame
	void Update () {

	}
}
