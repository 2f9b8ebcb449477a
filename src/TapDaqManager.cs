using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the native ad held by TapdaqNativeAdsManager and reports its events; the manager's Awake
/// must run first or instance is null.
/// </summary>
public class TapDaqManager : MonoBehaviour {
    public Image adPlaceholder;

	public void onTapDaqClick(){
		TapdaqNativeAd tapDaqNativeAd = TapdaqNativeAdsManager.instance.nativeAd;
		if (tapDaqNativeAd != null) {
			// The impression was reported when the ad was shown, in Start.
			Tapdaq.SendNativeClick (tapDaqNativeAd);
		}
	}
    // Use this for initialization
    void Start () {
		TapdaqNativeAd tapDaqNativeAd = TapdaqNativeAdsManager.instance.nativeAd;
		if (tapDaqNativeAd != null) {
            if (tapDaqNativeAd.creativeImage != null)
            {
                var creativeW = tapDaqNativeAd.creativeImage.width;
                var creativeH = tapDaqNativeAd.creativeImage.height;

                // Pixels-per-unit of 1 and a full-texture rect map the creative one texel per
                // unit, pivoted at its centre.
                adPlaceholder.sprite = Sprite.Create(tapDaqNativeAd.creativeImage, new Rect(0f, 0f, creativeW, creativeH), new Vector2(0.5f, 0.5f), 1f); //1st create a sprite from the tapdaq creativeImage texture
                Tapdaq.SendNativeImpression (tapDaqNativeAd);
            }
            else
            {
                // Without a creative image there is nothing to show, so the placeholder hides
                // itself.
                gameObject.SetActive(false);
                return;
            }

        }
		else{
			this.gameObject.SetActive (false);
			return;
		}
    }

	// Update is called once per frame
	void Update () {
	}
}
