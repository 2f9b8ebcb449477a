/*
 * Settings menu. Music and sound are saved in PlayerPrefs as "ON"/"OFF", and absent keys count as
 * "ON". It can also open credits, restore purchases and play a looping how-to-play tutorial.
 * OnClickHowToPlay creates tutorialBridge under panelTutorial and subscribes to its Spine Complete
 * event. Each completion waits delayAnim, then destroys the instance and creates a fresh one, so
 * the tutorial replays. A non-null ske marks the tutorial as running. Any new touch, or
 * CloseTutorial, cancels the pending replay, destroys the tutorial and pops the preScreen entry
 * pushed when it opened. Closing a dialog shrinks its first child, then hides it and returns to
 * MAINMENU.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class Settings : MonoBehaviour
{
	public UnityEngine.UI.Text soundText;
	public UnityEngine.UI.Text musicText;
	public GameObject panelTutorial;
	private GameObject tutorial;
	private SkeletonAnimation ske;
	public GameObject tutorialBridge;
	/// <summary>
	/// Seconds between one tutorial play finishing and the next starting.
	/// </summary>
	private float delayAnim = 1.5f;

	public GameObject CreditsScreen { get; set; }

	void Start ()
	{
		musicText.text = "MUSIC: " + PlayerPrefs.GetString ("MUSIC", "ON");
		soundText.text = "SOUND: " + PlayerPrefs.GetString ("SOUND", "ON");
	}

	void Update ()
	{
		// Only the first touch is checked. CloseTutorial does nothing unless a tutorial is
		// running.
		if (Input.touchCount > 0) {
			if (Input.GetTouch (0).phase == TouchPhase.Began) {
				CloseTutorial ();
			}
		}
	}

	public void CloseTutorial ()
	{
		if (ske != null) {
			// Cancels a pending Wait, so no new tutorial is created after this one is destroyed.
			StopAllCoroutines ();
			Object.Destroy (tutorial);
			ske = null;
			panelTutorial.gameObject.SetActive (false);
			ScreenManager.instance.screenType = ScreenManager.ScreenType.SETTINGSMENU;
			// Pops the top entry, which OnClickHowToPlay pushed as panelTutorial.
			ScreenManager.instance.preScreen.RemoveAt (ScreenManager.instance.preScreen.Count - 1);
		}
	}

	public void OnClickClose (GameObject go)
	{
		SoundManager.instance.SoundButton ();
		Transform child = go.transform.GetChild (0);
		var seq = Go.to (child, 0.15f, new GoTweenConfig ()
			.scale (0));
		seq.setOnCompleteHandler ((c) => {
			OnComplete (go);
		});
	}

	private void OnComplete (GameObject go)
	{
		// The dialog is only deactivated, not destroyed, and the top preScreen entry is removed.
		go.SetActive (false);
		ScreenManager.instance.screenType = ScreenManager.ScreenType.MAINMENU;
		ScreenManager.instance.preScreen.RemoveAt (ScreenManager.instance.preScreen.Count - 1);
	}

	public void OnClickMusicBtn ()
	{
		SoundManager.instance.SoundButton ();
		
		if (PlayerPrefs.GetString ("MUSIC", "ON") == "ON") {
			SoundManager.instance.SoundBackGroundOff ();
			PlayerPrefs.SetString ("MUSIC", "OFF");
			musicText.text = "MUSIC: " + PlayerPrefs.GetString ("MUSIC");
		} else {
			SoundManager.instance.SoundBackGroundOn ();
			PlayerPrefs.SetString ("MUSIC", "ON");
			musicText.text = "MUSIC: " + PlayerPrefs.GetString ("MUSIC");
		}
	}

	public void OnClickSoundBtn ()
	{
		// Turning sound off plays the click before effects are muted, so it is heard. Turning it
		// on plays no click.
		if (PlayerPrefs.GetString ("SOUND", "ON") == "ON") {
			SoundManager.instance.SoundButton ();
			PlayerPrefs.SetString ("SOUND", "OFF");
			soundText.text = "SOUND: " + PlayerPrefs.GetString ("SOUND");
			SoundManager.instance.SoundEffectOff ();
		} else {
			SoundManager.instance.SoundEffectOn ();
			PlayerPrefs.SetString ("SOUND", "ON");
			soundText.text = "SOUND: " + PlayerPrefs.GetString ("SOUND");
		}
	}

	public void onClickCredits ()
	{
		SoundManager.instance.SoundButton ();
		GameObject tempCredits = (GameObject)Instantiate (Resources.Load ("Credits"));
		// worldPositionStays false keeps the prefab's local layout under this object's parent.
		tempCredits.transform.SetParent (this.transform.parent, false);
		tempCredits.GetComponentInChildren<CreditsManager> ().Show (tempCredits.GetComponentInChildren<Animator> ());
	}

	public void OnClickHowToPlay ()
	{
		//Loading TutorialScreen
		SoundManager.instance.SoundButton ();
		panelTutorial.gameObject.SetActive (true);
		tutorial = Instantiate (tutorialBridge, Vector3.zero, Quaternion.identity);
		tutorial.transform.SetParent (panelTutorial.transform, false);
		tutorial.transform.localPosition = Vector3.zero;
		tutorial.transform.localScale = new Vector3 (1f, 1f, 1f);
		ske = tutorial.GetComponent<SkeletonAnimation> ();
		// Each new instance needs its own subscription; Wait repeats this for every replay.
		ske.state.Complete += new Spine.AnimationState.CompleteDelegate (OnComplete);
		ScreenManager.instance.screenType = ScreenManager.ScreenType.HOWTOPLAY;
		ScreenManager.instance.preScreen.Add (panelTutorial);
	}

	public void onRestoreInAppPurchases (GameObject go)
	{
		SoundManager.instance.SoundButton ();
		Transform child = go.transform.GetChild (0);
		var seq = Go.to (child, 0.15f, new GoTweenConfig ()
			.scale (0));
		seq.setOnCompleteHandler ((c) => {
			OnComplete (go);
			// The restore request starts only after the close animation has finished.
			InAppManager.instance.RestorePurchases ();
		});
	}

	void OnComplete (Spine.AnimationState animationState, int trackIndex, int loopCount)
	{
		// This overload matches Spine's CompleteDelegate; the GameObject overload above handles
		// dialog closing.
		StartCoroutine (Wait());
	}

	IEnumerator Wait ()
	{
		yield return new WaitForSeconds (delayAnim);
		Object.Destroy (tutorial);
		tutorial = Instantiate (tutorialBridge, Vector3.zero, Quaternion.identity);
		tutorial.transform.SetParent (panelTutorial.transform, false);
		tutorial.transform.localPosition = Vector3.zero;
		tutorial.transform.localScale = new Vector3 (1f, 1f, 1f);
		ske = tutorial.GetComponent<SkeletonAnimation> ();
		ske.state.Complete += new Spine.AnimationState.CompleteDelegate (OnComplete);
	}
}
