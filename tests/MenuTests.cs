/*
 * Drives the menu scene through scripted runs of the start program and checks which canvas objects
 * are shown, the ScreenManager screen type and the GameManager state after each step. Every test
 * starts from Menu, which seeds player prefs before the first run so the start reads them. Most
 * steps are "call", "tap", "touch", "back" and "seconds" commands given to Play.Run, and shown
 * objects are found by scene path. Purchases fail unless StoreStandIn.PayNext was called just
 * before them. Prefs set between runs stand for progress saved by levels that were played.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ST = ScreenManager.ScreenType;

public class MenuTests {
	/// <summary>
	/// Packs opens the pack list from the main menu; Grid prefixes the level grid's pages.
	/// </summary>
	const string Packs = "call UImanager.onSinglePlayClick /Canvas/menuMiddle", Grid = "/Canvas/MenuLast/LevelGrid/";
	/// <summary>
	/// A 200-pixel drag to the left and a short pause is enough to turn the level grid one page
	/// forward.
	/// </summary>
	static readonly string[] Swipe = { "touch down 900 960", "touch move 800 960", "touch move 700 960", "touch up 700 960", "seconds 0.2" };

	/// <summary>
	/// Prefs are written before the first run, so the menu is built from them; 0.8 seconds lets its
	/// opening finish.
	/// </summary>
	static Play Menu(params (string key, string value)[] prefs) {
		var play = new Play();
		foreach (var p in prefs) PlayerPrefs.SetString(p.key, p.value);
		play.Run("seconds 0.8");
		return play;
	}
	static bool Shown(string path) => GameObject.Find(path) != null;
	static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
	static ST Screen => ScreenManager.instance.screenType;
	static GameManager GM => GameManager.instance;
	/// <summary>
	/// Builds the finished-levels pref for levels 1 to n, e.g. Finished(3) is "1-2-3-", the same
	/// form that the pack list counts as "3 / 125" for Saigon.
	/// </summary>
	static string Finished(int n) => string.Concat(Enumerable.Range(1, n).Select(i => i + "-"));
	/// <summary>
	/// Loads the menu scene directly, as leaving a level does, so the menu's return path can be
	/// checked without playing.
	/// </summary>
	static void ReturnFromLevel() => Engine.Run(() => SceneManager.LoadScene("MenuScene"));

	[Fact]
	public void MenuSceneOpensTheMenuThePlayStyleNames() {
		var play = Menu();
		Assert.True(Shown("/Canvas/MenuFirst") && !Shown("/Canvas/MenuLast") && Screen == ST.MAINMENU);
		// NORMAL (a level was left): the level grid, on the page it was left at.
		play.Run(Packs, "call PackManager.onSaigonClick", "seconds 0.2");
		// The swipe moves the grid to its second page, which the menu must restore on return.
		play.Run(Swipe);
		ReturnFromLevel();
		play.Run("frames 2");
		Assert.True(Shown("/Canvas/MenuLast") && !Shown("/Canvas/MenuFirst") && Screen == ST.CHOOSELEVELMENU && GM.stateType == StateType.CHOOSELEVEL);
		Assert.Equal("6x6", Text(Grid + "Page1/Header"));
		Assert.Equal("Saigon", Text("/Canvas/MenuLast/Title"));
		// A local x of 0 means this page is the one centred on screen.
		Assert.Equal(0, GameObject.Find(Grid + "Page1").transform.localPosition.x);
		play.Run("back");
		Assert.True(Shown("/Canvas/menuMiddle") && Screen == ST.PACKMENU);
		play.Run("back");
		Assert.True(Shown("/Canvas/MenuFirst") && Screen == ST.MAINMENU);
		// PACK (the level's pack name was tapped): the pack list, whose back leads to this scene's main menu.
		play.Run(Packs, "call PackManager.onSaigonClick");
		// PACK is set by hand, as a tap on the level's pack name would set it.
		GM.playStyle = PlayType.PACK;
		ReturnFromLevel();
		play.Run("frames 2");
		// The return resets playStyle to NORMAL, so the next return from a level goes back to the
		// grid.
		Assert.True(Shown("/Canvas/menuMiddle") && !Shown("/Canvas/MenuLast") && Screen == ST.PACKMENU && GM.playStyle == PlayType.NORMAL);
		play.Run("back");
		Assert.True(Shown("/Canvas/MenuFirst") && !Shown("/Canvas/menuMiddle") && Screen == ST.MAINMENU);
	}

	[Fact]
	public void PackListPagesForwardAndBackToTheMainMenu() {
		// Three finished Saigon levels give the "3 / 125" count.
		var play = Menu(("Saigon", "1-2-3-"));
		play.Run(Packs);
		Assert.True(Shown("/Canvas/menuMiddle") && !Shown("/Canvas/MenuFirst") && Screen == ST.PACKMENU);
		Assert.Equal("3 / 125", Text("/Canvas/menuMiddle/Page0/Viewport/Saigon/Count"));
		Assert.Equal("0 / 150", Text("/Canvas/menuMiddle/Page1/Viewport/Kid/Count"));
		// More turns the pack list to its second page and swaps the More button for UnlockAll.
		play.Run("call UIPack.onMoreClick", "seconds 0.4");
		Assert.Equal(0, GameObject.Find("/Canvas/menuMiddle/Page1").transform.position.x);
		Assert.Equal(-1700, GameObject.Find("/Canvas/menuMiddle/Page0").transform.localPosition.x);
		Assert.True(Shown("/Canvas/menuMiddle/UnlockAll") && !Shown("/Canvas/menuMiddle/More"));
		// Back on the second page turns the list back to the first instead of leaving the pack
		// list.
		play.Run("back", "seconds 0.4");
		Assert.Equal(0, GameObject.Find("/Canvas/menuMiddle/Page0").transform.position.x);
		Assert.True(Shown("/Canvas/menuMiddle/More") && !Shown("/Canvas/menuMiddle/UnlockAll") && Screen == ST.PACKMENU);
		play.Run("call UIPack.onBackClick /Canvas/MenuFirst");
		Assert.True(Shown("/Canvas/MenuFirst") && !Shown("/Canvas/menuMiddle") && Screen == ST.MAINMENU);
	}

	[Fact]
	public void FreePacksOpenAndSydneyNeedsExactlyAHundredRioLevels() {
		// 99 finished Rio levels is one short of what Sydney needs.
		var play = Menu(("Rio de Janeiro", Finished(99)));
		play.Run(Packs, "call PackManager.onDaNangClick");
		Assert.True(Shown("/Canvas/MenuLast") && GM.packName == "Da Nang" && GM.matrixIndex == 6 && !GM.isPremiumPack);
		Assert.Equal("6x6 (Easy)", Text(Grid + "Page0/Header"));
		play.Run("back", "call PackManager.onSydneyClick");
		Assert.Equal(Texts.TXT_DIALOG_UNLOCK_SYDNEY_CONDITIONS, Text("/Canvas/DialogUnlockPack(Clone)/Panel/Text"));
		// A refused pack leaves packName at the last pack opened.
		Assert.True(Screen == ST.DIALOGSCREEN && GM.packName == "Da Nang" && Shown("/Canvas/menuMiddle/Page0/Viewport/Sydney/Lock"));
		play.Run("back", "seconds 0.4");
		Assert.True(!Shown("/Canvas/DialogUnlockPack(Clone)") && Screen == ST.PACKMENU);
		// At 100 finished Rio levels the next Sydney tap opens it without a dialog.
		PlayerPrefs.SetString("Rio de Janeiro", Finished(100));
		play.Run("call PackManager.onSydneyClick");
		Assert.True(Shown("/Canvas/MenuLast") && GM.packName == "Sydney" && GM.matrixIndex == 9);
		play.Run("back", "call PackManager.onNewYorkClick");
		Assert.Equal(Texts.TXT_DIALOG_UNLOCK_NEWYORK_CONDITIONS, Text("/Canvas/DialogUnlockPack(Clone)/Panel/Text"));
		// The next start shows Sydney's lock lifted, New York's kept.
		play = new Play(freshFiles: false);
		play.Run("seconds 0.8", Packs);
		Assert.True(!Shown("/Canvas/menuMiddle/Page0/Viewport/Sydney/Lock") && Shown("/Canvas/menuMiddle/Page0/Viewport/New York/Lock"));
	}

	[Fact]
	public void PremiumPacksOpenOnlyOncePaid() {
		var play = Menu();
		string lockPath = "/Canvas/menuMiddle/Page1/Viewport/Tokyo/Lock";
		// Without PayNext both purchases are refused and nothing is granted.
		string output = play.Run(Packs, "call PackManager.onTokyoClick", "call UIPack.onUnlockAllPacks");
		Assert.Contains("purchase tokyopack: failed (unpaid)", output);
		Assert.Contains("purchase unlockallpacks: failed (unpaid)", output);
		// The start program reaches no grant member.
		Assert.DoesNotContain("called", play.Run("call InAppManager.OnClickBuyTokyoPack", "call InAppManager.OnUnlockAllPacks", "call ADSManager.removeads"));
		Assert.True(PlayerPrefs.GetInt("TokyoLOCK") == 0 && PlayerPrefs.GetInt("UNLOCKED_ALL_PACKS") == 0 && !PlayerPrefs.HasKey("REMOVE_ADS") && Shown(lockPath) && Shown("/Canvas/menuMiddle") && GM.packName == "");
		StoreStandIn.PayNext();
		// The first paid tap only unlocks Tokyo and stays on the pack list; a second tap opens the
		// pack.
		Assert.Contains("purchase tokyopack: paid", play.Run("call PackManager.onTokyoClick"));
		Assert.True(PlayerPrefs.GetInt("TokyoLOCK") == 1 && !Shown(lockPath) && Shown("/Canvas/menuMiddle"));
		play.Run("call PackManager.onTokyoClick");
		Assert.True(Shown("/Canvas/MenuLast") && GM.packName == "Tokyo" && GM.isPremiumPack);
		// Paris after a free pack: a paid pack, so no banner ads.
		play.Run("back", "call PackManager.onSaigonClick", "back");
		StoreStandIn.PayNext();
		// As with Tokyo, the first Paris tap buys the pack and the second opens it.
		play.Run("call PackManager.onParisClick", "call PackManager.onParisClick");
		Assert.True(GM.packName == "Paris" && GM.isPremiumPack);
		play.Run("back", "call UIPack.onMoreClick");
		StoreStandIn.PayNext();
		Assert.Contains("purchase unlockallpacks: paid", play.Run("call UIPack.onUnlockAllPacks"));
		// Unlock all sets the LOCK flag of every premium pack.
		Assert.True(PlayerPrefs.GetInt("UNLOCKED_ALL_PACKS") == 1 && Const.PREMIUM_PACK_NAME.All(p => PlayerPrefs.GetInt(p + "LOCK") == 1));
		Assert.True(!Shown("/Canvas/menuMiddle/UnlockAll") && !Shown("/Canvas/menuMiddle/Page1/Viewport/Moscow/Lock"));
		// Restore grants the owned ones again, as after a reinstall that lost the prefs.
		PlayerPrefs.SetInt("UNLOCKED_ALL_PACKS", 0);
		foreach (string p in Const.PREMIUM_PACK_NAME) PlayerPrefs.SetInt(p + "LOCK", 0);
		play.Run("back", "call UImanager.onSettingsClick /Canvas/SettingsScreen", "call Settings.onRestoreInAppPurchases /Canvas/SettingsScreen", "seconds 0.2");
		Assert.True(PlayerPrefs.GetInt("UNLOCKED_ALL_PACKS") == 1 && Const.PREMIUM_PACK_NAME.All(p => PlayerPrefs.GetInt(p + "LOCK") == 1));
	}

	[Fact]
	public void LevelGridShowsProgressSwipesAndStartsALevel() {
		// Two finished Hanoi levels; the Hanoi1 pref gives level 1 three stars and level 2 two
		// stars.
		var play = Menu(("Hanoi", "1-2-"), ("Hanoi1", "1-3,2-2,"));
		play.Run(Packs, "call PackManager.onHanoiClick", "seconds 0.2");
		// Finished levels show their stars, level 3 is open with no stars, and level 4 keeps its
		// Lock child.
		Assert.Contains("  1 #99CC31FF\n    Number\n    Star #FFFFFFFF [Star3]\n  2 #99CC31FF\n    Number\n    Star #FFFFFFFF [Star2]\n  3 #99CC31FF\n    Number\n    Star #FFFFFFFF [Star0]\n  4 #99CC31FF\n    Star #FFFFFFFF [Star0]\n    Lock\n",
			play.Run("tree " + Grid + "Page0"));
		// A tap on a locked level stays in the grid of the menu scene.
		play.Run("tap 790 1560");   // level 4, locked
		Assert.True(Engine.ActiveScene == "MenuScene" && GM.stateType == StateType.CHOOSELEVEL);
		play.Run("back", "call PackManager.onSaigonClick", "seconds 0.2");
		// Paging Saigon's grid forward must not throw, and it moves to pack index 2 with matrix 6.
		Assert.DoesNotContain("exception", play.Run(Swipe));
		Assert.True(GM.packIndex == 2 && GM.matrixIndex == 6 && GameObject.Find(Grid + "Page1").transform.localPosition.x == 0);
		play.Run("touch down 900 960", "touch move 850 960", "touch up 850 960", "seconds 0.2");   // too short to page: the middle page settles back
		Assert.True(GM.packIndex == 2 && GameObject.Find(Grid + "Page1").transform.localPosition.x == 0);
		// A rightward drag pages back one step, to pack index 1 with matrix 5.
		play.Run("touch down 200 960", "touch move 300 960", "touch move 400 960", "touch up 400 960", "seconds 0.2");
		Assert.True(GM.packIndex == 1 && GM.matrixIndex == 5);
		play.Run(Swipe);
		play.Run("tap 540 1560");   // level 28: the third of page 2's top row
		// Starting a level loads InGameScene with the tapped level, pack and matrix.
		Assert.True(GM.levelIndex == 28 && GM.packName == "Saigon" && GM.matrixIndex == 6 && Screen == ST.PACKGAME);
		Assert.Equal("InGameScene", Engine.ActiveScene);
	}

	[Fact]
	public void TheMenuHintStoreOpensRefusesAnUnpaidPurchaseAndCloses() {
		var play = Menu();
		StateType before = GM.stateType;
		// Opening the store pauses the game state until the store is closed.
		play.Run("call PackManager.buyHint /Canvas/Store", "seconds 0.3");
		Assert.True(Shown("/Canvas/Store/Panel/Hint5") && GM.stateType == StateType.PAUSE);
		Assert.Contains("purchase hint5: failed (unpaid)", play.Run("call BuyHints.buyHINT5"));
		// The refused purchase leaves the hint count at 5, the count a new player starts with.
		Assert.Equal(5, PlayerPrefs.GetInt("HINT"));
		play.Run("call PackManager.storeBackClick /Canvas/Store", "seconds 0.3");
		// Closing the store restores the state that held before it opened.
		Assert.True(!Shown("/Canvas/Store") && GM.stateType == before);
	}

	[Fact]
	public void SettingsTogglesSoundPlaysTheTutorialShowsCreditsAndRestoresNothing() {
		var play = Menu();
		// Each button flips its setting, so one call of each turns music and sound off.
		play.Run("call UImanager.onSettingsClick /Canvas/SettingsScreen", "call Settings.OnClickMusicBtn", "call Settings.OnClickSoundBtn");
		Assert.True(Screen == ST.SETTINGSMENU && Text("/Canvas/SettingsScreen/Panel/Music") == "MUSIC: OFF" && Text("/Canvas/SettingsScreen/Panel/Sound") == "SOUND: OFF");
		SoundManager sm = SoundManager.instance;
		// Sound off mutes all three audio sources, not just one.
		Assert.True(PlayerPrefs.GetString("MUSIC") == "OFF" && sm.musicSource.volume == 0 && sm.efxSource.volume == 0 && sm.efxSourceTmp.volume == 0);
		play.Run("call Settings.OnClickMusicBtn", "call Settings.OnClickSoundBtn");
		// A second call of each turns both back on at full volume.
		Assert.True(PlayerPrefs.GetString("SOUND") == "ON" && sm.musicSource.volume == 1 && sm.efxSource.volume == 1);
		// The tutorial loops (a fresh copy after each run and pause) until a touch closes it.
		play.Run("call Settings.OnClickHowToPlay");
		Transform tutorial = GameObject.Find("/Canvas/SettingsScreen/Tutorial").transform;
		GameObject first = tutorial.GetChild(0).gameObject;
		// After 3 seconds a new copy has replaced the first child, so the tutorial loops.
		play.Run("seconds 3");
		Assert.True(Screen == ST.HOWTOPLAY && tutorial.gameObject.activeSelf && tutorial.GetChild(0).gameObject != first);
		play.Run("seconds 1", "tap 100 100", "seconds 3", "tap 100 100");   // closed in the pause between runs
		// Closing the tutorial returns to settings, which stays the last screen on the back stack.
		Assert.True(!tutorial.gameObject.activeSelf && Screen == ST.SETTINGSMENU && ScreenManager.instance.preScreen.Last().name == "SettingsScreen");
		// The back key also closes the tutorial.
		play.Run("call Settings.OnClickHowToPlay", "back");
		Assert.True(!tutorial.gameObject.activeSelf && Screen == ST.SETTINGSMENU);
		play.Run("call Settings.onClickCredits", "seconds 1");
		// Credits show the version and build that the update test compares against.
		Assert.True(Screen == ST.CREDITS && Text("/Canvas/Credits(Clone)/Panel0/Version") == "Version: 2.2 (16060304)");
		play.Run("back", "seconds 1.1");
		Assert.True(!Shown("/Canvas/Credits(Clone)") && Screen == ST.SETTINGSMENU);
		// Restore with nothing bought closes settings, returns to the main menu and writes no pack
		// or ads prefs.
		play.Run("call Settings.onRestoreInAppPurchases /Canvas/SettingsScreen", "seconds 0.2");
		Assert.True(!Shown("/Canvas/SettingsScreen") && Screen == ST.MAINMENU);
		Assert.True(Const.PREMIUM_PACK_NAME.All(p => !PlayerPrefs.HasKey(p + "LOCK")) && !PlayerPrefs.HasKey("REMOVE_ADS"));
	}

	[Fact]
	public void BackKeyOnTheMainMenuAsksBeforeQuitting() {
		// Back on the main menu opens a quit dialog instead of quitting.
		var play = Menu();
		play.Run("back");
		Assert.True(Shown("/Canvas/UIDialogTwoButton(Clone)") && Screen == ST.DIALOGEXITGAME);
		play.Run("back");
		// A second back closes the dialog without quitting.
		Assert.True(!Shown("/Canvas/UIDialogTwoButton(Clone)") && Screen == ST.MAINMENU && !Engine.Quitting);
		play.Run("call UImanager.onSettingsClick /Canvas/SettingsScreen", "back", "seconds 0.2");
		Assert.True(!Shown("/Canvas/SettingsScreen") && Screen == ST.MAINMENU);
		// Back from settings returns to the main menu, so the next back opens the quit dialog
		// again.
		play.Run("back", "call UIDialogTwoButton.OnClikNo", "back");
		// Only the dialog's Yes quits the application.
		Assert.Contains("application quit", play.Run("call UIDialogTwoButton.OnClickYes"));
		Assert.True(Engine.Quitting);
	}

	[Fact]
	public void UpdateDialogShowsOnlyForANewerBuildAndForceHidesCancel() {
		// The config file is pointed to before the menu runs, so its start reads these update
		// settings.
		string path = Path.Combine(Play.Dir, "config.json");
		Parse.ParseStandIn.ConfigPath = path;
		try {
			// Writes a config with this build number and force flag, then starts a new menu run
			// that reads it.
			Play Run(int build, bool force) {
				File.WriteAllText(path, "{\"Android_update_force\": " + (force ? "true" : "false") + ", \"Android_update_buildnumber\": " + build
					+ ", \"Android_update_title\": \"New\", \"Android_update_message\": \"Get 2.3\", \"Android_update_buttonok\": \"Go\", \"Android_update_buttoncancel\": \"Later\"}");
				return Menu();
			}
			string dialog = "/Canvas/UIDialogUpdate(Clone)/Panel/";
			// A build one above the one shown in credits counts as newer, so the dialog shows with
			// the config's texts.
			Play play = Run(16060305, false);
			Assert.True(Text(dialog + "Title") == "New" && Text(dialog + "Text") == "Get 2.3" && Text(dialog + "Update/Text") == "Go" && Text(dialog + "Cancel/Text") == "Later");
			play.Run("call UpdateDialog.OnCancelClick");
			Assert.False(Shown("/Canvas/UIDialogUpdate(Clone)"));
			// With force set, the Cancel button is hidden.
			play = Run(16060305, true);
			Assert.True(Shown(dialog + "Update") && !Shown(dialog + "Cancel"));
			// Update opens the store page and leaves the forced dialog on screen.
			Assert.Contains("open url: market://details?id=", play.Run("call UpdateDialog.OnUpdateClick"));
			Assert.True(Shown("/Canvas/UIDialogUpdate(Clone)"));
			// A build equal to the running one shows no dialog.
			Run(16060304, false);
			Assert.True(Shown("/Canvas/MenuFirst") && !Shown("/Canvas/UIDialogUpdate(Clone)"));
		} finally {
			// Clearing the path keeps the config out of later tests.
			Parse.ParseStandIn.ConfigPath = null;
		}
	}

	[Fact]
	public void OkDialogOpensFromItsResourcePathAndCloses() {
		var play = Menu();
		// ShowDialog loads the OK dialog and switches to the dialog screen.
		play.Run(Packs, "call UIPack.ShowDialog");
		Assert.True(Shown("/Canvas/UIDialogOK(Clone)/Panel") && Screen == ST.DIALOGSCREEN);
		play.Run("call UIDialogOK.CloseDialog /Canvas/UIDialogOK(Clone)", "seconds 0.4");
		// Closing it returns to the pack list, which stays last on the back stack.
		Assert.True(!Shown("/Canvas/UIDialogOK(Clone)") && Screen == ST.PACKMENU && ScreenManager.instance.preScreen.Last().name == "menuMiddle");
	}
}
