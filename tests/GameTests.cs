/*
 * Plays the game end to end through Play scripts made of frames, seconds, taps, touch drags and
 * named method calls. It then checks the printed object tree, the output log, the Percent label,
 * GameManager state and PlayerPrefs. Open boots the game and marks the tutorials as seen unless
 * told not to. It then runs the prefs hook and walks from the menu to a pack and then a level.
 * Board and Gm read the live singletons, so each check must follow the Run that produced its
 * state. Purchases meant to succeed are preceded by StoreStandIn.PayNext; without it the log shows
 * failed (unpaid).
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Play;

public class GameTests {
	// Another full cover of Amsterdam level 20 whose last line holds the 2x2 block 3-4-8-9.
	const string With2x2 = "11-16-21-22-23;20-15-10;1-2-7-12-17-18-13;6-5-0;8-3-4-9-14-19-24";

	/// <summary>
	/// Draws the loaded level's own solution: its lines joined by ";" and passed to Draw with the
	/// level matrix.
	/// </summary>
	static string[] Solve() => Draw(string.Join(";", Board.mapLevel.lines), Board.mapLevel.matrix);

	/// <summary>
	/// Gives one tap command per cell, in order. For example, Tap(11, 20) gives two commands.
	/// </summary>
	static string[] Tap(params int[] cells) => cells.Select(c => "tap " + Px(c)).ToArray();

	/// <summary>Boots and opens a level from the level grid; a level past the grid's first pages is then loaded in its place.</summary>
	static Play Open(string pack, int level, bool tutorialSeen = true, Action prefs = null) {
		var play = new Play();
		play.Run("seconds 1");
		// The prefs are written after the one-second boot and before the pack is entered, so the
		// level and its menus read them.
		if (tutorialSeen) { PlayerPrefs.SetInt("TUTORIAL", 1); PlayerPrefs.SetInt("TUTORIAL_BRIDGE", 1); }
		prefs?.Invoke();
		play.Run("call UImanager.onSinglePlayClick /Canvas/menuMiddle");
		if (pack == "Kid") { StoreStandIn.PayNext(); play.Run("call PackManager.onKidPackClick"); }   // the premium pack is bought first
		// The pack button is named from the pack's first word, so "Hanoi" calls onHanoiClick. Kid
		// uses onKidPackClick.
		play.Run("call PackManager.on" + (pack == "Kid" ? "KidPack" : pack.Split(' ')[0]) + "Click",
			"call LevelSelection.Clicked /Canvas/MenuLast/LevelGrid/Page0/" + Math.Min(level, 25));
		// This sets the real index and reloads the game scene over the level that was just
		// clicked.
		if (level > 25) Engine.Run(() => { Gm.levelIndex = level; UnityEngine.SceneManagement.SceneManager.LoadScene("InGameScene"); });
		play.Run("seconds 0.5");
		return play;
	}

	static GameManager Gm => GameManager.instance;
	static Pack Board => UIGameManager.instance.pack;
	static string Percent => Board.textComplete.text;
	static string Tree(Play play, string path = "") => play.Run("tree " + path);
	/// <summary>
	/// Counts lines that contain the part, not occurrences.
	/// </summary>
	static int Count(string tree, string part) => tree.Split('\n').Count(l => l.Contains(part));
	// Segments of a cut line, drawn at alpha 0.4 while the drag that cut it lasts.
	static int Ghosts(Play play) => Tree(play, "/Game/Screen1").Split('\n').Count(l => l.Contains("Segment(Clone)") && l.EndsWith("66"));

	[Fact]
	public void LevelLoadsWithItsCirclesTitlesAndTheTutorialUntilATouch() {
		var play = Open("Amsterdam", 20, tutorialSeen: false);
		string tree = play.Run("seconds 1", "tree");
		Assert.Equal(10, Count(tree, "    Circle"));
		foreach (string s in new[] { "\nMain Camera\n", "Percent \"0%\"", "Count \"5\"", "PackName \"Amsterdam\"", "LevelName \"20/125\"", "Title \"TAP TO CONTINUE\"", "Tutorial(Clone)" })
			Assert.Contains(s, tree);
		Assert.Equal(StateType.TUTORIAL, Gm.stateType);
		// A tap anywhere ends the tutorial, and the TUTORIAL pref is then stored as 1.
		tree = play.Run("tap 10 10", "tree");
		Assert.Equal(StateType.RUNNING, Gm.stateType);
		Assert.DoesNotContain("TAP TO CONTINUE", tree);
		Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL"));
	}

	[Fact]
	public void DrawingExtendsTrimsCutsRegrowsAndJoins() {
		var play = Open("Amsterdam", 20);
		// 20 segments to draw: 25 cells - 5 start circles.
		play.Run("touch down " + Px(1), "touch move " + Px(2), "touch move " + Px(3), "touch move " + Px(4));
		// The drag 1-2-3-4 makes 3 segments of 20, which shows as 15%.
		Assert.Equal("15%", Percent);
		play.Run("touch move " + Px(3));
		// Backing off to cell 3 trims one segment: 2 of 20 shows as 10%.
		Assert.Equal("10%", Percent);
		play.Run("touch move " + Px(4), "touch up " + Px(4));
		// Another colour crossing cell 3 cuts the first line there; backing off lets it regrow.
		play.Run("touch down " + Px(8), "touch move " + Px(3));
		// Cell 8 to 3 cuts the first line at 3. What remains is the first line's 1-2 plus the new
		// 8-3, which is 2 segments, so 10%.
		Assert.Equal("10%", Percent);
		Assert.Equal(3, Ghosts(play));
		play.Run("touch move " + Px(8));
		// Backing off restores the cut line's 3 segments, so 15%.
		Assert.Equal("15%", Percent);
		play.Run("touch move " + Px(3), "touch up " + Px(3));
		// Releasing on 3 makes the cut final, so the cut segments vanish.
		Assert.Equal("10%", Percent);
		Assert.Equal(0, Ghosts(play));
		// Each colour drawn counts once, so the two colours give 2 moves.
		Assert.Equal(2, Board.move);
		// Joining both circles fills the line and plays its sound.
		play.Run(Draw("6-5-0"));
		Assert.Equal(3, Count(Tree(play, "/Game/Screen1"), "Fill(Clone)"));
		Assert.Equal("20%", Percent);
		Assert.Equal(3, Board.move);
		Assert.NotNull(SoundManager.instance.efxSource.clip);
	}

	[Fact]
	public void ABridgeTakesOneLineEachWay() {
		// Kid 101: cell 11 is a bridge; one line crosses it left to right, another bottom to top.
		var play = Open("Kid", 101);
		Assert.Contains("Bridge(Clone)", Tree(play, "/Game/Screen1"));
		play.Run(Draw("0-5-10-11-12-17-22-23-24-19-14-9-4-3-2-1"));
		play.Run(Draw("7-6-11-16"));
		// 22 segments to draw: 25 cells - 4 start circles + 1 for the bridge, crossed twice.
		Assert.Equal(18, Board.sliderComplete.value);
		Assert.Equal("81%", Percent);
		play.Run(Draw("18-13-8;15-20-21"));
		Assert.Equal(StateType.COMPLETE, Gm.stateType);
		Assert.Equal("100%", Percent);
	}

	[Fact]
	public void CompletingTheBoardSavesStarsBuildsTheCityAndAnnouncesAnUnlock() {
		var play = Open("Amsterdam", 20, prefs: () => PlayerPrefs.SetString("Saigon", "1-2-3-4-5-6-7-8-9-"));
		// Saigon is preset with nine finished levels, so this completion is the tenth. That is the
		// unlock announced at the end of the test.
		string output = play.Run(Solve());
		Assert.Contains("analytics: Short Time Complete {BoardType=M5B0, LevelName=AMS020, PackName=Amsterdam}", output);
		Assert.Equal(StateType.COMPLETE, Gm.stateType);
		string tree = play.Run("seconds 4", "tree");
		Assert.Equal(StateType.LOADEDALL, Gm.stateType);
		// The format is level, stars and a comma: level 20 with 3 stars.
		Assert.Equal("20-3,", PlayerPrefs.GetString("Amsterdam1"));
		Assert.Equal("20-", PlayerPrefs.GetString("Amsterdam"));
		Assert.Equal(1, PlayerPrefs.GetInt("CACHED_TOTAL_COMPLETE_LEVELS"));
		Assert.Equal(1, PlayerPrefs.GetInt("CACHED_TOTAL_COMPLETED_LEVELS_PERFECT"));
		Assert.Contains("  Stars\n    Star1\n    Star2\n    Star3\n", tree);
		Assert.Contains("Landmark0(Clone)", tree);
		Assert.True(Count(tree, "house_") > 0 && Count(tree, "Shadow(Clone)") == 20 + 5);
		Assert.Equal(355, UIGameManager.instance.NextCompleteButton.transform.localPosition.y);
		Assert.Contains("title \"Congratulations!\"", tree);
		Assert.Contains("text \"You have unlocked Multiplayer mode.\"", tree);
	}

	[Fact]
	public void ALevel1FinishedAsTheTenthLevelUnlocksMultiplayer() {
		var play = Open("Hanoi", 1, prefs: () => PlayerPrefs.SetString("Saigon", "1-2-3-4-5-6-7-8-9-"));
		play.Run(Solve());
		Assert.Contains("text \"You have unlocked Multiplayer mode.\"", play.Run("seconds 4", "tree /Canvas"));
		Assert.Equal("1-3,", PlayerPrefs.GetString("Hanoi1"));
		Assert.Equal(1, PlayerPrefs.GetInt("CACHED_TOTAL_COMPLETE_LEVELS"));
	}

	[Fact]
	public void FinishingLevel100OfRioOrSydneyAnnouncesTheNextCity() {
		// This builds "1-2-…-99-", marking levels 1 to 99 as finished.
		string hundred = string.Concat(Enumerable.Range(1, 99).Select(i => i + "-"));
		foreach (var (pack, next) in new[] { ("Rio", "Sydney"), ("Sydney", "New York") }) {
			// The Rio de Janeiro key also gets level 100.
			var play = Open(pack, 100, prefs: () => { PlayerPrefs.SetString("Saigon", hundred); PlayerPrefs.SetString("Rio de Janeiro", hundred + "100-"); });
			play.Run(Solve());
			Assert.Contains("text \"" + next + " City is now available in Free Packs screen.\"", play.Run("seconds 5", "tree /Canvas"));
		}
	}

	/// <summary>Opens Amsterdam 20, taps circles to switch colour (each switch is a move), draws the cover and returns the stars.</summary>
	static int Stars(string cover, params int[] taps) {
		var play = Open("Amsterdam", 20);
		play.Run(Tap(taps));
		play.Run(Draw(cover));
		play.Run("seconds 4");
		// "20-3," is split at the comma and then at the dash, which gives the stars, 3.
		return int.Parse(PlayerPrefs.GetString("Amsterdam1").Split(',')[0].Split('-')[1]);
	}

	[Fact]
	public void StarsCountTheMoveLimitAndSameColourBlocks() {
		// Circle 11 starts the first line drawn, so its last tap adds no move there.
		Assert.Equal(3, Stars(Amsterdam20, 20, 11, 20, 11));      // 4 + 4 = 8 moves: the limit
		Assert.Equal(2, Stars(Amsterdam20, 11, 20, 11, 20, 11));  // 5 + 4 = 9 moves
		// No taps are made here, so the 5 moves stay within the limit. The star lost is for the
		// 2x2 block.
		Assert.Equal(2, Stars(With2x2));                      // 5 moves, a 2x2 block
	}

	[Fact]
	public void AfterCompletionNextRetryArrowsAndThePacksEnd() {
		var play = Open("Amsterdam", 20);
		play.Run(Solve());
		play.Run("seconds 4", "call UIGameManager.onCompleteNextClick", "seconds 1");
		Assert.Contains("LevelName \"21/125\"", Tree(play, "/Canvas/Top"));
		Assert.Equal("0%", Percent);
		Assert.Equal(StateType.RUNNING, Gm.stateType);
		// Takes the first two cells of the level's first line, for example "3-4-8" gives "3-4".
		// One segment is enough to change Percent.
		string part = string.Join("-", Board.mapLevel.lines[0].Split('-').Take(2));
		play.Run(Draw(part));
		Assert.NotEqual("0%", Percent);
		play.Run("call UIGameManager.onRetry", "seconds 0.5");
		Assert.Equal("0%", Percent);
		play.Run(Draw(part));   // the colour drawn last before the retry: still a move
		Assert.Equal(1, Board.move);
		// Amsterdam's levels all count as finished: both arrows go.
		play.Run("call UIGameManager.GoPrevLevel", "seconds 1");
		Assert.Equal(20, Gm.levelIndex);
		play.Run("call UIGameManager.GoNextLevel", "seconds 1");
		Assert.Equal(21, Gm.levelIndex);
		// After a pack's last level, next goes back to the menu.
		play = Open("Amsterdam", 125);
		play.Run(Solve());
		play.Run("seconds 4", "call UIGameManager.onCompleteNextClick", "frames 2");
		// After level 125, next leaves the level for the menu scene.
		Assert.Equal("MenuScene", Engine.ActiveScene);
	}

	[Fact]
	public void ArrowsNeedTheLevelFinished() {
		var play = Open("Hanoi", 2);
		// Neither arrow works before the level is finished, so the index stays at 2.
		play.Run("call UIGameManager.GoPrevLevel", "call UIGameManager.GoNextLevel", "seconds 1");
		Assert.Equal(2, Gm.levelIndex);
		Assert.False(UIGameManager.instance.PreviousButton.GetComponent<UnityEngine.UI.Button>().interactable);
		// "1-" marks Hanoi level 1 as finished, so Previous becomes interactable.
		play = Open("Hanoi", 2, prefs: () => PlayerPrefs.SetString("Hanoi", "1-"));
		Assert.True(UIGameManager.instance.PreviousButton.GetComponent<UnityEngine.UI.Button>().interactable);
		play.Run("call UIGameManager.GoPrevLevel", "seconds 1");
		Assert.Equal(1, Gm.levelIndex);
		play.Run("call UIGameManager.GoNextLevel", "seconds 1");
		Assert.Equal(2, Gm.levelIndex);
	}

	[Fact]
	public void HeadersAndGiveUpLeaveToTheMenu() {
		var play = Open("Amsterdam", 20);
		string output = play.Run("call UIGameManager.OnClickPackName", "frames 2", "tree /Canvas");
		// The banner is hidden exactly once on leaving.
		Assert.Equal(1, Count(output, "heyzap: banner hidden"));
		Assert.Contains("menuMiddle", output);
		Assert.Equal(StateType.MENUPACK, Gm.stateType);
		play = Open("Amsterdam", 20);
		play.Run("call UIGameManager.OnClickLevelName", "frames 2");
		Assert.Equal(StateType.CHOOSELEVEL, Gm.stateType);
		// Give up after a minute of play: reported, and the menu opens on the level grid.
		play = Open("Amsterdam", 20);
		// Over sixty seconds of play passes before giving up, and the give-up is then reported.
		output = play.Run("seconds 61", "call UIGameManager.onExitInGame", "frames 2", "tree /Canvas");
		Assert.Contains("analytics: Give Up [Single] {BoardType=M5B0, LevelName=AMS020, PackName=Amsterdam}", output);
		Assert.Contains("MenuLast", output);
		Assert.Equal(StateType.CHOOSELEVEL, Gm.stateType);
	}

	[Fact]
	public void HintSpendsExactlyOneAndWithNoneLeftTheStoreOpens() {
		var play = Open("Amsterdam", 20);
		play.Run("call UIGameManager.onSuggest /Canvas/Store");
		// One hint is spent, leaving 4.
		Assert.Equal(4, PlayerPrefs.GetInt("HINT"));
		Assert.Contains("Count \"4\"", Tree(play, "/Canvas/Controls"));
		string screen = Tree(play, "/Game/Screen1");
		// Every segment line is the same, because the hint draws a single colour.
		Assert.Single(screen.Split('\n').Where(l => l.Contains("Segment(Clone)")).Distinct());
		// The hint draws the whole first solution line, whose segments number its cells minus one.
		Assert.Equal(Board.mapLevel.lines[0].Split('-').Length - 1, Count(screen, "Segment(Clone)"));
		// None left: the store opens; an unpaid purchase adds nothing, a paid one and each video do.
		PlayerPrefs.SetInt("HINT", 0);
		play.Run("call UIGameManager.onSuggest /Canvas/Store", "seconds 0.5");
		Assert.Contains("Store", Tree(play, "/Canvas"));
		Assert.Equal(StateType.PAUSE, Gm.stateType);
		Assert.Contains("purchase hint5: failed (unpaid)", play.Run("call BuyHints.buyHINT5"));
		Assert.Equal(0, PlayerPrefs.GetInt("HINT"));
		StoreStandIn.PayNext();
		Assert.Contains("analytics: Purchase Item {ItemName=hint20}", play.Run("call BuyHints.buyHINT20"));
		Assert.Equal(20, PlayerPrefs.GetInt("HINT"));
		Assert.Contains("Count \"20\"", Tree(play, "/Canvas/Controls"));
		play.Run("call BuyHints.OnClickWatchVideo", "call BuyHints.OnClickWatchVideo");
		// The paid 20 plus one per video watched, 2 videos, gives 22.
		Assert.Equal(22, PlayerPrefs.GetInt("HINT"));
		Assert.Contains("    WatchVideo (off)\n", Tree(play, "/Canvas/Store"));
		play.Run("call BuyHints.storeBackClick /Canvas/Store", "seconds 0.5");
		Assert.DoesNotContain("Store", Tree(play, "/Canvas"));
		Assert.Equal(StateType.RUNNING, Gm.stateType);
		Assert.False(Board.pauseGame);
	}

	[Fact]
	public void PauseTogglesSoundsOffersRemoveAdsAndResumes() {
		var play = Open("Amsterdam", 20);
		string tree = play.Run("call UIGameManager.OnClickOption", "seconds 0.3", "tree /Canvas/Dialogs");
		Assert.Contains("musicText \"MUSIC: ON\"", tree);
		Assert.Contains("RemoveAds", tree);
		play.Run(Draw("6-5-0"));
		// Drawing while paused changes nothing, so it stays at 0%.
		Assert.Equal("0%", Percent);
		tree = play.Run("call PauseSettings.OnClickMusicBtn", "call PauseSettings.OnClickSoundBtn", "tree /Canvas/Dialogs");
		Assert.Contains("musicText \"MUSIC: OFF\"", tree);
		Assert.Contains("soundText \"SOUND: OFF\"", tree);
		Assert.Equal(0, SoundManager.instance.musicSource.volume);
		Assert.Contains("purchase removeads: failed (unpaid)", play.Run("call PauseSettings.OnClickButtonRemoveAds"));
		Assert.Contains("RemoveAds", Tree(play, "/Canvas/Dialogs"));
		StoreStandIn.PayNext();
		Assert.DoesNotContain("banner shown", play.Run("call PauseSettings.OnClickButtonRemoveAds", "call ADSManager.ShowBanner"));
		Assert.DoesNotContain("RemoveAds", Tree(play, "/Canvas/Dialogs"));
		Assert.Equal(145376, PlayerPrefs.GetInt("REMOVE_ADS"));
		play.Run("call PauseSettings.CloseDialogPauseGame /Canvas/Dialogs/PauseScreen(Clone)", "seconds 0.3");
		Assert.DoesNotContain("PauseScreen", Tree(play, "/Canvas/Dialogs"));
		play.Run(Draw("6-5-0"));
		// Two segments of 20 give 10%. Drawing works again once the pause closes.
		Assert.Equal("10%", Percent);
		// A new Play that keeps the saved files still sees REMOVE_ADS, so no interstitial is
		// fetched.
		Assert.DoesNotContain("interstitial fetched", new Play(freshFiles: false).Run("frames 1"));   // still removed after a restart
		// Hidden on a premium pack; exit gives up the level.
		play = Open("Kid", 1);
		Assert.DoesNotContain("RemoveAds", play.Run("call UIGameManager.OnClickOption", "tree /Canvas/Dialogs"));
		play.Run("call PauseSettings.OnClickButtonExit", "frames 2");
		Assert.Equal("MenuScene", Engine.ActiveScene);
	}

	[Fact]
	public void StarInfoShowsOncePerMissedRule() {
		var play = Open("Amsterdam", 20);
		play.Run(Tap(11, 20, 11, 20, 11));
		play.Run(Draw(Amsterdam20));
		string tree = play.Run("seconds 4", "tree /Canvas");
		Assert.Contains("Moves \"9 / 8 moves.\"", tree);
		Assert.Equal("OFF", PlayerPrefs.GetString("STARS_INFO_MOVE"));
		play.Run("call PanelInfoStar.OnBackClick", "call UIGameManager.onCompleteNextClick", "seconds 1");
		// Ten taps alternate circles[0] and circles[2], adding moves past the limit on the next
		// level.
		play.Run(Tap(Enumerable.Range(0, 10).Select(i => int.Parse(Board.mapLevel.circles[i % 2 * 2])).ToArray()));
		play.Run(Solve());
		Assert.DoesNotContain("StarInfo", play.Run("seconds 4", "tree /Canvas"));
		// The default "ON" means a key that was never written still counts as on.
		Assert.Equal("ON", PlayerPrefs.GetString("STARS_INFO_2X2", "ON"));
		// The 2x2 rule already shown: a 2x2 block over the move limit switches the move rule off.
		play = Open("Amsterdam", 20, prefs: () => PlayerPrefs.SetString("STARS_INFO_2X2", "OFF"));
		play.Run(Tap(11, 20, 11, 20, 11));
		play.Run(Draw(With2x2));
		Assert.Contains("StarInfo", play.Run("seconds 4", "tree /Canvas"));
		Assert.Equal("OFF", PlayerPrefs.GetString("STARS_INFO_MOVE", "ON"));
	}

	[Fact]
	public void ShareWritesTheScreenshotAndHandsItOn() {
		// GAME_DATA sets persistentDataPath in the stub, so the screenshot lands in Play.Dir. The
		// variable is cleared at the end of the test.
		Environment.SetEnvironmentVariable("GAME_DATA", Play.Dir);
		var play = Open("Amsterdam", 20);
		play.Run(Solve());
		string output = play.Run("seconds 4", "call ShareImage.shareImage", "seconds 2");
		string file = Directory.GetFiles(Play.Dir, "*-screenshot.png").Single();
		byte[] png = File.ReadAllBytes(file);
		// 0x89 is the first byte of the PNG signature.
		Assert.Equal(0x89, png[0]);
		// Bytes 16 to 19 hold the big-endian image width from the PNG header. It must be 1037.
		Assert.Equal(1037, png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19]);
		Assert.Contains("jni: android.net.Uri.parse(file://" + file + ")", output);
		Assert.Contains("startActivity", output);
		Environment.SetEnvironmentVariable("GAME_DATA", null);
	}
}
