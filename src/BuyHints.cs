/*
 * Runs a hint store screen. It scales two UI elements to the screen's aspect ratio, passes paid
 * hint purchases and store navigation to InAppManager, and manages a rewarded-video allowance. The
 * allowance is kept in PlayerPrefs as a count of videos left (default 2) and a reset time in UTC
 * ticks. hideButtonWatchVideo reads both on Start, Update rechecks them about once a second while
 * the countdown text is shown, and OnFinishWatchingVideo spends one view and grants a hint.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BuyHints : MonoBehaviour {
	public GameObject bestDeal, close;
    public Text textWatchVideo;
    public Button watchVideo;
	public static BuyHints instance = null;
    /// <summary>
    /// Starting above zero means the first Update after the text appears goes past 1.0 at once and
    /// refreshes the countdown without waiting a second.
    /// </summary>
    private float timeSinceLastUpdate = 1f;
    /// <summary>
    /// Reset moment in UTC ticks, read from PlayerPrefs in hideButtonWatchVideo and moved eight
    /// hours ahead in OnFinishWatchingVideo.
    /// </summary>
    private long videoAdResetTime;

	// Use this for initialization
	void Start () {

        instance = this;

		// Height over width, so a 1920x1080 portrait screen gives about 1.78.
		float ratio = (float)Screen.height/(float)Screen.width;
		ResizeBestDeal (ratio);
		ResizeBtnClose (ratio);

        hideButtonWatchVideo();

	}

    private void ResetVideoAds()
    {
        PlayerPrefs.SetInt("VIDEOADS_NUMAVAIABLE", 2);
        PlayerPrefs.Save();
    }

    public void hideButtonWatchVideo()
    {
        if (watchVideo != null && textWatchVideo != null)
        {
            string currentResetTime = DateTime.UtcNow.Ticks.ToString();
            // Using the current time as the default makes a missing key count as already due, so
            // the allowance resets to 2 below.
            currentResetTime = PlayerPrefs.GetString("VIDEOADS_RESETTIME", currentResetTime);
            int currentNumVideoAdsAvailable = PlayerPrefs.GetInt("VIDEOADS_NUMAVAIABLE", 2);

            long currentTime = DateTime.UtcNow.Ticks;
            videoAdResetTime = long.Parse(currentResetTime);
            if (currentTime >= videoAdResetTime)
            {
                currentNumVideoAdsAvailable = 2;
                ResetVideoAds();
            }

            if (currentNumVideoAdsAvailable == 0)
            {
                watchVideo.interactable = false;
                textWatchVideo.gameObject.SetActive(true);               
				timeSinceLastUpdate = 1f;
            }
            else
            {
                watchVideo.interactable = true;
                textWatchVideo.gameObject.SetActive(false);
            }

            // This check runs last, so an unavailable ad overrides the count-based state set
            // above.
            if (!ADSManager.instance.AvailableIncentivizedAd())
            {
                watchVideo.interactable = false;
                textWatchVideo.gameObject.SetActive(true);
                textWatchVideo.text = "Not Available";
            }
        }
    }

    void Update()
    {
		if (textWatchVideo != null && textWatchVideo.gameObject.activeSelf)
		{
			timeSinceLastUpdate += Time.deltaTime;
			if(timeSinceLastUpdate > 1.0f)
			{
                if (ADSManager.instance.AvailableIncentivizedAd())
                {
                    // The text is formatted before the sign check, so once the reset time passes
                    // it is hidden in the same pass.
                    long deltaTime = videoAdResetTime - DateTime.UtcNow.Ticks;
                    TimeSpan time = new TimeSpan(deltaTime);
                    textWatchVideo.text = string.Format("Available in\n{0}h {1}min {2}sec", time.Hours, time.Minutes, time.Seconds);

                    if (deltaTime <= 0)
                    {
                        textWatchVideo.gameObject.SetActive(false);
                        watchVideo.interactable = true;
                        ResetVideoAds();
                    }
                    else if (PlayerPrefs.GetInt("VIDEOADS_NUMAVAIABLE", 2) > 0)
                    {
                        textWatchVideo.gameObject.SetActive(false);
                        watchVideo.interactable = true;
                    }
                }
                else
                {
                    watchVideo.interactable = false;
                    textWatchVideo.gameObject.SetActive(true);
                    textWatchVideo.text = "Not Available";
                }
				timeSinceLastUpdate = 0f;
			}
		}
    }

	private void ResizeBestDeal(float ratio)
	{

		float _size = bestDeal.GetComponent<RectTransform> ().sizeDelta.x;
		// A side of 100 with ratio 1.78 becomes 100 + 100 * 1.78 / 6 ≈ 129.67, rounded to 130, and
		// is applied as a square.
		_size = _size + (_size * ratio / 6.0f);
		_size = (float)Math.Round (_size);
		bestDeal.GetComponent<RectTransform> ().sizeDelta = new Vector2 (_size, _size);

	}

	private void ResizeBtnClose(float ratio)
	{
		
		float _size = close.GetComponent<RectTransform> ().sizeDelta.x;
		// Unlike bestDeal this growth is not rounded, so 100 becomes 122.25 at ratio 1.78.
		_size = _size + (_size * ratio / 8.0f);
		close.GetComponent<RectTransform> ().sizeDelta = new Vector2 (_size, _size);

	}

	public void buyHINT5() {
        InAppManager.instance.buyHINT5();
    }

	public void buyHINT20() {
        InAppManager.instance.buyHINT20();
    }

	public void buyHINT100() {
		InAppManager.instance.buyHINT100 ();
    }


    private void OnFinishWatchingVideo()
    {
        AnalyticsManager.instance.WatchVideoAds();

        int currentNumVideoAdsAvailable = PlayerPrefs.GetInt("VIDEOADS_NUMAVAIABLE", 2);
        // The eight-hour window starts only when the first of the two views is spent, so it counts
        // from that first view.
        if (currentNumVideoAdsAvailable == 2)
        {
            videoAdResetTime = DateTime.UtcNow.AddHours(8).Ticks;
            PlayerPrefs.SetString("VIDEOADS_RESETTIME", videoAdResetTime.ToString());
        }

        currentNumVideoAdsAvailable--;

        // Setting timeSinceLastUpdate to 1 makes the next Update show the countdown at once.
        if (currentNumVideoAdsAvailable == 0)
        {
            textWatchVideo.gameObject.SetActive(true);
            watchVideo.interactable = false;
            timeSinceLastUpdate = 1f;
        }

        PlayerPrefs.SetInt("VIDEOADS_NUMAVAIABLE", currentNumVideoAdsAvailable);

        // The reward is one hint, saved together with the new video count before the label is
        // updated.
        int currentResource = PlayerPrefs.GetInt("HINT", 0);
        currentResource++;
        PlayerPrefs.SetInt("HINT", currentResource);
        PlayerPrefs.Save();
        UIGameManager.instance.textHint.GetComponent<Text>().text = currentResource.ToString();

        GameObject addHintAnim = (GameObject)Instantiate(Resources.Load("AddHintAnim"));
        // Passing false keeps the animation's local layout under the parent instead of its world
        // position.
        addHintAnim.transform.SetParent(transform.parent, false);
    }

    public void OnClickWatchVideo()
    {
        // The hint is granted only through the callback, not when the button is clicked.
        ADSManager.instance.ShowIncentivizedAdWithCallback(OnFinishWatchingVideo);
        ScreenManager.instance.screenType = ScreenManager.ScreenType.BUYHINTMENU;
    }

    public void storeBackClick(GameObject store){
		InAppManager.instance.storeBackClick (store);
	}
}
