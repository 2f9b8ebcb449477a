/*
 * Plays two-player matches through the multiplayer scene and checks its lists, the wheel, round
 * results and the Parse rows they write. Enter starts a device run and opens multiplayer; SignUp
 * adds a fresh sign-in; NewMatch finds a match and spins a board; PlayLevel and Close play a round
 * and return to the lobby. Each later Enter on the other device reads the rows that the previous
 * session saved. Tree dumps of scene paths are matched as text, so the expected strings follow the
 * scene's object names and labels.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

// Two devices share one backend file: each session is a new run of the start program on one device id.
public class MultiplayerTests {
	/// <summary>
	/// Login is the sign-in dialog's path; FindMatch starts a new match from the lobby.
	/// </summary>
	const string Login = "/Multiplayer/UIDialogLogin(Clone)", FindMatch = "call Multiplayer.FindMatch";
	static MultiplayerManager Mm => MultiplayerManager.instance;
	static Wheel TheWheel => Object.FindObjectOfType<Wheel>();
	/// <summary>
	/// Only one match exists in these tests, so the first UserData row is the match under test.
	/// </summary>
	static ParseObject Match => ParseObject.GetQuery("UserData").FirstAsync().Result;
	/// <summary>
	/// Fetches the Result row of one round, keyed by its turn number as text.
	/// </summary>
	static ParseObject Round(string turn) => ParseObject.GetQuery("Result").WhereEqualTo("Turn", turn).FirstAsync().Result;

	static void Has(string s, params string[] parts) { foreach (string p in parts) Assert.Contains(p, s); }

	/// <summary>A run on this device that opens multiplayer from the main menu; first starts the device with no prefs.</summary>
	static Play Enter(string device, bool first = false) {
		// The directory must exist before File.Delete, which throws when the directory itself is
		// missing.
		Directory.CreateDirectory(Play.Dir);
		// Deleting the device's prefs file makes this run start with no saved player.
		if (first) File.Delete(Path.Combine(Play.Dir, device + ".prefs"));
		// Only device1's first run passes true; device2 signs up later with false and must still
		// find the match that device1 saved.
		var play = new Play(device, first && device == "device1");
		// Two seconds let the multiplayer scene load and sign in a saved player.
		play.Run("seconds 1", "call UImanager.onMultiplayerClick", "seconds 2");
		return play;
	}

	static Play SignUp(string device, string name) {
		Play play = Enter(device, true);
		// Types the name and confirms it, then waits for the sign-in to finish.
		play.Run("call MyInput.OnAppendChar " + name, "call UIDialogLogin.OnClickOk " + Login, "seconds 2");
		return play;
	}

	// The bonus sectors let the wheel spin again; it spins until it stops on a board.
	static void SpinToBoard(Play play) {
		// At most 8 spins, each given 7 seconds to stop; the loop ends once the PLAY button shows.
		for (int i = 0; i < 8 && !TheWheel.buttonPlay.activeSelf; i++) play.Run("call Wheel.SpineWheel", "seconds 7");
	}

	static Play NewMatch(string name) {
		Play a = SignUp("device1", name);
		// Two frames let the wheel build before it is spun.
		a.Run(FindMatch, "frames 2");
		SpinToBoard(a);
		return a;
	}

	/// <summary>
	/// PLAY opens the round's start dialog; closing it and tapping the screen begins the level.
	/// </summary>
	static string Start(Play play) => play.Run("call Wheel.Play", "seconds 1", "call UIDialogForMulti.CloseDialog /Canvas/Dialogs/UIDialogStartGameMulti(Clone)", "seconds 1", "tap 10 10");

	/// <summary>Plays the round's level from the wheel's PLAY: solved from its data after wait seconds, or surrendered.</summary>
	static string PlayLevel(Play play, bool solve, float wait = 0) {
		string s = Start(play) + play.Run("seconds " + wait);
		MapLevel level = GameManager.instance.dataLevel[GameManager.instance.packName][GameManager.instance.levelIndex];
		// Solving draws every line of the level data over its matrix, so the result does not
		// depend on which board the wheel picked.
		if (solve) play.Run(Play.Draw(string.Join(";", level.lines), level.matrix));
		// Surrender opens the option dialog and confirms quitting; the dialog tree is added to the
		// output.
		if (!solve) s += play.Run("call UIGameManager.OnClickOption", "tree /Canvas/Dialogs", "call UIDialogTwoButtonMulti.OnClickYes");
		return s + play.Run("seconds 2", "tree /Canvas/Dialogs");
	}

	/// <summary>Closes the round's end dialog (first or second side) and goes back to the Multiplayer scene.</summary>
	static string Close(Play play) {
		// The second side's end dialog is _2; if it is absent the first side's dialog is closed
		// instead.
		string d = GameObject.Find("/Canvas/Dialogs/UIDialogEndRound_2(Clone)") != null ? "UIDialogEndRound.CloseDialog /Canvas/Dialogs/UIDialogEndRound_2(Clone)" : "UIDialogEndRound1.CloseDialog /Canvas/Dialogs/UIDialogEndRound_1(Clone)";
		return play.Run("call " + d, "seconds 3", "tree /Multiplayer");
	}

	/// <summary>
	/// Sets the tab's toggle on, runs the group handler, waits and prints the given tree.
	/// </summary>
	static string[] Tab(string name, string tree) => new[] { "call /Multiplayer/MenuMultiplayer/Tabs/" + name + " Toggle.set_isOn true",
		"call Multiplayer.GroupToggle /Multiplayer/MenuMultiplayer/Tabs/" + name, "seconds 1", "tree " + tree };

	[Fact]
	public void NewPlayerTypesANameAndIsSignedInAsAGuest() {
		Play play = Enter("device1", true);
		Assert.Equal(PlayMode.MULTIPLAY, GameManager.instance.playMode);
		// Confirming an empty name shows a prompt and keeps the dialog open.
		Has(play.Run("call UIDialogLogin.OnClickOk " + Login, "tree " + Login), "Message \"Enter your name...\"");
		// The backspace removes the last typed letter before the rest is appended.
		Has(play.Run("call MyInput.OnAppendChar Alx", "call MyInput.OnAppendChar _backspace", "call MyInput.OnAppendChar ice", "tree " + Login), "Text \"Alice\"");
		string s = play.Run("call UIDialogLogin.OnClickOk " + Login, "seconds 2", "tree /Multiplayer");
		Has(s, "UserName \"Alice\"");
		Assert.DoesNotContain("  UIDialogLogin", s);
		// A guest's saved id ends in GUEST and matches the backend player's userId.
		Assert.EndsWith("GUEST", PlayerPrefs.GetString("USERID"));
		Assert.Equal(PlayerPrefs.GetString("USERID"), Mm.player.Get<string>("userId"));
		// Signing in creates one Leaderboard row for the player.
		Assert.Equal(1, ParseObject.GetQuery("Leaderboard").CountAsync().Result);
	}

	[Fact]
	public void LobbyListsTheGamesSwitchesTabsRefreshesOnAPushAndGoesBack() {
		Play a = NewMatch("Alice");
		PlayLevel(a, false);
		Close(a);
		// A later run signs the saved player in again.
		a = Enter("device1");
		Has(a.Run("tree /Multiplayer"), "Status \"Opponent's Turn\"", "Round \"Round 1/6\"", "Hours left", "Score \"0 : 0\"");
		// Hours left counts down as game time passes.
		Has(a.Run("seconds 7300", "tree /Multiplayer/MenuMultiplayer/ScrollRect"), "TimeLeft \"45 Hours left\"");
		// The opponent's move reaches the backend, then its push.
		Engine.Run(() => { ParseObject m = Match; m["playTurn"] = Mm.player.Get<string>("userId"); m.SaveAsync(); });
		Has(a.Run("push {\"notify\":\"true\"}", "seconds 1", "tree /Multiplayer/MenuMultiplayer/ScrollRect"), "Status \"YOUR TURN\"");
		// A match still running is not in History.
		Assert.DoesNotContain("Match(Clone)", a.Run(Tab("History", "/Multiplayer/MenuMultiplayer/ScrollRect")));
		// A guest sees a Facebook login prompt instead of the leaderboard.
		Has(a.Run(Tab("LeaderBoard", "/CanvasLeaderBoard")), "loading \"Log in with Facebook \\nto see and join the Leaderboard\"");
		string s = a.Run(Tab("Games", ""));
		Has(s, "Status \"YOUR TURN\"");
		Assert.DoesNotContain("  Leaderboard", s);
		// The Android back key opens the exit dialog, and a second one closes it.
		Has(a.Run("back", "frames 2", "tree /Multiplayer"), "Text \"Quit the game?\"");
		Assert.DoesNotContain("Quit the game?", a.Run("back", "frames 2", "tree /Multiplayer"));
		// BackKey leaves multiplayer for the menu scene and sets the play mode back to single
		// play.
		a.Run("call Multiplayer.BackKey", "frames 2");
		Assert.Equal("MenuScene", Engine.ActiveScene);
		Assert.Equal(PlayMode.SINGLEPLAY, GameManager.instance.playMode);
	}

	[Fact]
	public void FindMatchSpinsABoardPlaysItAndWaitsForTheOpponent() {
		Play a = SignUp("device1", "Alice");
		Has(a.Run(FindMatch, "frames 2", "tree /Multiplayer/Wheel/TextPanel"), "ROUND 1: Tap \"SPIN\" to start.");
		SpinToBoard(a);
		// The spun round's board comes from one of the multiplayer packs.
		Assert.Contains(Round("1").Get<string>("packName"), Const.PACK_MULTIPLAYER);
		Has(PlayLevel(a, true), "Puzzle complete\\nYour time:");
		Has(Close(a), "Status \"Opponent's Turn\"", "Name \"Opponent\"", "Round \"Round 1/6\"");
		// Only one playerData entry exists until the opponent plays the round.
		Assert.Single(Round("1").Get<List<object>>("playerData"));
	}

	[Fact]
	public void ABoardLeftAfterItsSpinIsPlayedFromTheListAndTheListComesBack() {
		// The first run spins a board but leaves it unplayed.
		NewMatch("Alice");
		Play a = Enter("device1");
		// Tapping the match in the list opens the spun board without a new spin.
		a.Run("call User.OnClick", "seconds 1", "call UIDialogForMulti.CloseDialog /Canvas/Dialogs/UIDialogStartGameMulti(Clone)", "seconds 1", "tap 10 10");
		a.Run("call UIGameManager.OnClickOption", "call UIDialogTwoButtonMulti.OnClickYes", "seconds 2");
		Has(Close(a), "Status \"Opponent's Turn\"", "Round \"Round 1/6\"");
	}

	[Fact]
	public void ARoundHasAClockTwoHintsAtMostNoneWhenBannedAndSurrenderCountsAsTheLimit() {
		Play a = SignUp("device1", "Alice");
		a.Run(FindMatch, "frames 2");
		SpinToBoard(a);   // the first spin bans the opponent's hint (see the wheel-sectors test)
		Has(Start(a) + a.Run("seconds 3", "tree /Canvas/Multiplayer"), "textPlayTime \"3.5s\"");
		// The second hint hides the button; a third does nothing.
		a.Run("call UIGameManager.onSuggest /Canvas", "call UIGameManager.onSuggest /Canvas", "call UIGameManager.onSuggest /Canvas");
		// The start count of 5 less two hints gives 3; the third call changes nothing.
		Assert.Equal(3, PlayerPrefs.GetInt("HINT"));
		Assert.False(UIGameManager.instance.HintButton.activeSelf);
		// Quitting records the round's time as the 1800-second limit.
		Has(a.Run("call UIGameManager.OnClickOption", "tree /Canvas/Dialogs", "call UIDialogTwoButtonMulti.OnClickYes", "seconds 2"), "This round's time will be 1800 seconds if you quit.");
		Assert.Equal(1800f, Round("1").Get<float>("timeCompPlayer"));
		Close(a);
		Play b = SignUp("device2", "Bob");
		b.Run(FindMatch, "frames 2", "call Wheel.Play", "seconds 1");
		// The ban from the first spin hides the second player's hint button for this round.
		Assert.True(UIGameManager.instance.HintButton != null && !UIGameManager.instance.HintButton.activeSelf);
	}

	[Fact]
	public void SecondDeviceReplaysTheLevelAndTheFasterTimeWinsTheRound() {
		Play a = NewMatch("Alice");
		// Waiting 3 seconds before solving makes the first side slower than the second.
		PlayLevel(a, true, 3);
		Close(a);
		Play b = SignUp("device2", "Bob");
		// The second device sees the first player's name and that the round is already played.
		Has(b.Run(FindMatch, "frames 2", "tree /Multiplayer/Wheel"), "OpponentName \"Alice\"", "ROUND 1: Opponent has finished the puzzle.");
		string s = PlayLevel(b, true);
		// playerData is keyed by the level index of the board that was played.
		Assert.Equal(((IDictionary<string, object>)Round("1").Get<List<object>>("playerData")[0]).Keys.Single(), GameManager.instance.levelIndex.ToString());
		// The faster time wins the round and scores 4 points.
		Has(s, "titleResult \"You Win\"", "titlePoints \"+4 pts\"");
		// Round 1 shows the 4 : 0 result and round 2 becomes the active one.
		Has(Close(b), "ROUND 2: Tap \"SPIN\" to start.", "Round1\n        You \"4\"\n        Opponent \"0\"\n      Round2\n        Overlay\n        Active\n");
		SpinToBoard(b);
		PlayLevel(b, false);
		// A surrendered round 2 leaves the score at 4 : 0.
		Has(Close(b), "Round \"Round 2/6\"", "Score \"4 : 0\"");
		a = Enter("device1");
		// The first device sees the score from its own side, 0 : 4.
		Has(a.Run("tree /Multiplayer"), "Status \"YOUR TURN\"", "Score \"0 : 4\"");
		Has(a.Run("call User.OnClick", "seconds 1", "tree /Multiplayer"), "titleResult \"You Lose\"", "ROUND 2: Opponent has finished the puzzle.");
	}

	[Fact]
	public void AfterRoundSixEachPlayerSeesTheEndOfTheMatchAndItsHistory() {
		Play a = NewMatch("Alice");
		PlayLevel(a, true);
		Close(a);
		Play b = SignUp("device2", "Bob");
		b.Run(FindMatch, "frames 2");
		// Each later session ends the round the other side began, then spins and begins the next; round 5's end goes to the list.
		for (int round = 1; round < 6; round++) {
			// Round 1 reuses the second device's run; odd rounds then run on device2 and even
			// rounds on device1.
			Play p = round == 1 ? b : Enter(round % 2 == 1 ? "device2" : "device1");
			if (round > 1) p.Run("call User.OnClick", "seconds 1");
			PlayLevel(p, false);
			string s = Close(p);
			// Round 5's end returns to the list, so the match is opened from there to reach round
			// 6.
			if (round == 5) s = p.Run("call User.OnClick", "seconds 1", "tree /Multiplayer");
			Has(s, "ROUND " + (round + 1) + ": Tap \"SPIN\" to start.");
			SpinToBoard(p);
			PlayLevel(p, false);
			Close(p);
		}
		a = Enter("device1");
		a.Run("call User.OnClick", "seconds 1");
		PlayLevel(a, false);
		// Round 6 ends the match and shows the final result panel.
		Has(Close(a), "GameResultPanel\n      Result \"YOU WON\"\n      Score \"4 : 0\"");
		// Closing the result panel comes first, then History shows the finished match and the win
		// total.
		Has(a.Run(Tab("History", "/Multiplayer/MenuMultiplayer").Prepend("call GameResultPanelController.OnClickClose").ToArray()), "WinLoss \"YOU WON\"", "WonLost \"1 : 0\"");
		string won = "achievement: " + AchievementIDs.achievement_amateur_player + ": 1 steps";
		Has(a.Out.ToString(), won);
		// Only the winner's device counts a multiplayer win and reports the achievement.
		Assert.Equal(1, PlayerPrefs.GetInt("TOTAL_WONGAME_MULTI"));
		b = Enter("device2");
		Has(b.Run("tree /Multiplayer"), "Status \"YOUR TURN\"");
		Has(b.Run("call User.OnClick", "seconds 1", "tree /Multiplayer"), "Result \"YOU LOST\"\n      Score \"0 : 4\"", "titleRound \"Round 6\"");
		Assert.DoesNotContain(won, b.Out.ToString());
		Assert.False(PlayerPrefs.HasKey("TOTAL_WONGAME_MULTI"));
		// Once the loser has opened the result, the match is marked as seen.
		Assert.True(Match.Get<bool>("hasSeenResult"));
	}

	[Fact]
	public void LeaderboardAsksForFacebookThenLinksTheGuestAndRanksThePlayers() {
		Play a = SignUp("device1", "Alice");
		// Back from the wheel leaves the match unplayed so the leaderboard can be opened.
		a.Run(FindMatch, "frames 2", "call Wheel.Back", "seconds 1");
		Engine.Run(() => {
			// Eleven rows score 10 to 110, so with the guest's own row there are 12 players.
			for (int i = 1; i <= 11; i++) {
				var row = new ParseObject("Leaderboard");
				row["userId"] = "p" + i; row["username"] = "Player" + i; row["score"] = i * 10;
				row.SaveAsync();
			}
		});
		try {
			// Without a Facebook test user the login is cancelled and the prompt stays.
			Has(a.Run(Tab("LeaderBoard", "/CanvasLeaderBoard").Append("call Leaderboard.FBLogin").Append("tree /CanvasLeaderBoard").ToArray()),
				"facebook: login cancelled", "Log in with Facebook", "PlayerCount \"12 PLAYERS\"");
			// The test user is given as an id and a display name, which the leaderboard shows as
			// the player's name.
			Facebook.Unity.FB.TestUser = "fb1:Alice Smith";
			string s = a.Run("call Leaderboard.FBLogin", "seconds 1", "tree /CanvasLeaderBoard");
			// The highest score ranks first; the linked player, with the lowest score, ranks 12th.
			Has(s, "Top1\n          Avatar [defaultAvatar]\n          Bg\n          Rank \"1\"\n          Name \"Player11\"\n          Score \"110\"",
				"MyInfo\n      Avatar [defaultAvatar]\n      Bg\n      Rank \"12\"\n      Name \"Alice Smith\"", "SeeMore");
			// Seven rank rows are on show.
			Assert.Equal(7, s.Split('\n').Count(l => l.Contains("Rank(Clone)")));
			// Closed and opened again, seeMore adds rows of its own, not ones on show.
			a.Run(Tab("Games", "").Concat(Tab("LeaderBoard", "/CanvasLeaderBoard")).ToArray());
			// With its rows added the rank rows grow to nine and the SeeMore entry is gone.
			s = a.Run("call Leaderboard.seeMore 10", "tree /CanvasLeaderBoard");
			Assert.Equal(9, s.Split('\n').Count(l => l.Contains("Rank(Clone)")));
			Assert.DoesNotContain("SeeMore", s);
		} finally {
			Facebook.Unity.FB.TestUser = null;
			// Logging out keeps the Facebook login out of later tests.
			Facebook.Unity.FB.LogOut();
		}
	}

	[Fact]
	public void AtThreeOpenMatchesFindMatchOffersSlotsThatOnlyAPaidPurchaseAdds() {
		Play a = SignUp("device1", "Alice");
		// Three matches are started and left, reaching the open-match limit.
		for (int i = 0; i < 3; i++) a.Run(FindMatch, "frames 2", "call Wheel.Back", "seconds 1");
		string s = a.Run(FindMatch, "frames 2", "tree /Multiplayer");
		Assert.Equal(3, s.Split('\n').Count(l => l.Contains("Status \"YOUR TURN\"")));
		Has(s, "UIDialogBuySlot(Clone)");
		// Yes without payment is refused and the slot limit stays at 3.
		a.Run("call UIDialogTwoButtonMulti.OnClickYes");
		Assert.Equal(3, Mm.slot);
		Assert.Equal("NO", PlayerPrefs.GetString("UNLIMITEDSLOT", "NO"));
		UnityEngine.Purchasing.StoreStandIn.PayNext();
		a.Run(FindMatch, "frames 2", "call UIDialogTwoButtonMulti.OnClickYes");
		// The paid purchase raises the slot limit to 9999 and saves UNLIMITEDSLOT.
		Assert.Equal(9999, Mm.slot);
		Assert.Equal("YES", PlayerPrefs.GetString("UNLIMITEDSLOT"));
		// With slots free, FindMatch starts a new round again.
		Has(a.Run(FindMatch, "frames 2", "tree /Multiplayer/Wheel/TextPanel"), "ROUND 1: Tap \"SPIN\" to start.");
	}

	[Fact]
	public void WheelSectorsBanTheOpponentsHintAddAHintOrPickTheBoard() {
		Play a = SignUp("device1", "Alice");
		// A spin seeds its draw with the whole seconds since the start: at 5 the ban, at 18 a hint, at 24 the 9x9 board.
		a.Run(FindMatch, "frames 2");
		Has(a.Run("call Wheel.SpineWheel", "seconds 7", "tree /Multiplayer/Wheel/TextPanel"), "Opponent can't use hint in this round.");
		// Waiting 6 seconds first moves the next spin's seed to 18.
		Has(a.Run("seconds 6", "call Wheel.SpineWheel", "seconds 6.5", "tree /Multiplayer/Wheel/TextPanel"), "You win a hint.");
		Has(a.Run("call Wheel.SpineWheel", "seconds 7", "tree /Multiplayer/Wheel/TextPanel"), "9x9");
		Assert.Equal("PackMulti9", Round("1").Get<string>("packName"));
		Assert.True(Round("1").Get<bool>("hasBanHint"));
		Assert.True(Round("1").Get<bool>("hasAdd1Hint"));
		// The won hint adds one to the start count of 5.
		Assert.Equal(6, PlayerPrefs.GetInt("HINT"));
	}
}
