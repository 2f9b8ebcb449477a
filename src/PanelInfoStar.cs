/*
 * Shows the star-info popup after a level: the panel pops in with a scale tween, the second star
 * is dimmed and its label turned red when the moves used exceed the limit, and the third star is
 * dimmed when GameManager reports no perfect-move bonus. It also closes back to the pack screen
 * and opens a server-message dialog from its own buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelInfoStar : MonoBehaviour {

    public Image star2;
    public Image star3;
    private Color txtcolor;

    void Awake()
    {
        // Stores the label's design colour so a later call can restore it after a red "over limit"
        // display.
        txtcolor = star2.GetComponentInChildren<Text>().color;
    }
    public void showStarsInfo(int moves, int moveLimit)
    {
        var panel = transform.GetChild(0);
        panel.localScale = Vector2.zero;
        // The panel is reset to scale 0 before the tween, so every call replays the pop-in from
        // nothing.
        Go.to(panel, 0.3f, new GoTweenConfig()
        .scale(1));

        // The second star counts as missed once the moves used exceed moveLimit; it is then dimmed
        // to 35% opacity and its label turns red.
        if (moves > moveLimit)
        {
            Color t = star2.color;
            t.a = 0.35f;
            star2.color = t;
            // For 12 moves with a limit of 10, the label reads "12 / 10 moves.".
            star2.GetComponentInChildren<Text>().text = moves + " / " + moveLimit + " moves.";
            star2.GetComponentInChildren<Text>().color = Color.red;
        }
        else
        {
            Color t = star2.color;
            t.a = 1f;
            star2.color = t;
            star2.GetComponentInChildren<Text>().text = moves + " / " + moveLimit+" moves.";
            star2.GetComponentInChildren<Text>().color = txtcolor;
        }

        // A zero perfect-move bonus dims the third star to the same 0.35 alpha as a missed second
        // star; any other value shows it fully.
        if (GameManager.instance.plusForPefectMove == 0)
        {
            Color t = star3.color;
            t.a = 0.35f;
            star3.color = t;
        }
        else
        {
            Color t = star3.color;
            t.a = 1f;
            star3.color = t;
        }
    }

    public void OnBackClick()
    {
        SoundManager.instance.SoundButton();
        gameObject.SetActive(false);
        ScreenManager.instance.screenType = ScreenManager.ScreenType.PACKGAME;
    }

    /// <summary>
    /// The dialog's first text comes from GameManager.serverMessage, and ShowDialog then receives
    /// the Settings hint string. The dialog is pushed onto preScreen and the screen type switched,
    /// so back handling treats it as the active screen.
    /// </summary>
    public void TurnOff() {

        SoundManager.instance.SoundButton();
        GameObject dialog = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogOK"));
        dialog.GetComponent<UIDialogOK>().SetText(GameManager.instance.serverMessage);
        dialog.transform.SetParent(transform, false);
        dialog.GetComponent<UIDialogOK>().Act = actionTurnOff;
        dialog.GetComponent<UIDialogOK>().ShowDialog("You can turn on or off the Star Info in Settings menu");
        ScreenManager.instance.preScreen.Add(dialog);
		ScreenManager.instance.screenType = ScreenManager.ScreenType.DIALOGSERVERMESSAGE;

    }

	/// <summary>
	/// Empty callback assigned to the dialog's Act.
	/// </summary>
	void actionTurnOff(){
	}
}
