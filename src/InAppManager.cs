using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through the store; only a paid one grants its item, then runs onPurchaseSuccess with the product id.
/// </summary>
public class InAppManager : MonoBehaviour, IStoreListener {
	public static InAppManager instance = null;
	public const string HINT5 = "hint5";
	public const string HINT20 = "hint20";
	public const string HINT100 = "hint100";
	public const string REMOVEADS = "removeads";
	public const string UNLOCKALLPACKS = "unlockallpacks";
	public const string UNLIMITEDSLOT = "unlimitedslot";
	// A premium pack's product id is its lower-case name plus "pack", e.g. "tokyopack".
	public const string PACK = "pack";

	public Action<string> onPurchaseSuccess;
	PauseSettings pauseSettings;
	StateType stateTmp;
	ScreenManager.ScreenType screenTmp;
	IStoreController storeController;

	void Awake () {
		instance = this;
	}

	void Start () {
		ConfigurationBuilder builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		builder.AddProduct (HINT5, ProductType.Consumable);
		builder.AddProduct (HINT20, ProductType.Consumable);
		builder.AddProduct (HINT100, ProductType.Consumable);
		builder.AddProduct (REMOVEADS, ProductType.NonConsumable);
		builder.AddProduct (UNLOCKALLPACKS, ProductType.NonConsumable);
		builder.AddProduct (UNLIMITEDSLOT, ProductType.NonConsumable);
		for (int i = 0; i < Const.PREMIUM_PACK_NAME.Length; i++) {
			builder.AddProduct (Const.PREMIUM_PACK_NAME [i].ToLower () + PACK, ProductType.NonConsumable);
		}
		UnityPurchasing.Initialize (this, builder);
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
		storeController = controller;
	}

	public void OnInitializeFailed (InitializationFailureReason error) {
		Debug.Log ("store not initialized: " + error);
	}

	public void buyHINT5 () { Buy (HINT5); }
	public void buyHINT20 () { Buy (HINT20); }
	public void buyHINT100 () { Buy (HINT100); }
	public void OnClickRemoveADS () { Buy (REMOVEADS); }
	public void OnClickBuyUnlockAllPacks () { Buy (UNLOCKALLPACKS); }
	public void PurchaseUnlimitedSlot () { Buy (UNLIMITEDSLOT); }
	public void OnClickBuyTokyoPack () { Buy ("tokyo" + PACK); }
	public void OnClickBuyLondonPack () { Buy ("london" + PACK); }
	public void OnClickBuyParisPack () { Buy ("paris" + PACK); }
	public void OnClickBuyChristmasPack () { Buy ("christmas" + PACK); }
	public void OnClickBuyPisaPack () { Buy ("pisa" + PACK); }
	public void OnClickBuyKidPack () { Buy ("kid" + PACK); }
	public void OnClickBuyMoscowPack () { Buy ("moscow" + PACK); }

	/// <summary>
	/// Remembered so the Remove-Ads button hides as soon as that purchase succeeds.
	/// </summary>
	public void setObjPausetting (PauseSettings pause) {
		pauseSettings = pause;
	}

	/// <summary>
	/// Owned purchases are granted again; hints are used up, so they are not restored.
	/// </summary>
	public void RestorePurchases () {
		if (storeController == null) {
			return;
		}
		foreach (Product product in storeController.products.all) {
			if (product.hasReceipt && product.definition.type == ProductType.NonConsumable) {
				Grant (product.definition.id);
			}
		}
	}

	/// <summary>
	/// Applies an unlock-all that was bought: UNLOCKED_ALL_PACKS is set only where that purchase is granted.
	/// </summary>
	public void OnUnlockAllPacks () {
		if (PlayerPrefs.GetInt ("UNLOCKED_ALL_PACKS", 0) == 0) {
			return;
		}
		for (int i = 0; i < Const.PREMIUM_PACK_NAME.Length; i++) {
			PlayerPrefs.SetInt (Const.PREMIUM_PACK_NAME [i] + "LOCK", 1);
		}
		PlayerPrefs.Save ();
		UIPack uiPack = FindObjectOfType<UIPack> ();
		if (uiPack != null) {
			uiPack.btnUnlockPacks.SetActive (false);
			uiPack.OpenPremiumPacks ();
		}
	}

	/// <summary>
	/// Opens the hint store as PackManager.buyHint does; storeBackClick restores the saved state.
	/// </summary>
	public void buyHint (GameObject store) {
		stateTmp = GameManager.instance.stateType;
		screenTmp = ScreenManager.instance.screenType;
		GameManager.instance.stateType = StateType.PAUSE;
		store.SetActive (true);
		Transform scaleStore = store.transform.GetChild (0);
		scaleStore.localScale = Vector2.zero;
		Go.to (scaleStore, 0.3f, new GoTweenConfig ().scale (1));
	}

	public void storeBackClick (GameObject store) {
		Go.to (store.transform.GetChild (0), 0.3f, new GoTweenConfig ().scale (0)).setOnCompleteHandler (c => {
			GameManager.instance.stateType = stateTmp;
			ScreenManager.instance.screenType = screenTmp;
			ScreenManager.instance.preScreen.Remove (store);
			store.SetActive (false);
			// The board was paused by UIGameManager.onSuggest when it opened the store.
			if (UIGameManager.instance != null) {
				UIGameManager.instance.pack.pauseGame = false;
				UIGameManager.instance.pack.pauseTimer = false;
			}
		});
	}

	void Buy (string id) {
		if (storeController == null) {
			return;
		}
		storeController.InitiatePurchase (id);
	}

	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e) {
		string id = e.purchasedProduct.definition.id;
		Grant (id);
		AnalyticsManager.instance.PurchasedItem (id);
		if (onPurchaseSuccess != null) {
			onPurchaseSuccess (id);
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed (Product product, PurchaseFailureReason reason) {
	}

	void Grant (string id) {
		switch (id) {
		case HINT5:
			AddHints (5);
			break;
		case HINT20:
			AddHints (20);
			break;
		case HINT100:
			AddHints (100);
			break;
		case REMOVEADS:
			ADSManager.instance.removeads ();
			if (pauseSettings != null) {
				pauseSettings.CheckAndHideButton ();
			}
			break;
		case UNLOCKALLPACKS:
			PlayerPrefs.SetInt ("UNLOCKED_ALL_PACKS", 1);
			OnUnlockAllPacks ();
			break;
		case UNLIMITEDSLOT:
			// MultiplayerManager reads the key only at Start, so the running one is raised too.
			PlayerPrefs.SetString ("UNLIMITEDSLOT", "YES");
			PlayerPrefs.Save ();
			MultiplayerManager.instance.slot = 9999;
			break;
		default:
			for (int i = 0; i < Const.PREMIUM_PACK_NAME.Length; i++) {
				if (Const.PREMIUM_PACK_NAME [i].ToLower () + PACK == id) {
					PlayerPrefs.SetInt (Const.PREMIUM_PACK_NAME [i] + "LOCK", 1);
					PlayerPrefs.Save ();
					UIPack uiPack = FindObjectOfType<UIPack> ();
					if (uiPack != null) {
						uiPack.OpenPremiumPacks ();
					}
				}
			}
			break;
		}
	}

	void AddHints (int n) {
		PlayerPrefs.SetInt ("HINT", PlayerPrefs.GetInt ("HINT", 5) + n);
		PlayerPrefs.Save ();
	}
}
