// InGameScene's table and the board's prefabs.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable {
	// Line_Icon names: the colour table's columns; the index picks the scenery style in GamePlay.LoadItem.
	static readonly string[] LineNames = { "city1", "city2", "forest", "water", "pine", "city3", "street", "city4", "railway", "city5" };
	/// <summary>
	/// Twenty-seven names in level-major order: house_long_lvl1_a, _b, _c, then house_small_lvl1_a
	/// and so on to house_tall_lvl3_c, so each run of nine is one level, as ItemHouse's Skip(9 *
	/// l).Take(9) relies on.
	/// </summary>
	static readonly string[] Houses = (from l in new[] { 1, 2, 3 } from k in new[] { "long", "small", "tall" } from n in "abc" select "house_" + k + "_lvl" + l + "_" + n).ToArray();
	/// <summary>
	/// Nine names, three per kind: tree_2branch_1 to _3, then the pine ones, then the circle ones.
	/// </summary>
	static readonly string[] Trees = (from k in new[] { "2branch", "pine", "circle" } from n in "123" select "tree_" + k + "_" + n).ToArray();
	static readonly string[] Stones = { "stone_1", "stone_2", "stone_3" };
	static readonly string[] Cars = { "car_h1", "car_h2", "car_h3", "car_v1", "car_v2", "car_v3" };

	/// <summary>
	/// Registers InGameScene's builder and, for each pack in Const.NOMAL_PACK_NAME, factories for
	/// its sprite set and its landmark root; each lambda captures its own iteration's p and n.
	/// </summary>
	static void RegisterGame() {
		Engine.Scenes["InGameScene"] = InGame;
		foreach (string p in Const.NOMAL_PACK_NAME) {
			Engine.Prefabs["PacksSprite/" + p] = () => PackSprites(p);
			// Landmark count per pack: Saigon 3, Kid 4, the four named cities 2, every other pack
			// 1; e.g. Sydney gives Building_Sydney holding Landmark0 and Landmark1.
			int n = p == "Saigon" ? 3 : p == "Kid" ? 4 : new[] { "Da Nang", "Sydney", "Amsterdam", "Moscow" }.Contains(p) ? 2 : 1;
			Engine.Prefabs["SpecialBuilding/Building_" + p] = () => Landmarks("Building_" + p, n);
		}
		Engine.Prefabs["Item_water"] = () => Kids(Obj("Item_water", null), "ship_h1", "ship_h2", "ship_h3", "ship_v1", "ship_v2");
		Engine.Prefabs["Item_water_kid"] = () => Kids(Obj("Item_water_kid", null), "boat_h1", "boat_h2", "boat_h3", "boat_v1", "boat_v2");
		Engine.Prefabs["Particles/snow"] = () => Obj("snow", null);
		Engine.Prefabs["Particles/sakura"] = () => Obj("sakura", null);
		Engine.Prefabs["Dialog/PauseScreen"] = PauseScreen;
		Engine.Prefabs["Dialog/UIDialogForMulti"] = () => GameDialog("UIDialogForMulti", typeof(UIDialogForMulti));
		Engine.Prefabs["Dialog/UIDialogStartGameMulti"] = () => GameDialog("UIDialogStartGameMulti", typeof(UIDialogForMulti));
		Engine.Prefabs["Dialog/UIDialogEndRound_1"] = () => GameDialog("UIDialogEndRound_1", typeof(UIDialogEndRound1));
		Engine.Prefabs["Dialog/UIDialogQuitMulti"] = () => GameDialog("UIDialogQuitMulti", typeof(UIDialogTwoButtonMulti));
		Engine.Prefabs["Dialog/UIDialogEndRound_2"] = () => GameDialog("UIDialogEndRound_2", typeof(UIDialogEndRound));
		// A null type gives a dialog with only its panel and no component.
		Engine.Prefabs["Dialog/UIDialogLoadingMulti"] = () => GameDialog("UIDialogLoadingMulti", null);
		Engine.Prefabs["AddHintAnim"] = () => Obj("AddHintAnim", null, typeof(RectTransform), typeof(AssemblyCSharp.HintAnimEffect));
	}

	/// <summary>
	/// Every sprite is a 100 by 100 rectangle with a centred pivot and no texture; only the name
	/// tells them apart, and that name is what Tree prints in brackets.
	/// </summary>
	static Sprite Spr(string name) {
		Sprite s = Sprite.Create(null, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100);
		s.name = name;
		return s;
	}

	/// <summary>An object drawn by a SpriteRenderer, with the given components.</summary>
	static GameObject Sp(string name, Transform parent, params Type[] more) {
		GameObject go = Obj(name, parent, typeof(SpriteRenderer));
		foreach (Type t in more) go.AddComponent(t);
		return go;
	}

	/// <summary>Adds a sprite child per name.</summary>
	static GameObject Kids(GameObject go, params string[] names) {
		// Children are created in argument order, so child indices follow the names, and the
		// parent is returned so calls can nest.
		foreach (string n in names) Sp(n, go.transform);
		return go;
	}

	/// <summary>A prefab that src never loads by path: the board templates GeneralObject and the pools copy, the lobby's rows.</summary>
	static GameObject Asset(string path, Func<GameObject> build) {
		// The factory is stored before Resources.Load asks for the same path, so the inspector
		// field receives what that load returns under this name.
		Engine.Prefabs[path] = build;
		return (GameObject)Resources.Load(path);
	}

	/// <summary>A Text child under parent for every Text field the component leaves unset.</summary>
	static void Texts(Component c, Transform parent) {
		// Only public fields are scanned; each Text field still null gets a child named after the
		// field, while fields already set are left alone.
		foreach (var f in c.GetType().GetFields())
			if (f.FieldType == typeof(Text) && f.GetValue(c) == null) f.SetValue(c, Obj(f.Name, parent, typeof(Text)).GetComponent<Text>());
	}

	/// <summary>A dialog: the component on the root, child 0 the panel its code tweens, holding its texts.</summary>
	static GameObject GameDialog(string name, Type type) {
		GameObject d = Obj(name, null, typeof(RectTransform));
		GameObject panel = Obj("Panel", d.transform, typeof(Image));
		// The component sits on the root while its Text children go under Panel, child 0.
		if (type != null) Texts(d.AddComponent(type), panel.transform);
		return d;
	}

	static GameObject PackSprites(string pack) {
		SpritesPacks s = Add<SpritesPacks>(Obj(pack, null));
		// Every pack gets the same sprite names, so packs differ only in the root's name; the
		// stones fill Sprite_Button_Array.
		s.Sprite_House_Array = Houses.Select(Spr).ToArray();
		s.Sprite_Tree_Array = Trees.Select(Spr).ToArray();
		s.Sprite_Button_Array = Stones.Select(Spr).ToArray();
		s.Sprite_Car_Array = Cars.Select(Spr).ToArray();
		s.bridgeSprite = new[] { Spr("bridge_height"), Spr("bridge_width") };
		return s.gameObject;
	}

	/// <summary>Spine landmarks, hidden until GamePlay.LoadItem places one.</summary>
	static GameObject Landmarks(string name, int n) {
		GameObject root = Obj(name, null);
		for (int i = 0; i < n; i++) {
			GameObject l = Obj("Landmark" + i, root.transform, typeof(MeshRenderer), typeof(SkeletonAnimation));
			l.GetComponent<MeshRenderer>().enabled = false;
			l.GetComponent<SkeletonAnimation>().enabled = false;
		}
		return root;
	}

	static GameObject PauseScreen() {
		GameObject d = Obj("PauseScreen", null, typeof(RectTransform));
		Transform panel = Obj("Panel", d.transform, typeof(Image)).transform;
		PauseSettings p = Add<PauseSettings>(d);
		// The unset Text fields of PauseSettings become children of Panel, ahead of the three
		// button groups.
		Texts(p, panel);
		p.dialog = panel.gameObject;
		// groupButton holds Switches, Actions and Close in that order; RemoveAds and Exit both go
		// under Actions, index 1, and only RemoveAds is kept in a field.
		p.groupButton = new[] { "Switches", "Actions", "Close" }.Select(n => Obj(n, panel, typeof(RectTransform))).ToArray();
		p.btnRemoveAds = Obj("RemoveAds", p.groupButton[1].transform, typeof(Image), typeof(Button));
		Obj("Exit", p.groupButton[1].transform, typeof(Image), typeof(Button));
		return d;
	}

	/// <summary>The board's inspector values on the boot scene's pools and GeneralObject.</summary>
	static void BoardObjects(GameObject manager, GeneralObject g) {
		manager.GetComponent<LinePrefab>().lineColor = Asset("Board/Segment", () => {
			// Segment's children are Corner 0, BridgeIn 1, BridgeOut 2 and Tip 3; the loop
			// disables the renderers of 1 to 3, leaving only Corner drawn.
			GameObject s = Kids(Sp("Segment", null, typeof(Circle_line)), "Corner", "BridgeIn", "BridgeOut", "Tip");
			for (int i = 1; i < 4; i++) s.transform.GetChild(i).GetComponent<SpriteRenderer>().enabled = false;
			return s;
		});
		manager.GetComponent<fillPrefab>().fillObject = Asset("Board/Fill", () => Sp("Fill", null, typeof(fill)));
		ObjectManager om = manager.GetComponent<ObjectManager>();
		om.shadow = Asset("Board/Shadow", () => Sp("Shadow", null));
		om.itemTmp = Asset("Board/Item", () => Sp("Item", null, typeof(RectTransform)));
		// Ten circle templates, Circle0 to Circle9, each with Base then Icon as children; Select's
		// i is captured per element, so each factory builds its own index.
		g.Circle_Icon = Enumerable.Range(0, 10).Select(i => Asset("Board/Circle" + i, () => Kids(Sp("Circle" + i, null, typeof(Circle)), "Base", "Icon"))).ToArray();
		// One line template per LineNames entry, in the same order, each with the road sprite as
		// textureTmp; Corner, child 0, starts hidden and Straight is drawn.
		g.Line_Icon = LineNames.Select(n => Asset("Board/" + n, () => {
			GameObject l = Kids(Sp(n, null, typeof(Line_texture)), "Corner", "Straight");
			l.GetComponent<Line_texture>().textureTmp = Spr("road");
			l.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
			return l;
		})).ToArray();
		// Item[0] is never read; Item[2] is replaced by Item_water at each level's start.
		g.Item = new[] { null, Asset("Board/Cars", () => Kids(Obj("Cars", null), Cars)), null, Asset("Board/Railway", () => Kids(Obj("Railway", null), "train")) };
		// Houses0 gets the lvl1 names (indices 0 to 8), Houses1 the lvl2 ones (9 to 17) and
		// Houses2 the lvl3 ones (18 to 26).
		g.ItemHouse = Enumerable.Range(0, 3).Select(l => Asset("Board/Houses" + l, () => Kids(Obj("Houses" + l, null), Houses.Skip(9 * l).Take(9).ToArray()))).ToArray();
		g.ItemTree = Asset("Board/Trees", () => Kids(Obj("Trees", null), Trees));
		g.ItemButton = Asset("Board/Stones", () => Kids(Obj("Stones", null), Stones));
		// The bridge sprites come height first, then width, the same order as each pack's
		// bridgeSprite.
		g.BridgeGeneral_Sprite = new[] { Spr("bridge_height"), Spr("bridge_width") };
		g.Gid_horizontal = Asset("Board/GridLine", () => Sp("GridLine", null));
		g.circleTouch = Asset("Board/Touch", () => { GameObject t = Sp("Touch", null); t.GetComponent<SpriteRenderer>().enabled = false; return t; });
		g.bridgePrefab = Asset("Board/Bridge", () => Sp("Bridge", null));
		g.tutorial = Asset("Board/Tutorial", () => Obj("Tutorial", null, typeof(MeshRenderer), typeof(SkeletonAnimation)));
		g.tutorial_bridge = Asset("Board/TutorialBridge", () => Obj("TutorialBridge", null, typeof(MeshRenderer), typeof(SkeletonAnimation)));
		g.dataColor = Res("Colors");
	}

	/// <summary>InGameScene: the board (Pack with its two game screens) and the Canvas (UIGameManager and its panels).</summary>
	static void InGame() {
		// The camera of the README's pixel mapping: 9.6 world units above and below the centre, 100 pixels a unit.
		GameObject cam = Obj("Main Camera", null, typeof(Camera));
		// With orthographicSize 9.6 the view is 19.2 units tall, 1920 pixels at 100 pixels a unit;
		// z -10 keeps the camera in front of objects left at z 0.
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		cam.GetComponent<Camera>().orthographicSize = 9.6f;

		Pack pack = Add<Pack>(Obj("Game", null));
		// A screen keeps its first 5 descendants (GamePlay.destroyOnFinish); everything placed later goes.
		pack.gamescreen1 = Kids(Obj("Screen1", pack.transform), "Frame");
		pack.gamescreen2 = Kids(Obj("Screen2", pack.transform), "Frame");
		// Each screen gets Frame with Top, Bottom, Left and Right under it: exactly the five
		// descendants destroyOnFinish keeps.
		foreach (GameObject s in new[] { pack.gamescreen1, pack.gamescreen2 }) Kids(s.transform.GetChild(0).gameObject, "Top", "Bottom", "Left", "Right");
		// Only position tells the two screens apart; Screen2 is moved along x and otherwise built
		// like Screen1.
		pack.gamescreen2.transform.position = new Vector2(1536, 0);

		Transform c = Obj("Canvas", null, typeof(RectTransform)).transform;
		UIGameManager ui = Add<UIGameManager>(c.gameObject);
		Transform row = Obj("Buttons", Obj("Controls", c, typeof(RectTransform)).transform, typeof(RectTransform)).transform;
		// Every control button lands in Controls/Buttons with an Image and a Button.
		GameObject Btn(string name) => Obj(name, row, typeof(Image), typeof(Button));
		ui.SettingsButton = Btn("Settings");
		ui.PreviousButton = Btn("Previous");
		ui.NextButton = Btn("Next");
		ui.RetryButton = Btn("Retry");
		ui.HintButton = Btn("Hint");
		ui.NextCompleteButton = Btn("NextLevel");
		ui.ShareButton = Btn("Share");
		ui.QuestionButton = Btn("StarRules");
		// textHint holds the GameObject of the count label inside the Hint button's Badge;
		// pack.txtHint later takes the Text on that same object.
		ui.textHint = Obj("Count", Obj("Badge", ui.HintButton.transform, typeof(Image)).transform, typeof(Text));

		ui.imageTop = Obj("Top", c, typeof(RectTransform));
		Transform top = ui.imageTop.transform;
		ui.stars = Obj("Header", top, typeof(Image));
		// Three slot images go under Header; only Header itself is kept, in ui.stars.
		for (int i = 1; i <= 3; i++) Obj("Slot" + i, ui.stars.transform, typeof(Image));
		ui.txtPackName = Obj("PackName", top, typeof(Text)).GetComponent<Text>();
		Obj("Divider", top, typeof(Image));
		ui.textLevel = Obj("LevelName", top, typeof(Text)).GetComponent<Text>();
		Obj("LevelButton", top, typeof(RectTransform));
		ui.starArr = Obj("Stars", c, typeof(RectTransform));
		for (int i = 1; i <= 3; i++) Obj("Star" + i, ui.starArr.transform, typeof(Image));
		// Pack owns the slider and the percent Text, and ui.textComplete holds that same Text's
		// GameObject, so both scripts work on one label.
		pack.sliderComplete = Obj("Progress", c, typeof(Slider)).GetComponent<Slider>();
		pack.textComplete = Obj("Percent", c, typeof(Text)).GetComponent<Text>();
		ui.textComplete = pack.textComplete.gameObject;
		pack.txtHint = ui.textHint.GetComponent<Text>();

		ui.imageMultiplayer = Obj("Multiplayer", c, typeof(RectTransform), typeof(ImageMultiplayer));
		Texts(ui.imageMultiplayer.GetComponent<ImageMultiplayer>(), ui.imageMultiplayer.transform);

		GameObject info = Obj("StarInfo", c, typeof(RectTransform), typeof(PanelInfoStar));
		Transform infoPanel = Obj("Panel", info.transform, typeof(Image)).transform;
		PanelInfoStar pis = info.GetComponent<PanelInfoStar>();
		pis.star2 = Obj("Star2", infoPanel, typeof(Image)).GetComponent<Image>();
		Obj("Moves", pis.star2.transform, typeof(Text));
		pis.star3 = Obj("Star3", infoPanel, typeof(Image)).GetComponent<Image>();
		ui.panelStarsInfo = info;
		// The star info panel, the hint store and the tutorial are built whole and then
		// deactivated, so Tree leaves them out until they are shown.
		info.SetActive(false);

		HintStore(c);

		pack.panelTutorial = Obj("HowToPlay", c, typeof(RectTransform));
		Obj("Title", pack.panelTutorial.transform, typeof(Text));
		pack.panelTutorial.SetActive(false);
		ui.InstantiateParent = Obj("Dialogs", c, typeof(RectTransform));

		ShareImage share = Add<ShareImage>(Obj("ShareView", c, typeof(RectTransform)));
		share.screen = Obj("Screen", share.transform, typeof(Image));
		share.picture = Sp("Picture", share.screen.transform);
		share.picture_tmp = Obj("Flash", share.transform, typeof(Image));
		// The share view's screen, picture and flash all start inactive while the view itself
		// stays active.
		share.screen.SetActive(false);
		share.picture.SetActive(false);
		share.picture_tmp.SetActive(false);
		share.buttonShare = ui.ShareButton.transform;
		ui.shareImage = share;

		ui.pack = pack;
		pack.uiGame = ui;
	}

	/// <summary>The hint store (InGameScene's and the menu's), hidden: child 0 the panel that pops in.</summary>
	static void HintStore(Transform c) {
		// The store starts inactive with its Panel as child 0; Hint20 and Hint5 are plain buttons
		// that no BuyHints field holds.
		GameObject store = Obj("Store", c, typeof(RectTransform), typeof(BuyHints));
		Transform storePanel = Obj("Panel", store.transform, typeof(Image)).transform;
		BuyHints bh = store.GetComponent<BuyHints>();
		bh.bestDeal = Obj("Hint100", storePanel, typeof(Image), typeof(Button));
		Obj("Hint20", storePanel, typeof(Image), typeof(Button));
		Obj("Hint5", storePanel, typeof(Image), typeof(Button));
		bh.watchVideo = Obj("WatchVideo", storePanel, typeof(Image), typeof(Button)).GetComponent<Button>();
		bh.textWatchVideo = Obj("VideoWait", storePanel, typeof(Text)).GetComponent<Text>();
		bh.close = Obj("Close", storePanel, typeof(Image), typeof(Button));
		store.SetActive(false);
	}
}
