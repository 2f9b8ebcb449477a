/*
 * End-of-match dialog. Its setters fill the title, content, point and score texts. SetContent1
 * also plays the win or lose sound when its text contains WIN or LOSE, in any case. CloseDialog
 * shrinks the first child over 0.3s, runs Act and then destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIDailogEndMatch : MonoBehaviour
{

	public Text title;
	public Text content_1;
	public Text content_2;
	public Text point;
	public Text score;

	public Action Act { get; set; }

	public void CloseDialog (GameObject go)
	{
		SoundManager.instance.SoundButton ();
		Transform child = go.transform.GetChild (0);
		var seq = Go.to (child, 0.3f, new GoTweenConfig ().scale (0));
		seq.setOnCompleteHandler ((c) => {
			OnBack (go);
		});
	}

	private void OnBack (GameObject store)
	{
		if (Act != null) {
			// Here Act runs before Destroy; the other dialogs destroy first.
			Act ();
		}
		Destroy (store);
	}

	public void SetTitle (string nameOpponent)
	{
		title.text = "Game with " + nameOpponent;
	}

	public void SetContent1 (string str)
	{
		content_1.text = str;
		// WIN is checked first, so a text with both words plays the win sound.
		if (str.ToUpper ().Contains ("WIN")) {
			SoundManager.instance.PlaySingle (SoundManager.instance.game_win);
		} else if (str.ToUpper ().Contains ("LOSE")) {
			SoundManager.instance.PlaySingle (SoundManager.instance.game_lose);
		}

	}

	public void SetContent2 (string str)
	{
		content_2.text = str;
	}

	public void SetPoint (string str)
	{
		point.text = str;
	}

	public void SetScore (string str)
	{
		score.text = str;
	}
}
