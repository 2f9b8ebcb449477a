/*
 * Tracks which screen or dialog is showing and turns the Android back key, read by Unity as
 * Escape, into the matching close or back action. screenType selects the action, and preScreen
 * holds the screen objects those actions receive, with the current screen last. Awake also makes
 * sure a hint count is stored before anything reads it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenManager : MonoBehaviour
{
	public enum ScreenType
	{
		MAINMENU, SINGLEMENU, PACKMENU, CHOOSELEVELMENU, PACKGAME, SETTINGSMENU, CREDITS, ONLINE, HOWTOPLAY,
		BUYHINTMENU,DIALOGEXITGAME, DIALOGSCREEN, DIALOGINVITE, DIALOGRESTORE, DIALOGSERVERMESSAGE, PAUSEGAME, TUTORIAL_STARS, QUIT_MULTI
	}

	public static ScreenManager instance = null;
	public GameObject menuIndex;
	private GameObject Dialog;
	/// <summary>
	/// Handlers get the last entry or, for the pack and level menus, the one before it; backKey
	/// needs the list to be that long, or the indexer throws.
	/// </summary>
	public List<GameObject> preScreen;
	public ScreenType screenType;

	// Use this for initialization
	void Awake ()
	{
		preScreen = new List<GameObject> ();
		screenType = ScreenType.MAINMENU;
		instance = this;
		
		// First launch stores 5 hints; later launches write the stored value back unchanged.
		if(!PlayerPrefs.HasKey("HINT")){
			PlayerPrefs.SetInt("HINT", 5);	
		} else {
			PlayerPrefs.SetInt ("HINT", PlayerPrefs.GetInt ("HINT"));
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Fills progress keys for packs from index 2 on: six keys per pack, each listing 25
	/// consecutive levels, e.g. key packName2 holds 26-3, through 50-3, and the pack key itself
	/// holds 1- through 150-.
	/// </summary>
	void saveForTest(){
		PlayerPrefs.SetInt ("HINT", 999);
		PlayerPrefs.SetInt ("TUTORIAL", 1);
		for (int j = 2; j < Const.NOMAL_PACK_NAME.Length; j++) {
			string packKey = Const.NOMAL_PACK_NAME[j];
			for(int i = 1; i <= 6; i++){
				string longKey = packKey + i;
				string testValue = string.Empty;
				for(int z = 1; z <= 25; z++){
					string key = ((i - 1) * 25 + z).ToString ();
					testValue += key + "-3,";
				}
				PlayerPrefs.SetString(longKey, testValue);
				
			}
			//		check the current pack position
			string testShowValue = string.Empty;
			for(int i=1; i <= 150;i++){
				testShowValue = testShowValue + i + "-";
			}
			PlayerPrefs.SetString(packKey, testShowValue);
		}
		
		PlayerPrefs.Save();
	}
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) { // handle event escape button android
			backKey ();
		}
	}

	public void backKey ()
	{
		// Reads the state through the static instance, which each Awake sets to the newest
		// ScreenManager.
		switch (instance.screenType) {
		case ScreenType.MAINMENU: // in mainmenu activity
			// The exit dialog is built from a Resources prefab and parented under the UImanager
			// without keeping world position; switching the state makes a second back press answer
			// No.
			Dialog = Resources.Load ("Dialog/UIDialogTwoButton") as GameObject;
				GameObject exitDialog = Instantiate (Dialog);
			    exitDialog.transform.SetParent (FindObjectOfType<UImanager> ().transform, false);
				screenType = ScreenType.DIALOGEXITGAME;
			break;
		case ScreenType.SINGLEMENU:
			break;
		case ScreenType.PACKMENU:
			// Passes the screen before the current one, so the handler can go back to it.
			FindObjectOfType<UIPack> ().onBackClick (instance.preScreen [instance.preScreen.Count - 2]);
			break;
		case ScreenType.CHOOSELEVELMENU:
			FindObjectOfType<LevelSelection> ().onPackBackClick (instance.preScreen [instance.preScreen.Count - 2]);
			break;
		case ScreenType.PACKGAME:
			UIGameManager.instance.OnClickOption ();
			break;
		case ScreenType.DIALOGSERVERMESSAGE:
			FindObjectOfType<UIDialogOK> ().CloseDialog (instance.preScreen [instance.preScreen.Count - 1]);
			break;
		case ScreenType.CREDITS:
			FindObjectOfType<CreditsManager> ().OnBackClickCredits (instance.preScreen [instance.preScreen.Count - 1].GetComponent<Animator> ());
			break;
		case ScreenType.SETTINGSMENU:
			FindObjectOfType<Settings> ().OnClickClose (instance.preScreen [instance.preScreen.Count - 1]);
			break;
		case ScreenType.DIALOGSCREEN:
			FindObjectOfType<UIDialogOK> ().CloseDialog (instance.preScreen [instance.preScreen.Count - 1]);
			// The state is reset here rather than by the dialog, so the next back press behaves as
			// on the pack menu.
			instance.screenType = ScreenType.PACKMENU;
			break;
		case ScreenType.ONLINE:
			FindObjectOfType<UIDialogOK> ().CloseDialog (instance.preScreen [instance.preScreen.Count - 1]);
			break;
		case ScreenType.HOWTOPLAY:
			FindObjectOfType<Settings> ().CloseTutorial ();
			break;
		case ScreenType.BUYHINTMENU:
			FindObjectOfType<BuyHints> ().storeBackClick (instance.preScreen [instance.preScreen.Count - 1]);
			break;
		case ScreenType.DIALOGEXITGAME:
			FindObjectOfType<UIDialogTwoButton> ().OnClikNo ();
			break;
		case ScreenType.DIALOGRESTORE:
			FindObjectOfType<UIDialogOK> ().CloseDialog (instance.preScreen [instance.preScreen.Count - 1]);
			break;
		case ScreenType.PAUSEGAME:
			FindObjectOfType<PauseSettings> ().CloseDialogPauseGame (instance.preScreen [instance.preScreen.Count - 1]);
			break;
		case ScreenType.QUIT_MULTI:
			FindObjectOfType<UIDialogTwoButtonMulti>().OnClikNo();
			break;
		case ScreenType.TUTORIAL_STARS:
			FindObjectOfType<PanelInfoStar> ().OnBackClick ();
			break;
		default :
			break;
		}

	}
}
