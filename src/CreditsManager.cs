/*
 * Runs the credits screen. Show starts the first of two CreditsScreen children, keeps the second
 * paused, sets the animator's IsDisplayed flag and pushes the credits object onto ScreenManager's
 * screen list. OnBackClickCredits clears the flag, returns to the settings menu, pops that entry
 * and arms canDestroyCredits. Update then waits for the closing animation before destroying the
 * credits object and panel.
 */
using UnityEngine;
using System.Timers;
using UnityEngine.UI;

public class CreditsManager : MonoBehaviour {

    public GameObject panel;
    private Animator animatorCredits;
    Timer timer = new Timer(1500);

    bool canDestroyCredits;    
	
	void Update () {
        // Taken off first, so the handler stays subscribed once however many frames run.
        timer.Elapsed -= OnTimedEvent;
        timer.Elapsed += OnTimedEvent;

        if (animatorCredits != null && canDestroyCredits)
        {
            // Destroys only once layer 0 runs at speed -1, is past normalizedTime 1 and is not in
            // a transition.
            if (animatorCredits.GetCurrentAnimatorStateInfo(0).speed == -1 &&
                animatorCredits.GetCurrentAnimatorStateInfo(0).normalizedTime > 1 && !animatorCredits.IsInTransition(0))
            {
                Destroy(animatorCredits.gameObject);
                Destroy(panel);
                // Resetting both fields keeps later frames from calling Destroy again.
                canDestroyCredits = false;
                animatorCredits = null;
            }
        }
	}

    #region Deplacement
    public void OnBackClickCredits(Animator ani) {

        SoundManager.instance.SoundButton();
        ani.SetBool("IsDisplayed", false);

        ScreenManager.instance.screenType = ScreenManager.ScreenType.SETTINGSMENU;

        // Pops the entry Show added; RemoveAt(-1) throws on an empty list.
        ScreenManager.instance.preScreen.RemoveAt(ScreenManager.instance.preScreen.Count - 1);

        canDestroyCredits = true;

    }
    #endregion

    public void Show(Animator anim) {
        anim.GetComponent<RectTransform>().GetChild(0).GetComponent<CreditsScreen>().init();
        anim.GetComponent<RectTransform>().GetChild(0).GetComponent<CreditsScreen>().Pause = false;

        anim.GetComponent<RectTransform>().GetChild(1).GetComponent<CreditsScreen>().init();
        anim.GetComponent<RectTransform>().GetChild(1).GetComponent<CreditsScreen>().Pause = true;

        anim.SetBool("IsDisplayed", true);
        ScreenManager.instance.preScreen.Add(anim.gameObject);
        ScreenManager.instance.screenType = ScreenManager.ScreenType.CREDITS;

        animatorCredits = anim;
    }

    private static void OnTimedEvent(System.Object source, ElapsedEventArgs e)
    {

    }
}
