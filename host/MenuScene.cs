// MenuScene's table: the Canvas with the main menu, the pack list, the level grid and settings.
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneTable {
	// Pack buttons in the order UIPack.loadCountMapFinish lays them out, seven to a page.
	static readonly string[] PackButtons = { "Saigon", "Da Nang", "Amsterdam", "Hanoi", "Rio de Janeiro", "Sydney", "New York",
		"Kid", "Tokyo", "London", "Paris", "Christmas", "Pisa", "Moscow" };

	static void Menu() {
		GameObject canvas = Obj("Canvas", null, typeof(RectTransform), typeof(UImanager), typeof(UpdateManager));
		Transform c = canvas.transform;
		GameObject first = Obj("MenuFirst", c);
		GameObject middle = Obj("menuMiddle", c);
		GameObject last = Obj("MenuLast", c);
		GameObject settings = Obj("SettingsScreen", c);
		settings.SetActive(false);
		middle.SetActive(false);

		SwichMenu swich = Add<SwichMenu>(canvas);
		swich.MenuFirst = first;
		swich.menuMiddle = middle;
		swich.MenuLast = last;

		// The pack list: two pages whose child 0 holds the pack buttons; child 3 of a button is
		// its "finished / total" label and child 4 its lock.
		UIPack uiPack = Add<UIPack>(middle);
		uiPack.Display = new System.Collections.Generic.List<GameObject>();
		var locked = new System.Collections.Generic.List<Transform>();
		for (int page = 0; page < 2; page++) {
			GameObject display = Obj("Display" + page, middle.transform);
			GameObject rows = Obj("Viewport", display.transform, typeof(RectTransform));
			for (int i = 0; i < 7; i++) {
				GameObject button = Obj(PackButtons[page * 7 + i], rows.transform);
				for (int k = 0; k < 3; k++) Obj("Art" + k, button.transform);
				Obj("Count", button.transform, typeof(Text));
				Obj("Lock", button.transform);
			}
			uiPack.Display.Add(display);
		}
		foreach (string name in new[] { "Sydney", "New York", "Kid", "Tokyo", "London", "Paris", "Christmas", "Pisa", "Moscow" }) {
			locked.Add(Find(middle.transform, name));
		}
		uiPack.packs = locked.ToArray();
		PackManager packManager = Add<PackManager>(middle);
		packManager.nomalPack = uiPack;
		packManager.UImain = canvas.GetComponent<UImanager>();
		packManager.MenuNext = last;
		packManager.ImageCities = new Sprite[Const.NOMAL_PACK_NAME.Length];
		for (int i = 0; i < packManager.ImageCities.Length; i++) packManager.ImageCities[i] = Sprite.Create(null, new Rect(0, 0, 100, 100), Vector2.zero, 100);

		// The level grid: three pages, each a header and 25 level buttons.
		LevelSelection grid = Add<LevelSelection>(Obj("LevelGrid", last.transform));
		grid.Display = new System.Collections.Generic.List<GameObject>();
		for (int page = 0; page < 3; page++) {
			GameObject display = Obj("Display" + page, grid.transform);
			Obj("Header", display.transform, typeof(Text));
			grid.Display.Add(display);
		}
		grid.ImageStars = new Sprite[4];
		for (int i = 0; i < 4; i++) grid.ImageStars[i] = Sprite.Create(null, new Rect(0, 0, 100, 100), Vector2.zero, 100);
		grid.btnPack = (GameObject)Resources.Load("LevelButton");

		Settings set = Add<Settings>(settings);
		set.soundText = Obj("Sound", settings.transform, typeof(Text)).GetComponent<Text>();
		set.musicText = Obj("Music", settings.transform, typeof(Text)).GetComponent<Text>();
	}

	static Transform Find(Transform root, string name) {
		if (root.name == name) return root;
		for (int i = 0; i < root.childCount; i++) {
			Transform found = Find(root.GetChild(i), name);
			if (found != null) return found;
		}
		return null;
	}

	/// <summary>A level-grid button: lock and star children by the indices LevelSelection reads.</summary>
	static GameObject LevelButton() {
		GameObject b = Obj("btnLevel", null, typeof(SpriteRenderer), typeof(btnLevel), typeof(Image));
		Obj("Open", b.transform, typeof(Image));
		Obj("Star", b.transform, typeof(SpriteRenderer));
		Obj("Lock", b.transform);
		Obj("Number", b.transform, typeof(TextMesh));
		b.GetComponent<btnLevel>().interactable = true;
		return b;
	}
}
