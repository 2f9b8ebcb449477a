/*
 * Pause dialog built on Settings. On start it shows the stored music and sound state and may hide
 * the remove-ads button. That button is hidden when the player owns the premium pack or the stored
 * REMOVE_ADS value equals ADSManager's ADScode, and the dialog is then re-laid out. Every close
 * path plays the button sound, shrinks the dialog's first child to scale 0 over 0.15s, and then
 * OnComplete runs. OnComplete sets the screen to PACKGAME, removes the dialog from preScreen,
 * clears the pack's pause flags and destroys the dialog. Exit goes to CHOOSELEVELMENU and calls
 * UIGameManager.onExitInGame.
 */
using UnityEngine;

public class PauseSettings : Settings
{

	public GameObject btnRemoveAds;
	public GameObject dialog;
	public GameObject[] groupButton;

	void Start ()
	{
		// This class declares its own Start, so it sets the MUSIC/SOUND labels itself before
		// checking the ads button.
		musicText.text = "MUSIC: " + PlayerPrefs.GetString ("MUSIC", "ON");
		soundText.text = "SOUND: " + PlayerPrefs.GetString ("SOUND", "ON");
		CheckAndHideButton ();
	}

	public void CheckAndHideButton ()
	{
		if (GameManager.instance.isPremiumPack || PlayerPrefs.GetInt ("REMOVE_ADS", 0) == ADSManager.instance.ADScode) {
			btnRemoveAds.SetActive (false);
			// The layout change runs only when the button is hidden, so the remaining buttons
			// close the gap.
			AlignmentUIPauseDialog ();
		}
	}

	public void OnClickButtonRemoveAds ()
	{
		InAppManager.instance.OnClickRemoveADS ();

	}

	public void OnClickButtonExit ()
	{
		if (GameManager.instance.playMode == PlayMode.MULTIPLAY) {
			// The tween completes asynchronously after the lines below have already run; with
			// pauseGameMulti true, OnComplete then leaves pack.pauseGame set in multiplayer.
			CloseDialog (gameObject, true);
		}
		
		ScreenManager.instance.screenType = ScreenManager.ScreenType.CHOOSELEVELMENU;
		ScreenManager.instance.preScreen.Remove (gameObject);
		UIGameManager.instance.onExitInGame ();
	}

	public void CloseDialog (GameObject go, bool pauseGameMulti)
	{
		SoundManager.instance.SoundButton ();
		Transform child = go.transform.GetChild (0);
		var seq = Go.to (child, 0.15f, new GoTweenConfig ()
			.scale (0));
		seq.setOnCompleteHandler ((c) => {
			OnComplete (go, pauseGameMulti);
		});
	}

	public void CloseDialogPauseGame (GameObject go)
	{
		SoundManager.instance.SoundButton ();
		Transform child = go.transform.GetChild (0);
		var seq = Go.to (child, 0.15f, new GoTweenConfig ()
			.scale (0));
		seq.setOnCompleteHandler ((c) => {
			OnComplete (go);
		});
	}

	/// <summary>
	/// Both pause flags are cleared first. pauseGame is turned back on only for a multiplayer close
	/// that asked for it. CloseDialogPauseGame uses the default false, so the game always resumes
	/// there.
	/// </summary>
	private void OnComplete (GameObject go, bool pauseGameMulti = false)
	{
		ScreenManager.instance.screenType = ScreenManager.ScreenType.PACKGAME;
		ScreenManager.instance.preScreen.Remove (go);
		UIGameManager.instance.pack.pauseTimer = false;
		UIGameManager.instance.pack.pauseGame = false;
		if (GameManager.instance.playMode == PlayMode.MULTIPLAY && pauseGameMulti) {
			UIGameManager.instance.pack.pauseGame = true;
		}
		Destroy (go);

	}

	private void AlignmentUIPauseDialog ()
	{
		// Fixed layout: dialog height becomes 960 and three buttons get set anchored positions, so
		// groupButton needs at least three elements.
		Vector2 dialogSize = dialog.GetComponent<RectTransform> ().sizeDelta;
		dialogSize.y = 960;
		dialog.GetComponent<RectTransform> ().sizeDelta = dialogSize;
		groupButton [0].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 110);
		groupButton [1].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, -80);
		groupButton [2].GetComponent<RectTransform> ().anchoredPosition = new Vector2 (0, 160);
	}
}
