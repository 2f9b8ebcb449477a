/*
 * Yes quits the application. No removes this dialog and sets the screen state back to the main
 * menu.
 */
using UnityEngine;

public class UIDialogTwoButton : MonoBehaviour {
	
	public void OnClickYes()
	{
		SoundManager.instance.SoundButton ();
		Application.Quit ();
	}
	
	public void OnClikNo()
	{
		SoundManager.instance.SoundButton ();
		Destroy(gameObject);
		ScreenManager.instance.screenType = ScreenManager.ScreenType.MAINMENU;
	}
}
