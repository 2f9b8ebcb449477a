using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The menu's forward moves (main menu to packs, Settings, multiplayer; pack to its level grid).
/// </summary>
public class UImanager : MonoBehaviour
{
	public void onSinglePlayClick(GameObject packMenu)
	{
		SoundManager.instance.SoundButton();
		showMenu(packMenu, ScreenManager.ScreenType.PACKMENU);
		GameManager.instance.stateType = StateType.MENUPACK;
	}

	/// <summary>
	/// Shows the level grid of the pack PackManager has just set in GameManager, from its first page.
	/// </summary>
	public void onPackLoad(GameObject MenuNext)
	{
		showMenu(MenuNext, ScreenManager.ScreenType.CHOOSELEVELMENU);
		GameManager.instance.stateType = StateType.CHOOSELEVEL;
		GameManager.instance.packIndex = 1;
		LevelSelection levelSelection = MenuNext.GetComponentInChildren<LevelSelection>();
		levelSelection.setNumberGid(GameManager.instance.GetTotalLevelsInPack() / 25);
		levelSelection.setDisplayIndex(GameManager.instance.packIndex);
	}

	/// <summary>
	/// Settings opens over the main menu, so menuIndex stays; its panel pops in as it shrinks on close.
	/// </summary>
	public void onSettingsClick(GameObject settings)
	{
		SoundManager.instance.SoundButton();
		settings.SetActive(true);
		Transform child = settings.transform.GetChild(0);
		child.localScale = Vector2.zero;
		Go.to(child, 0.15f, new GoTweenConfig().scale(1f));
		ScreenManager.instance.preScreen.Add(settings);
		ScreenManager.instance.screenType = ScreenManager.ScreenType.SETTINGSMENU;
	}

	public void onMultiplayerClick()
	{
		SoundManager.instance.SoundButton();
		GameManager.instance.playMode = PlayMode.MULTIPLAY;
		Resources.UnloadUnusedAssets();
		SceneManager.LoadScene("Multiplayer");
	}

	void showMenu(GameObject next, ScreenManager.ScreenType type)
	{
		ScreenManager.instance.menuIndex.SetActive(false);
		next.SetActive(true);
		ScreenManager.instance.menuIndex = next;
		ScreenManager.instance.preScreen.Add(next);
		ScreenManager.instance.screenType = type;
	}
}
