using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

// Two devices share one backend file: each session is a new run of the start program on one device id.
public class MultiplayerTests {
	const string LoginDialog = "/Multiplayer/UIDialogLogin(Clone)";
	static MultiplayerManager Mm => MultiplayerManager.instance;
	static Wheel TheWheel => Object.FindObjectOfType<Wheel>();

	/// <summary>A run on this device that opens multiplayer from the main menu; first starts the device with no prefs.</summary>
	static Play Enter(string device, bool first = false) {
		Directory.CreateDirectory(Play.Dir);
		if (first) File.Delete(Path.Combine(Play.Dir, device + ".prefs"));
		var play = new Play(device, first && device == "device1");
		play.Run("seconds 1", "call UImanager.onMultiplayerClick", "seconds 2");
		return play;
	}

	static Play SignUp(string device, string name) {
		Play play = Enter(device, true);
		play.Run("call MyInput.OnAppendChar " + name, "call UIDialogLogin.OnClickOk " + LoginDialog, "seconds 2");
		return play;
	}

	// The bonus sectors let the wheel spin again; it spins until it stops on a board.
	static void SpinToBoard(Play play) {
		for (int i = 0; i < 8 && !TheWheel.buttonPlay.activeSelf; i++) play.Run("call Wheel.SpineWheel", "seconds 7");
	}

	// A cell's centre in screen pixels (README).
	static string Px(int cell, int m) {
		double c = 1001.953125 / m;
		return (int)System.Math.Round(39.02 + (cell % m + 0.5) * c) + " " + (int)System.Math.Round(459.02 + (cell / m + 0.5) * c);
	}

	/// <summary>Plays the round's level from the wheel's PLAY: solved from its data after wait seconds, or surrendered.</summary>
	static string PlayLevel(Play play, bool solve, float wait = 0) {
		string s = play.Run("call Wheel.Play", "seconds 1", "call UIDialogForMulti.CloseDialog /Canvas/Dialogs/UIDialogStartGameMulti(Clone)", "seconds 1", "tap 10 10", "seconds " + wait);
		if (solve) {
			MapLevel level = GameManager.instance.dataLevel[GameManager.instance.packName][GameManager.instance.levelIndex];
			foreach (string line in level.lines) {
				int[] cells = line.Split('-').Select(int.Parse).ToArray();
				play.Run(cells.Select((c, i) => (i == 0 ? "touch down " : "touch move ") + Px(c, level.matrix)).Append("touch up " + Px(cells[^1], level.matrix)).ToArray());
			}
		} else {
			s += play.Run("call UIGameManager.OnClickOption", "call UIDialogTwoButtonMulti.OnClickYes");
		}
		return s + play.Run("seconds 2", "tree /Canvas/Dialogs");
	}

	/// <summary>Closes the round's end dialog (first or second side) and goes back to the Multiplayer scene.</summary>
	static string Close(Play play) {
		string d = GameObject.Find("/Canvas/Dialogs/UIDialogEndRound_2(Clone)") != null ? "UIDialogEndRound.CloseDialog /Canvas/Dialogs/UIDialogEndRound_2(Clone)" : "UIDialogEndRound1.CloseDialog /Canvas/Dialogs/UIDialogEndRound_1(Clone)";
		return play.Run("call " + d, "seconds 3", "tree /Multiplayer");
	}

	static string Tab(string name) => "call /Multiplayer/MenuMultiplayer/Tabs/" + name + " Toggle.set_isOn true\ncall Multiplayer.GroupToggle /Multiplayer/MenuMultiplayer/Tabs/" + name;

	static ParseObject Match => ParseObject.GetQuery("UserData").FirstAsync().Result;
	static ParseObject Round(string turn) => ParseObject.GetQuery("Result").WhereEqualTo("Turn", turn).FirstAsync().Result;

	[Fact]
	public void NewPlayerTypesANameAndIsSignedInAsAGuest() {
		Play play = Enter("device1", true);
		Assert.Equal(PlayMode.MULTIPLAY, GameManager.instance.playMode);
		string s = play.Run("call UIDialogLogin.OnClickOk " + LoginDialog, "tree " + LoginDialog);
		Assert.Contains("Message \"Enter your name...\"", s);
		s = play.Run("call MyInput.OnAppendChar Alx", "call MyInput.OnAppendChar _backspace", "call MyInput.OnAppendChar ice", "tree " + LoginDialog);
		Assert.Contains("Text \"Alice\"", s);
		s = play.Run("call UIDialogLogin.OnClickOk " + LoginDialog, "seconds 2", "tree /Multiplayer");
		Assert.Contains("UserName \"Alice\"", s);
		Assert.DoesNotContain("  UIDialogLogin", s);
		Assert.EndsWith("GUEST", PlayerPrefs.GetString("USERID"));
		Assert.Equal(PlayerPrefs.GetString("USERID"), Mm.player.Get<string>("userId"));
		Assert.Equal(1, ParseObject.GetQuery("Leaderboard").CountAsync().Result);
	}

	[Fact]
	public void FindMatchSpinsABoardPlaysItAndWaitsForTheOpponent() {
		Play a = SignUp("device1", "Alice");
		string s = a.Run("call Multiplayer.FindMatch", "frames 2", "tree /Multiplayer/Wheel/TextPanel");
		Assert.Contains("ROUND 1: Tap \"SPIN\" to start.", s);
		SpinToBoard(a);
		Assert.Contains(Round("1").Get<string>("packName"), Const.PACK_MULTIPLAYER);
		s = PlayLevel(a, true);
		Assert.Contains("Puzzle complete\\nYour time:", s);
		s = Close(a);
		foreach (string t in new[] { "Status \"Opponent's Turn\"", "Name \"Opponent\"", "Round \"Round 1/6\"", "TimeLeft \"47 Hours left\"", "Score \"0 : 0\"" })
			Assert.Contains(t, s);
		Assert.Single(Round("1").Get<List<object>>("playerData"));
		Assert.Equal("OPEN", Round("1").Get<string>("status"));
		Assert.Equal("OPEN", Match.Get<string>("status"));
	}

	[Fact]
	public void SecondDeviceReplaysTheLevelAndTheFasterTimeWinsTheRound() {
		Play a = SignUp("device1", "Alice");
		a.Run("call Multiplayer.FindMatch", "frames 2");
		SpinToBoard(a);
		PlayLevel(a, true, 3);
		Close(a);
		Play b = SignUp("device2", "Bob");
		string s = b.Run("call Multiplayer.FindMatch", "frames 2", "tree /Multiplayer/Wheel");
		Assert.Contains("OpponentName \"Alice\"", s);
		Assert.Contains("ROUND 1: Opponent has finished the puzzle.", s);
		s = PlayLevel(b, true);
		Assert.Equal(((IDictionary<string, object>)Round("1").Get<List<object>>("playerData")[0]).Keys.Single(), GameManager.instance.levelIndex.ToString());
		Assert.Contains("titleResult \"You Win\"", s);
		Assert.Contains("titlePoints \"+4 pts\"", s);
		s = Close(b);
		Assert.Contains("ROUND 2: Tap \"SPIN\" to start.", s);
		Assert.Contains("Round1\n        You \"4\"\n        Opponent \"0\"", s);
		SpinToBoard(b);
		PlayLevel(b, false);
		s = Close(b);
		Assert.Contains("Round \"Round 2/6\"", s);
		Assert.Contains("Score \"4 : 0\"", s);
		a = Enter("device1");
		s = a.Run("tree /Multiplayer");
		Assert.Contains("Status \"YOUR TURN\"", s);
		Assert.Contains("Score \"0 : 4\"", s);
		s = a.Run("call User.OnClick", "seconds 1", "tree /Multiplayer");
		Assert.Contains("titleResult \"You Lose\"", s);
		Assert.Contains("ROUND 2: Opponent has finished the puzzle.", s);
	}

	[Fact]
	public void AfterRoundSixEachPlayerSeesTheEndOfTheMatchAndItsHistory() {
		Play a = SignUp("device1", "Alice");
		a.Run("call Multiplayer.FindMatch", "frames 2");
		SpinToBoard(a);
		PlayLevel(a, true);
		Close(a);
		Play b = SignUp("device2", "Bob");
		b.Run("call Multiplayer.FindMatch", "frames 2");
		// Each later session ends the round the other side began, then spins and begins the next; round 5's end goes to the list.
		string s = "";
		for (int round = 1; round < 6; round++) {
			Play p = round == 1 ? b : Enter(round % 2 == 1 ? "device2" : "device1");
			if (round > 1) p.Run("call User.OnClick", "seconds 1");
			PlayLevel(p, false);
			s = Close(p);
			if (round == 5) s = p.Run("call User.OnClick", "seconds 1", "tree /Multiplayer");
			Assert.Contains("ROUND " + (round + 1) + ": Tap \"SPIN\" to start.", s);
			SpinToBoard(p);
			PlayLevel(p, false);
			Close(p);
		}
		a = Enter("device1");
		a.Run("call User.OnClick", "seconds 1");
		PlayLevel(a, false);
		s = Close(a);
		Assert.Contains("GameResultPanel\n      Result \"YOU WON\"\n      Score \"4 : 0\"", s);
		Assert.Equal("COMPLETE", Match.Get<string>("status"));
		s = a.Run("call GameResultPanelController.OnClickClose", "call /Multiplayer/MenuMultiplayer/Tabs/History Toggle.set_isOn true",
			"call Multiplayer.GroupToggle /Multiplayer/MenuMultiplayer/Tabs/History", "seconds 1", "tree /Multiplayer/MenuMultiplayer");
		Assert.Contains("WinLoss \"YOU WON\"", s);
		Assert.Contains("WonLost \"1 : 0\"", s);
		b = Enter("device2");
		s = b.Run("tree /Multiplayer");
		Assert.Contains("Status \"YOUR TURN\"", s);
		s = b.Run("call User.OnClick", "seconds 1", "tree /Multiplayer");
		Assert.Contains("Result \"YOU LOST\"\n      Score \"0 : 4\"", s);
		Assert.Contains("titleRound \"Round 6\"", s);
		Assert.True(Match.Get<bool>("hasSeenResult"));
		Assert.Equal(2, ParseObject.GetQuery("History").CountAsync().Result);
	}

	[Fact]
	public void ARoundHasAClockTwoHintsAtMostNoneWhenBannedAndSurrenderCountsAsTheLimit() {
		Play a = SignUp("device1", "Alice");
		a.Run("call Multiplayer.FindMatch", "frames 2");
		Engine.Run(() => TheWheel.wheel.transform.eulerAngles = new Vector3(0, 0, 30));
		string s = a.Run("call Wheel.CompleteRotation", "tree /Multiplayer/Wheel/TextPanel");
		Assert.Contains("Opponent can't use hint in this round.", s);
		SpinToBoard(a);
		s = a.Run("call Wheel.Play", "seconds 1", "call UIDialogForMulti.CloseDialog /Canvas/Dialogs/UIDialogStartGameMulti(Clone)", "seconds 1", "tap 10 10", "seconds 3", "tree /Canvas/Multiplayer");
		Assert.Contains("textPlayTime \"3.5s\"", s);
		// The second hint hides the button; a third does nothing.
		a.Run("call UIGameManager.onSuggest /Canvas", "call UIGameManager.onSuggest /Canvas", "call UIGameManager.onSuggest /Canvas");
		Assert.Equal(3, PlayerPrefs.GetInt("HINT"));
		Assert.False(UIGameManager.instance.HintButton.activeSelf);
		s = a.Run("call UIGameManager.OnClickOption", "tree /Canvas/Dialogs", "call UIDialogTwoButtonMulti.OnClickYes", "seconds 2");
		Assert.Contains("This round's time will be 1800 seconds if you quit.", s);
		Assert.Equal(1800f, Round("1").Get<float>("timeCompPlayer"));
		Close(a);
		Play b = SignUp("device2", "Bob");
		b.Run("call Multiplayer.FindMatch", "frames 2", "call Wheel.Play", "seconds 1");
		Assert.True(UIGameManager.instance.HintButton != null && !UIGameManager.instance.HintButton.activeSelf);
	}

	[Fact]
	public void LobbyListsTheGamesSwitchesTabsRefreshesOnAPushAndGoesBack() {
		Play a = SignUp("device1", "Alice");
		a.Run("call Multiplayer.FindMatch", "frames 2");
		SpinToBoard(a);
		PlayLevel(a, false);
		Close(a);
		// A later run signs the saved player in again.
		a = Enter("device1");
		string s = a.Run("tree /Multiplayer");
		Assert.Contains("Status \"Opponent's Turn\"", s);
		Assert.DoesNotContain("UIDialogLogin", s);
		// The opponent's move reaches the backend, then its push.
		Engine.Run(() => { ParseObject m = Match; m["playTurn"] = Mm.player.Get<string>("userId"); m.SaveAsync(); });
		s = a.Run("push {\"notify\":\"true\"}", "seconds 1", "tree /Multiplayer/MenuMultiplayer/ScrollRect");
		Assert.Contains("Status \"YOUR TURN\"", s);
		s = a.Run(Tab("History").Split('\n').Append("seconds 1").Append("tree /Multiplayer/MenuMultiplayer/ScrollRect").ToArray());
		Assert.DoesNotContain("Match(Clone)", s);
		s = a.Run(Tab("LeaderBoard").Split('\n').Append("seconds 1").Append("tree /CanvasLeaderBoard").ToArray());
		Assert.Contains("loading \"Log in with Facebook \\nto see and join the Leaderboard\"", s);
		s = a.Run(Tab("Games").Split('\n').Append("seconds 1").Append("tree").ToArray());
		Assert.Contains("Status \"YOUR TURN\"", s);
		Assert.DoesNotContain("  Leaderboard", s);
		a.Run("call Multiplayer.BackKey", "frames 2");
		Assert.Equal("MenuScene", Engine.ActiveScene);
		Assert.Equal(PlayMode.SINGLEPLAY, GameManager.instance.playMode);
	}

	[Fact]
	public void LeaderboardAsksForFacebookThenLinksTheGuestAndRanksThePlayers() {
		Play a = SignUp("device1", "Alice");
		string guest = PlayerPrefs.GetString("USERID");
		a.Run("call Multiplayer.FindMatch", "frames 2", "call Wheel.Back", "seconds 1");
		Engine.Run(() => {
			for (int i = 1; i <= 11; i++) {
				var row = new ParseObject("Leaderboard");
				row["userId"] = "p" + i; row["username"] = "Player" + i; row["score"] = i * 10;
				row.SaveAsync();
			}
		});
		try {
			string s = a.Run(Tab("LeaderBoard").Split('\n').Append("seconds 1").Append("call Leaderboard.FBLogin").Append("tree /CanvasLeaderBoard").ToArray());
			Assert.Contains("facebook: login cancelled", s);
			Assert.Contains("Log in with Facebook", s);
			Assert.Contains("PlayerCount \"12 PLAYERS\"", s);
			Facebook.Unity.FB.TestUser = "fb1:Alice Smith";
			s = a.Run("call Leaderboard.FBLogin", "seconds 1", "tree /CanvasLeaderBoard");
			Assert.Equal("fb1", Mm.player.Get<string>("userId"));
			Assert.Equal("fb1", Match.Get<string>("playerID"));
			Assert.Equal("Alice Smith", ParseObject.GetQuery("Leaderboard").WhereEqualTo("userId", "fb1").FirstAsync().Result.Get<string>("username"));
			Assert.Equal(0, ParseObject.GetQuery("Leaderboard").WhereEqualTo("userId", guest).CountAsync().Result);
			Assert.Contains("Top1\n          Avatar [defaultAvatar]\n          Bg\n          Rank \"1\"\n          Name \"Player11\"\n          Score \"110\"", s);
			Assert.Equal(7, s.Split('\n').Count(l => l.Contains("Rank(Clone)")));
			Assert.Contains("MyInfo\n      Avatar [defaultAvatar]\n      Bg\n      Rank \"12\"\n      Name \"Alice Smith\"", s);
			Assert.Contains("SeeMore", s);
			s = a.Run("call Leaderboard.seeMore 10", "tree /CanvasLeaderBoard");
			Assert.Equal(9, s.Split('\n').Count(l => l.Contains("Rank(Clone)")));
			Assert.DoesNotContain("SeeMore", s);
		} finally {
			Facebook.Unity.FB.TestUser = null;
			Facebook.Unity.FB.LogOut();
		}
	}

	[Fact]
	public void AtThreeOpenMatchesFindMatchOffersSlotsThatOnlyAPaidPurchaseAdds() {
		Play a = SignUp("device1", "Alice");
		for (int i = 0; i < 3; i++) a.Run("call Multiplayer.FindMatch", "frames 2", "call Wheel.Back", "seconds 1");
		string s = a.Run("call Multiplayer.FindMatch", "frames 2", "tree /Multiplayer");
		Assert.Equal(3, s.Split('\n').Count(l => l.Contains("Status \"YOUR TURN\"")));
		Assert.Contains("UIDialogBuySlot(Clone)", s);
		a.Run("call UIDialogTwoButtonMulti.OnClickYes");
		Assert.Equal(3, Mm.slot);
		Assert.Equal("NO", PlayerPrefs.GetString("UNLIMITEDSLOT", "NO"));
		UnityEngine.Purchasing.StoreStandIn.PayNext();
		a.Run("call Multiplayer.FindMatch", "frames 2", "call UIDialogTwoButtonMulti.OnClickYes");
		Assert.Equal(9999, Mm.slot);
		Assert.Equal("YES", PlayerPrefs.GetString("UNLIMITEDSLOT"));
		s = a.Run("call Multiplayer.FindMatch", "frames 2", "tree /Multiplayer/Wheel/TextPanel");
		Assert.Contains("ROUND 1: Tap \"SPIN\" to start.", s);
		Assert.Equal(4, ParseObject.GetQuery("UserData").CountAsync().Result);
	}

	[Fact]
	public void WheelSectorsBanTheOpponentsHintAddAHintOrPickTheBoard() {
		Play a = SignUp("device1", "Alice");
		a.Run("call Multiplayer.FindMatch", "frames 2");
		var sectors = new (int angle, string message, string pack)[] {
			(30, "Opponent can't use hint in this round.", null), (210, "You win a hint.", null), (90, "6x6", "PackMulti6"),
			(150, "7x7", "PackMulti7"), (270, "8x8", "PackMulti8"), (330, "9x9", "PackMulti9") };
		foreach (var (angle, message, pack) in sectors) {
			Engine.Run(() => TheWheel.wheel.transform.eulerAngles = new Vector3(0, 0, angle));
			Assert.Contains(message, a.Run("call Wheel.CompleteRotation", "tree /Multiplayer/Wheel/TextPanel"));
			Assert.Equal(pack, Round("1").TryGetValue("packName", out string p) ? p : null);
		}
		Assert.True(Round("1").Get<bool>("hasBanHint"));
		Assert.True(Round("1").Get<bool>("hasAdd1Hint"));
		Assert.Equal(6, PlayerPrefs.GetInt("HINT"));
	}
}
