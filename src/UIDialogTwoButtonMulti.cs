/*
 * Shows a two-button confirmation dialog and registers it with ScreenManager while it is open.
 * Start saves the current screen type, adds the dialog to preScreen and switches to QUIT_MULTI.
 * The No path shrinks the first child, then runs ActNo, restores that state and destroys the
 * dialog. Yes only invokes ActYes and leaves the dialog open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class UIDialogTwoButtonMulti : MonoBehaviour 
{
	public Text content;
	public Text sub_content;

	public System.Action ActYes { get; set; }
	public System.Action ActNo { get; set; }

	/// <summary>
	/// Screen type captured in Start so OnComplete can restore it when the dialog closes.
	/// </summary>
	ScreenManager.ScreenType lastScreenType;
	void Start()
	{
		lastScreenType = ScreenManager.instance.screenType;
		ScreenManager.instance.preScreen.Add(this.gameObject);
		ScreenManager.instance.screenType = ScreenManager.ScreenType.QUIT_MULTI;
	}
	public void SetContent(string str)
	{
		content.text = str;
	}
	public void OnClickYes()
	{
		if(ActYes != null)
			ActYes();
	}
	
	public void OnClikNo()
	{
		SoundManager.instance.SoundButton ();
		Transform target = this.transform.GetChild(0);
		  // Scales the first child to zero over 0.3 seconds; OnComplete runs only once this tween
		  // finishes.
		  Go.to(target, 0.3f, new GoTweenConfig().scale(0.0f, false))
			.setOnCompleteHandler( (c) => {
				OnComplete(); });
	}

	public void OnComplete()
	{
		// ActNo runs before the dialog is removed from preScreen and the screen type is restored.
		if(ActNo != null)
			ActNo();
		ScreenManager.instance.preScreen.Remove(this.gameObject);
		ScreenManager.instance.screenType = lastScreenType;
		Destroy (this.gameObject);
	}
	public void SetContentLimitTime()
	{
		// Fills the text from MultiplayerManager.limitPlayTime at the time of the call; the text
		// does not update if that value changes later.
		content.text = "This round's time will be "+ MultiplayerManager.instance.limitPlayTime +" seconds if you quit.";
	}

	public void SetSubContent(string text)
	{
		sub_content.text = text;
	}
}
