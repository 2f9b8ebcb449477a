/*
 * At scene start, shows one of three menu panels based on GameManager.playStyle. It also rewrites
 * ScreenManager.preScreen, the back stack, so its entries point to this scene's panel objects.
 * MENU pushes the first panel. PACK shows the middle panel, drops the top entry, rewrites the last
 * two and switches playStyle to NORMAL. NORMAL shows the last panel and rewrites the last three
 * entries.
 */
using UnityEngine;

public class SwichMenu : MonoBehaviour
{
	public GameObject MenuFirst;
	public GameObject menuMiddle;
	public GameObject MenuLast;
	public GameObject titleText;


	// Use this for initialization
	void Start ()
	{
		alineUI ();
		if (GameManager.instance.playStyle == PlayType.MENU) {
			ScreenManager.instance.menuIndex = MenuFirst;
			ScreenManager.instance.preScreen.Add (MenuFirst);
		} else if (GameManager.instance.playStyle == PlayType.PACK) {
			MenuFirst.SetActive (false);
			menuMiddle.SetActive (true);
			MenuLast.SetActive (false);
			// The back stack holds the last visit's menus (this scene's are new): drop the grid, point the rest here.
			ScreenManager.instance.preScreen.RemoveAt (ScreenManager.instance.preScreen.Count - 1);
			// After the removal, at least two entries must remain or these indices go out of
			// range.
			ScreenManager.instance.preScreen[ScreenManager.instance.preScreen.Count - 2] = MenuFirst;
			ScreenManager.instance.preScreen[ScreenManager.instance.preScreen.Count - 1] = menuMiddle;
			ScreenManager.instance.menuIndex = menuMiddle;
			ScreenManager.instance.screenType = ScreenManager.ScreenType.PACKMENU;
			GameManager.instance.stateType = StateType.MENUPACK;
			GameManager.instance.playStyle = PlayType.NORMAL;
			GameManager.instance.packIndex = 1;
		} else if (GameManager.instance.playStyle == PlayType.NORMAL) {
			MenuFirst.SetActive (false);
			menuMiddle.SetActive (false);
			MenuLast.SetActive (true);
			ScreenManager.instance.menuIndex = MenuLast;
            // Needs at least three entries; the stack keeps its length and only the references
            // change.
            ScreenManager.instance.preScreen[ScreenManager.instance.preScreen.Count - 3] = MenuFirst;
            ScreenManager.instance.preScreen[ScreenManager.instance.preScreen.Count - 2] = menuMiddle;
            ScreenManager.instance.preScreen[ScreenManager.instance.preScreen.Count - 1] = MenuLast;
			ScreenManager.instance.screenType = ScreenManager.ScreenType.CHOOSELEVELMENU;
			GameManager.instance.stateType = StateType.CHOOSELEVEL;
		}
	}

	public void alineUI ()
	{
		// Width over height: 1080x1920 gives 0.5625, so the title moves to y -300; 1536x2048 gives
		// 0.75 and returns early.
		float ratio = (float)Screen.width / (float)Screen.height;
		if (ratio > 0.7f)
			return;
		RectTransform titleRect = titleText.GetComponent<RectTransform> ();
		titleRect.anchoredPosition = new Vector2 (0, -300);
	}
}
