// The "Multiplayer" scene's table: the lobby, the wheel, the leaderboard and the multiplayer dialogs.
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable {
	/// <summary>
	/// Registers the scene builder and three dialog prefabs; the two two-button dialogs differ only
	/// in root name and question text.
	/// </summary>
	static void RegisterMultiplayer() {
		Engine.Scenes["Multiplayer"] = MultiplayerScene;
		Engine.Prefabs["Dialog/UIDialogLogin"] = LoginDialog;
		Engine.Prefabs["Dialog/UIDialogBuySlot"] = () => TwoButtonDialog("UIDialogBuySlot", "All your match slots are in use. Buy unlimited slots?");
		Engine.Prefabs["Dialog/UIDialogWatchVideoAdsOffer"] = () => TwoButtonDialog("UIDialogWatchVideoAdsOffer", "Watch a video for one more hint?");
		// UIDialogOK, UIDialogLoading(Multi), UIDialogEndRound_2 and AddHintAnim come from the menu and board tables.
	}

	static void MultiplayerScene() {
		// UImanager sits on the root from the start; Multiplayer joins it only at the end of the
		// build.
		GameObject root = Obj("Multiplayer", null, typeof(RectTransform), typeof(UImanager));
		Transform r = root.transform;

		// The lobby: header, tabs (toggles named as Multiplayer.GroupToggle reads them), find-match button, the list.
		GameObject lobby = Obj("MenuMultiplayer", r, typeof(RectTransform));
		GameObject header = Obj("Header", lobby.transform, typeof(RectTransform));
		// Add returns the new MenuMultiplayerController, whose header field takes the Header's
		// RectTransform in the same statement.
		Add<MenuMultiplayerController>(lobby).header = header.GetComponent<RectTransform>();
		Text userName = Label(header.transform, "UserName");
		GameObject avatar = Obj("UserAvatar", header.transform, typeof(Image));
		GameObject tabs = Obj("Tabs", lobby.transform, typeof(RectTransform));
		Toggle games = Obj("Games", tabs.transform, typeof(Toggle)).GetComponent<Toggle>();
		// The Games tab starts on; History and LeaderBoard are toggles kept only by name.
		games.isOn = true;
		Obj("History", tabs.transform, typeof(Toggle));
		Obj("LeaderBoard", tabs.transform, typeof(Toggle));
		Obj("FindMatch", lobby.transform, typeof(Button));
		GameObject scroll = Obj("ScrollRect", lobby.transform, typeof(ScrollRect));
		GameObject list = Obj("ScrollView", scroll.transform, typeof(RectTransform));
		// The lobby list's SlotController gets the Slot template; Multiplayer.scrollView later
		// points at this same ScrollView object.
		Add<SlotController>(list).slot = Asset("Multiplayer/Slot", () => Obj("Slot", null, typeof(RectTransform)));

		// The wheel screen: children 0 text panel, 1 table (the wheel), 2 buttons, 3 end-of-match panel, 4 rounds panel.
		GameObject wheelGo = Obj("Wheel", r, typeof(RectTransform));
		// The wheel starts inactive, yet its components are added and wired while it is off; its
		// children's order 0 to 4 comes from the build order below.
		wheelGo.SetActive(false);
		Wheel w = Add<Wheel>(wheelGo);
		Transform wt = wheelGo.transform;
		w.message = Label(Obj("TextPanel", wt, typeof(RectTransform)).transform, "Message");
		GameObject table = Obj("Table", wt, typeof(RectTransform));
		w.wheel = Obj("WheelDisc", table.transform, typeof(RectTransform));
		w.player = Obj("PlayerAvatar", table.transform, typeof(Image));
		w.playerNameText = Label(table.transform, "PlayerName");
		w.opponent = Obj("OpponentAvatar", table.transform, typeof(Image));
		w.opponentNameText = Label(table.transform, "OpponentName");
		Transform buttons = Obj("ButtonPanel", wt, typeof(RectTransform)).transform;
		w.buttonSpin = Obj("Spin", buttons, typeof(Button), typeof(Animation));
		w.buttonPlay = Obj("Play", buttons, typeof(Button));
		w.buttonHints = Obj("Hints", buttons, typeof(RectTransform));
		Label(w.buttonHints.transform, "Count");
		w.buttonBuyHints = Obj("BuyHints", buttons, typeof(Button));
		// The ban notice is built with its text already set; only its GameObject is kept on the
		// wheel.
		w.blockedTextObject = Label(buttons, "HintBanned", "Your hint is banned this round").gameObject;
		GameObject result = Obj("GameResultPanel", wt, typeof(RectTransform));
		// The result panel starts hidden; Multiplayer later holds it as gameResultPanel.
		result.SetActive(false);
		GameResultPanelController resultPanel = Add<GameResultPanelController>(result);
		resultPanel.resultText = Label(result.transform, "Result");
		resultPanel.scoreText = Label(result.transform, "Score");
		GameObject rounds = Obj("RoundPanel", wt, typeof(RectTransform));
		RoundPanelController roundPanel = Add<RoundPanelController>(rounds);
		roundPanel.userScoreText = Label(rounds.transform, "You");
		roundPanel.opponentScoreText = Label(rounds.transform, "Opponent");
		// Six round items, Round1 to Round6; index i holds round i + 1, and roundNumber is set to
		// match.
		roundPanel.roundItemsController = new RoundItemController[6];
		for (int i = 0; i < 6; i++) {
			GameObject item = Obj("Round" + (i + 1), rounds.transform, typeof(RectTransform));
			RoundItemController ri = Add<RoundItemController>(item);
			ri.roundNumber = i + 1;
			ri.overlayRound = Obj("Overlay", item.transform, typeof(Image));
			ri.titleActiveRound = Obj("Active", item.transform);
			ri.userScore = Label(item.transform, "You");
			ri.opponentScore = Label(item.transform, "Opponent");
			roundPanel.roundItemsController[i] = ri;
		}
		w.roundPanelController = roundPanel;

		// The leaderboard: contanView's first three children are the top-3 rows; FBLogin is found by its path.
		GameObject lbRoot = Obj("CanvasLeaderBoard", null, typeof(RectTransform));
		Leaderboard lb = Add<Leaderboard>(lbRoot);
		GameObject lbUI = Obj("Leaderboard", lbRoot.transform, typeof(RectTransform));
		lbUI.SetActive(false);
		lb.playerCount = Label(lbUI.transform, "PlayerCount");
		Transform view = Obj("Scroll View", lbUI.transform, typeof(RectTransform)).transform;
		lb.contanView = Obj("Content", view, typeof(RectTransform)).transform;
		// Top1 to Top3 are made before SeeMore, so they are Content's first three children; all
		// start hidden.
		for (int i = 0; i < 3; i++) RankRow("Top" + (i + 1), lb.contanView).SetActive(false);
		lb.seeMoreBtn = Obj("SeeMore", lb.contanView, typeof(Button));
		lb.seeMoreBtn.SetActive(false);
		lb.loadingtxt = Label(view, "loading");
		// FBLogin sits under the loading label, so its path is
		// /CanvasLeaderBoard/Leaderboard/Scroll View/loading/FBLogin.
		GameObject fb = Obj("FBLogin", lb.loadingtxt.transform, typeof(Image), typeof(ButtonFB));
		fb.GetComponent<ButtonFB>().spriteLogOut = Spr("FBLogOut");
		lb.btnFb = Obj("Button", fb.transform, typeof(Button)).GetComponent<Button>();
		lb.loadingMyinfotxt = Label(lbUI.transform, "LoadingMyInfo");
		// MyInfo is a rank row plus a sixth child, Badge, after the five standard ones; it starts
		// hidden.
		lb.myInfo = RankRow("MyInfo", lbUI.transform);
		Obj("Badge", lb.myInfo.transform, typeof(Image));
		lb.myInfo.SetActive(false);
		lb.imgLeaderBoardTmp = Obj("LeaderBoardTmp", lbUI.transform, typeof(Image)).GetComponent<Image>();
		lb.top123 = new Sprite[3];
		// top123 holds sprites named Top1 to Top3, with Top1 at index 0.
		for (int i = 0; i < 3; i++) lb.top123[i] = Spr("Top" + (i + 1));
		// The rank row template has no parent, unlike the rows placed under Content and the
		// leaderboard panel.
		lb.user = Asset("Multiplayer/Rank", () => RankRow("Rank", null));

		// Added last, so the list's SlotController has started before Multiplayer.Start can refresh it.
		Multiplayer mp = Add<Multiplayer>(root);
		mp.leaderboardUI = lbUI;
		mp.menuMultiplayer = lobby;
		mp.spineWheel = wheelGo;
		mp.scrollView = list;
		// Match rows are tagged Slot and history rows Untagged; otherwise both templates are built
		// alike.
		mp.prefabUser = Asset("Multiplayer/Match", () => MatchRow("Match", "Slot"));
		mp.prefabHistory = Asset("Multiplayer/History", () => MatchRow("HistoryRow", "Untagged"));
		mp.userAvatar = avatar;
		mp.userName = userName;
		mp.scrollRect = scroll;
		// toggle points at the Games tab, the one switched on above.
		mp.toggle = games.gameObject;
		mp.gameResultPanel = result;
		// wheelObject is the Table, child 1 of the wheel, not the wheel root held in spineWheel.
		mp.wheelObject = table;
	}

	/// <summary>A lobby row: a match (tagged "Slot", as Multiplayer finds them) or a history entry.</summary>
	static GameObject MatchRow(string name, string tag) {
		// Each row is a Button carrying a User component whose Text fields are filled from Label
		// children.
		GameObject row = Obj(name, null, typeof(RectTransform), typeof(Button));
		row.tag = tag;
		User u = Add<User>(row);
		Transform t = row.transform;
		u.statusImage = Obj("StatusImage", t, typeof(Image)).GetComponent<Image>();
		u.status = Label(t, "Status");
		u.displayName = Label(t, "Name");
		u.turnTxt = Label(t, "Round");
		u.expireTxt = Label(t, "TimeLeft");
		u.ratioText = Label(t, "Score");
		u.winLossTxt = Label(t, "WinLoss");
		u.vsWinLose = Label(t, "WonLost");
		// The two win/loss labels start hidden, unlike the other texts.
		u.winLossTxt.gameObject.SetActive(false);
		u.vsWinLose.gameObject.SetActive(false);
		u.userAvatar = Obj("Avatar", t, typeof(Image)).transform;
		return row;
	}

	/// <summary>A leaderboard row: children 0 avatar, 1 background, 2 rank, 3 name, 4 score.</summary>
	static GameObject RankRow(string name, Transform parent) {
		GameObject row = Obj(name, parent, typeof(RectTransform));
		Obj("Avatar", row.transform, typeof(Image));
		Obj("Bg", row.transform, typeof(Image));
		Label(row.transform, "Rank");
		Label(row.transform, "Name");
		Label(row.transform, "Score");
		return row;
	}

	/// <summary>The name dialog: the on-screen keys type into its MyInput, whose label is username.</summary>
	static GameObject LoginDialog() {
		GameObject d = Obj("UIDialogLogin", null, typeof(RectTransform));
		Transform panel = Obj("Panel", d.transform, typeof(RectTransform)).transform;
		UIDialogLogin login = Add<UIDialogLogin>(d);
		login.message = Label(panel, "Message", "Enter your name");
		GameObject field = Obj("InputField", panel, typeof(MyInput));
		login.inputField = field.GetComponent<MyInput>();
		// username is the Text under InputField and is also set as the MyInput's textComponent, so
		// both fields refer to one label.
		login.username = Label(field.transform, "Text");
		login.inputField.textComponent = login.username;
		// OK is kept only by name; no field holds it.
		Obj("OK", panel, typeof(Button));
		return d;
	}

	static GameObject TwoButtonDialog(string name, string content) {
		GameObject d = Obj(name, null, typeof(RectTransform));
		Transform panel = Obj("Panel", d.transform, typeof(RectTransform)).transform;
		UIDialogTwoButtonMulti dialog = Add<UIDialogTwoButtonMulti>(d);
		// content gets the given question, while sub_content is made with no text argument.
		dialog.content = Label(panel, "Content", content);
		dialog.sub_content = Label(panel, "SubContent");
		// Yes and No are plain buttons that the dialog holds in no field.
		Obj("Yes", panel, typeof(Button));
		Obj("No", panel, typeof(Button));
		return d;
	}
}
