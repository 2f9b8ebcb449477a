/*
 * Multiplayer dialog whose setters fill the title, body and button label. Closing shrinks its
 * first child over 0.3s, then destroys it and calls the optional Act callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIDialogForMulti : MonoBehaviour
{

	public Text title;
	public Text text;
	public Text buttonText;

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
		Destroy (store);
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

	public void SetTitle (string str)
	{
		title.text = str;
	}
}
