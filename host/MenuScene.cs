// MenuScene's table (main menu, pack list, level grid, settings) and the menu's prefabs.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable {
	// Pack buttons in the order UIPack.loadCountMapFinish reads them, seven to a page.
	static readonly string[] PackButtons = Const.FREE_PACK_NAME.Concat(Const.PREMIUM_PACK_NAME).ToArray();

	static void RegisterMenu() {
		Engine.Scenes["MenuScene"] = Menu;
		Engine.Prefabs["Menu/LevelButton"] = LevelButton;
		Engine.Prefabs["Menu/HowToPlay"] = () => Obj("HowToPlay", null, typeof(SkeletonAnimation));
		Engine.Prefabs["Dialog/UIDialogOK"] = () => DialogOK("UIDialogOK");
		Engine.Prefabs["Dialog/DialogUnlockPack"] = () => DialogOK("DialogUnlockPack");
		Engine.Prefabs["Dialog/UIDialogLoading"] = () => Popup(Obj("UIDialogLoading", null), "Loading...");
		Engine.Prefabs["Dialog/UIDialogTwoButton"] = () => Popup(Obj("UIDialogTwoButton", null, typeof(UIDialogTwoButton)), "Quit the game?", "Yes", "No");
		Engine.Prefabs["Credits"] = Credits;
		Engine.Prefabs["dialog/UIDialogUpdate"] = UpdateDialogPrefab;
	}

	static Text Label(Transform parent, string name, string text = "") {
		Text t = Add<Text>(Obj(name, parent));
		t.text = text;
		return t;
	}

	static void Menu() {
		Obj("EventSystem", null, typeof(MouseEvents));
		// The menu's camera shows the canvas one unit a pixel, so touches and the pages share units.
		GameObject cam = Obj("Main Camera", null, typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		cam.GetComponent<Camera>().orthographicSize = 960;

		GameObject canvas = Obj("Canvas", null, typeof(RectTransform), typeof(UImanager), typeof(UpdateManager));
		((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
		Transform c = canvas.transform;
		GameObject first = Obj("MenuFirst", c);
		GameObject middle = Obj("menuMiddle", c);
		GameObject last = Obj("MenuLast", c);
		GameObject settings = Obj("SettingsScreen", c);
		middle.SetActive(false);
		settings.SetActive(false);

		SwichMenu swich = Add<SwichMenu>(canvas);
		swich.MenuFirst = first;
		swich.menuMiddle = middle;
		swich.MenuLast = last;
		swich.titleText = Obj("Title", first.transform, typeof(RectTransform));
		foreach (string b in new[] { "Play", "Multiplayer", "Settings" }) Obj(b, first.transform);
		// The native ad's view: its Start shows the ad the boot scene's TapdaqNativeAdsManager kept.
		GameObject ad = Obj("NativeAd", first.transform);
		Add<TapDaqManager>(ad).adPlaceholder = Obj("Creative", ad.transform, typeof(Image)).GetComponent<Image>();

		// The pack list: two pages 1700 apart; child 3 of a pack button is its count, child 4 its lock.
		UIPack uiPack = Add<UIPack>(middle);
		uiPack.Display = new List<GameObject>();
		var locked = new List<Transform>();
		for (int page = 0; page < 2; page++) {
			GameObject display = Obj("Page" + page, middle.transform);
			display.transform.localPosition = new Vector3(1700 * page, 0, 0);
			GameObject rows = Obj("Viewport", display.transform, typeof(RectTransform));
			for (int i = 0; i < 7; i++) {
				GameObject button = Obj(PackButtons[page * 7 + i], rows.transform);
				foreach (string part in new[] { "Image", "Name", "Frame" }) Obj(part, button.transform);
				Label(button.transform, "Count");
				if (page == 1 || i >= 5) {
					Obj("Lock", button.transform);
					locked.Add(button.transform);
				}
			}
			uiPack.Display.Add(display);
		}
		uiPack.packs = locked.ToArray();
		uiPack.btnMore = Obj("More", middle.transform);
		uiPack.btnUnlockPacks = Obj("UnlockAll", middle.transform);
		uiPack.btnUnlockPacks.SetActive(false);
		uiPack.btnBack = Obj("Back", middle.transform);

		// The level grid: the chosen pack's title and city (PackManager, always awake, restores them on a
		// return from a level), then three pages of a header and 25 buttons.
		PackManager packManager = Add<PackManager>(canvas);
		packManager.nomalPack = uiPack;
		packManager.UImain = canvas.GetComponent<UImanager>();
		packManager.MenuNext = last;
		packManager.titlepack = Label(last.transform, "Title");
		packManager.imageCity = Obj("ImageCity", last.transform, typeof(Image));
		packManager.ImageCities = System.Array.ConvertAll(Const.NOMAL_PACK_NAME, Spr);
		LevelSelection grid = Add<LevelSelection>(Obj("LevelGrid", last.transform));
		grid.Display = new List<GameObject>();
		for (int page = 0; page < 3; page++) {
			GameObject display = Obj("Page" + page, grid.transform);
			Label(display.transform, "Header");
			grid.Display.Add(display);
		}
		grid.ImageStars = new[] { Spr("Star0"), Spr("Star1"), Spr("Star2"), Spr("Star3") };
		grid.btnPack = (GameObject)Resources.Load("Menu/LevelButton");
		Obj("Back", last.transform);

		// Settings: child 0 is the panel that pops in; the tutorial plays in its own panel.
		Settings set = Add<Settings>(settings);
		Transform panel = Obj("Panel", settings.transform).transform;
		set.musicText = Label(panel, "Music");
		set.soundText = Label(panel, "Sound");
		foreach (string b in new[] { "HowToPlay", "Credits", "Restore", "Close" }) Obj(b, panel);
		set.panelTutorial = Obj("Tutorial", settings.transform);
		set.panelTutorial.SetActive(false);
		set.tutorialBridge = (GameObject)Resources.Load("Menu/HowToPlay");
		// The hint store that PackManager.buyHint and storeBackClick open and close.
		HintStore(c);
	}

	/// <summary>A level-grid button: number, star and lock children at the indices LevelSelection reads.</summary>
	static GameObject LevelButton() {
		GameObject b = Obj("btnLevel", null, typeof(SpriteRenderer), typeof(btnLevel));
		Obj("Number", b.transform, typeof(TextMesh));
		Obj("Star", b.transform, typeof(SpriteRenderer));
		Obj("Lock", b.transform);
		return b;
	}

	/// <summary>A dialog: child 0 is the panel that pops in, holding its text and buttons.</summary>
	static GameObject Popup(GameObject root, string text, params string[] buttons) {
		Transform panel = Obj("Panel", root.transform).transform;
		Label(panel, "Text", text);
		foreach (string b in buttons) Label(Obj(b, panel, typeof(RectTransform)).transform, "Text", b);
		return root;
	}

	static GameObject DialogOK(string name) {
		GameObject d = Popup(Obj(name, null, typeof(UIDialogOK)), "", "OK");
		UIDialogOK ok = d.GetComponent<UIDialogOK>();
		Transform panel = d.transform.GetChild(0);
		ok.text = panel.GetChild(0).GetComponent<Text>();
		ok.buttonText = panel.GetChild(1).GetChild(0).GetComponent<Text>();
		return d;
	}

	static GameObject UpdateDialogPrefab() {
		GameObject d = Popup(Obj("UIDialogUpdate", null, typeof(UpdateDialog)), "", "Update", "Cancel");
		UpdateDialog u = d.GetComponent<UpdateDialog>();
		Transform panel = d.transform.GetChild(0);
		u.message = panel.GetChild(0).GetComponent<Text>();
		u.title = Label(panel, "Title");
		u.buttonUpdate = panel.GetChild(1).gameObject;
		u.btnUpdateText = panel.GetChild(1).GetChild(0).GetComponent<Text>();
		u.buttonCancel = panel.GetChild(2).gameObject;
		u.btnCancelText = panel.GetChild(2).GetChild(0).GetComponent<Text>();
		return d;
	}

	/// <summary>Credits: an Animator with two scrolling panels (children 0 and 1) that take turns.</summary>
	static GameObject Credits() {
		GameObject root = Obj("Credits", null, typeof(RectTransform), typeof(Animator), typeof(CreditsManager));
		var rt = (RectTransform)root.transform;
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = new Vector2(1, 1);
		rt.sizeDelta = Vector2.zero;
		var screens = new CreditsScreen[2];
		for (int i = 0; i < 2; i++) {
			GameObject p = Obj("Panel" + i, root.transform, typeof(RectTransform));
			((RectTransform)p.transform).sizeDelta = new Vector2(1080, 1600);
			screens[i] = Add<CreditsScreen>(p);
			screens[i].versionText = Label(p.transform, "Version");
			screens[i].speed = 400;
		}
		screens[0].credits = screens[1].gameObject;
		screens[1].credits = screens[0].gameObject;
		return root;
	}
}

// The engine's touch-as-mouse events: OnMouseDown, OnMouseExit and OnMouseUp go to the level button
// whose 195-unit square is under the touch, as its collider would receive them, before any Update.
class MouseEvents : MonoBehaviour {
	btnLevel pressed;
	bool over;

	void Update() {
		if (Input.touchCount == 0) return;
		Touch t = Input.GetTouch(0);
		Vector3 p = Camera.main.ScreenToWorldPoint(t.position);
		btnLevel hit = null;
		foreach (btnLevel b in FindObjectsOfType<btnLevel>()) {
			Vector3 d = b.transform.position - p;
			if (Mathf.Abs(d.x) < 97.5f && Mathf.Abs(d.y) < 97.5f) hit = b;
		}
		if (t.phase == TouchPhase.Began) {
			pressed = hit;
			over = hit != null;
			if (over) Send("OnMouseDown");
		} else if (pressed == null) {
			return;
		} else if (t.phase == TouchPhase.Moved && over && hit != pressed) {
			over = false;
			Send("OnMouseExit");
		} else if (t.phase == TouchPhase.Ended) {
			Send("OnMouseUp");
			pressed = null;
		}
	}

	void Send(string message) {
		typeof(btnLevel).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pressed, BindingFlags.DoNotWrapExceptions, null, null, null);
	}
}
