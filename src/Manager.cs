using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Batch;
using Facebook.Unity;

/// <summary>
/// Survives scene loads. It initializes Facebook and Batch, then opens the menu scene.
/// </summary>
public class Manager : MonoBehaviour {
	UIPack uiPack;
	// Use this for initialization
	void Awake() {
		DontDestroyOnLoad(gameObject);
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity);
		} else {
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}


	private void InitCallback () {
		if (FB.IsInitialized) {
			// Signal an app activation App Event
			FB.ActivateApp();
		}
		else {
			MyDebug.LogI ("Failed to Initialize the Facebook SDK");
		}
	}

	/// <summary>
	/// Stops game time while Facebook UI covers the game.
	/// </summary>
	private void OnHideUnity (bool isGameShown) {
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	void Start () {
		// Looked up again when an offer arrives (the menu is built later).
		uiPack = FindObjectOfType<UIPack>();
		// The handler is subscribed before StartPlugin, so it is already attached when the plugin
		// starts.
		BatchPlugin.instance.Unlock.RedeemAutomaticOffer += BatchRedeemAutomaticOffer;
		Config config = new Config();
		config.AndroidAPIKey = "YOUR_BATCH_API_KEY";
		BatchPlugin.instance.StartPlugin(config);
		StartCoroutine (loadMenuScene());
	}

	void OnApplicationPause(bool paused) {
		if (!paused) { // app resumed
			//reactivate app for FB analytics
			if (FB.IsInitialized) {
				FB.ActivateApp();
			} else {
				//Handle FB.Init
				FB.Init( () => {
					FB.ActivateApp();
				} );
			}
		}
	}

	private IEnumerator loadMenuScene(){
		yield return new WaitForSeconds (0.7f);
		Resources.UnloadUnusedAssets ();
		SceneManager.LoadScene("MenuScene");
	}

	private void BatchRedeemAutomaticOffer(Offer offer)
	{
		Debug.Log("BatchRedeemAutomaticOffer");
		uiPack = FindObjectOfType<UIPack>();

		// Récupérer les Feature de l'Offer
		foreach(Feature feature in offer.Features)
		{
			switch(feature.Reference)
			{
				case "NO_ADS":
				ADSManager.instance.removeadsForBatch();
				break;
					
				case "XMAS_PREMIUM_PACK": // Give Premium for XMASWinter
				// The unlock pref is saved before the UI refresh, so it persists even if the
				// refresh fails.
				PlayerPrefs.SetInt("ChristmasLOCK",1);	
				PlayerPrefs.Save();
				uiPack.OpenPremiumPacks();//perform unlock premium pack in xMasWinter
				break;

				case "TOKYO_PREMIUM_PACK":
				PlayerPrefs.SetInt("TokyoLOCK",1);	
				PlayerPrefs.Save();
				uiPack.OpenPremiumPacks();//perform unlock premium pack in tokyo
				break;
				
				case "PARIS_PREMIUM_PACK":
				PlayerPrefs.SetInt("ParisLOCK",1);	
				PlayerPrefs.Save();
				uiPack.OpenPremiumPacks();//perform unlock premium pack in paris
				break;

				case "LONDON_PREMIUM_PACK":
				PlayerPrefs.SetInt("LondonLOCK",1);	
				PlayerPrefs.Save();
				uiPack.OpenPremiumPacks();//perform unlock premium pack in london
				break;

				default:
				break;
			}
		}

		// Every offer must carry "reward_message". A missing key throws after the features have
		// already been applied.
		Dictionary<string, string> param = offer.AdditionalParameters;
		
		string msg = param["reward_message"];

		GameManager.instance.serverHasMessage = true;
		GameManager.instance.serverMessage = msg.ToString ();
	}
}
