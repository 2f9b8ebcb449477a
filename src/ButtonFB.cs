using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The leaderboard's Facebook button; once signed in with Facebook it shows the log-out image.
/// </summary>
public class ButtonFB : MonoBehaviour {
	public Sprite spriteLogOut;

	public void SetImageFBLogOut() {
		GetComponent<Image>().sprite = spriteLogOut;
	}
}
