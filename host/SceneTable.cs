// The host's scene and prefab tables: the root objects of each scene with the project's components
// and the inspector values that must be real data. Everything else gets a blank placeholder.
using System;
using System.Linq;
using UnityEngine;

public static partial class SceneTable {
	public const string BootScene = "Boot";

	public static void Register() {
		Engine.Scenes[BootScene] = Boot;
		RegisterMenu();
		RegisterGame();
		RegisterMultiplayer();
	}

	/// <summary>A new object under parent with the given components.</summary>
	static GameObject Obj(string name, Transform parent, params Type[] components) {
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	static TextAsset Res(string path) { return (TextAsset)Resources.Load(path); }

	/// <summary>The boot scene: the persistent "Manager" root with the singletons and its child "GeneralObject".</summary>
	static void Boot() {
		GameObject manager = Obj("Manager", null, typeof(Manager), typeof(GameManager), typeof(ScreenManager), typeof(SoundManager),
			typeof(DoOnMainThread), typeof(ADSManager), typeof(AnalyticsManager), typeof(AchievementManager),
			typeof(LocalNotificationManager), typeof(ReceivedNotification), typeof(MultiplayerManager),
			typeof(InAppManager), typeof(TapdaqNativeAdsManager), typeof(ObjectManager), typeof(LinePrefab), typeof(fillPrefab));
		GameManager gm = manager.GetComponent<GameManager>();
		gm.maps = Const.NOMAL_PACK_NAME.Select(n => Res("Levels/" + n)).ToArray();
		gm.multiMaps = Const.PACK_MULTIPLAYER.Select(n => Res("Levels/" + n)).ToArray();
		GameObject general = Obj("GeneralObject", manager.transform);
		GeneralObject genObj = Add<GeneralObject>(general);
		genObj.BtnskeletonDataAsset = new Spine.Unity.SkeletonDataAsset();
		manager.GetComponent<ObjectManager>().GenObj = genObj;
		BoardObjects(manager, genObj);
	}
}
