/*
 * OK dialog that records ScreenManager.screenType when shown and restores it when closed. Either
 * ShowDialog activates it, sets its first child to scale 0 and tweens it to 1 over 0.3s.
 * CloseDialog restores the screen type at once and shrinks the dialog. When the tween ends it
 * removes the dialog from preScreen, destroys it and calls Act.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIDialogOK : MonoBehaviour
{
	public Text text;
	public Text buttonText;
	ScreenManager.ScreenType previousScreen;

	public Action Act { get; set; }
		
	public void ShowDialog ()
	{
		// If CloseDialog runs without a prior ShowDialog, previousScreen holds the enum's default
		// value.
		previousScreen = ScreenManager.instance.screenType;
		gameObject.SetActive (true);
		Transform child = transform.GetChild (0);
		child.localScale = Vector2.zero;
		Go.to (child, 0.3f, new GoTweenConfig ()
			.scale (1));
	}

	public void ShowDialog (string content)
	{
		previousScreen = ScreenManager.instance.screenType;
		gameObject.SetActive (true);
		Transform child = transform.GetChild (0);
		// Starting from zero makes the tween grow the panel from nothing.
		child.localScale = Vector2.zero;
		Go.to (child, 0.3f, new GoTweenConfig ()
			.scale (1));
		SetText (content);
	}

	public void CloseDialog (GameObject go)
	{
		// The screen type is restored before the animation, not when it ends.
		ScreenManager.instance.screenType = previousScreen;
		SoundManager.instance.SoundButton ();
		Transform child = go.transform.GetChild (0);
		var seq = Go.to (child, 0.3f, new GoTweenConfig ()
			.scale (0));
		seq.setOnCompleteHandler ((c) => {
			OnBack (go);
		});
	}

	private void OnBack (GameObject dialog)
	{
		ScreenManager.instance.preScreen.Remove (dialog);
		Destroy (dialog);
		if (Act != null) {
			Act ();
		}
	}

	public void SetTextButton (string content)
	{
		buttonText.text = content;
	}

	public void SetText (string content)
	{
		text.text = content;
	}
}
