/*
 * Round-complete dialog: SetRound and SetTime format the texts, e.g. SetTime("12.5") shows "Puzzle
 * complete\nYour time: 12.5s". Closing shrinks it, destroys it and then calls Act if one is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIDialogEndRound1 : MonoBehaviour
{

	public Text title;
	public Text text;

	public Action Act { get; set; }

	public void CloseDialog (GameObject go)
	{
		SoundManager.instance.SoundButton ();
		Transform child = go.transform.GetChild (0);
		var seq = Go.to (child, 0.3f, new GoTweenConfig ()
			.scale (0));
		seq.setOnCompleteHandler ((c) => {
			OnBack (go);
		});
	}

	private void OnBack (GameObject store)
	{
		// Unity defers Destroy to the end of the frame, so Act still runs afterwards.
		Destroy (store);
		if (Act != null) {
			Act ();
		}

	}

	public void SetRound (string Round)
	{
		title.text = string.Format ("ROUND {0}", Round);
	}

	public void SetTime (string time)
	{
		text.text = string.Format ("Puzzle complete\nYour time: {0}s", time);
	}
}
