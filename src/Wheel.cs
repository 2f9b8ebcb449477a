/*
 * Runs the multiplayer spin-wheel screen. A spin tweens the wheel to a random angle, and the angle
 * it lands on selects one of six 60-degree segments. The result is written to the current round's
 * Parse object. Four segments choose a puzzle pack from 6x6 to 9x9 and reveal Play. The other two
 * segments either ban the opponent's hints or grant one hint, and both allow another spin. Play
 * loads three distinct random levels of the chosen pack. hasSpun, spunPackIndex and the two hint
 * flags carry the outcome from CompleteRotation to Play and to the round save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AssemblyCSharp;
using Parse;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Wheel : MonoBehaviour {

    public GameObject wheel;
    public GameObject initDialog;
    public Text message;
    public GameObject opponent, player;
    public Text opponentNameText, playerNameText;
    public GameObject buttonPlay, buttonHints, buttonBuyHints, buttonSpin;
    public Sprite noAvatar;
    /// <summary>
    /// Length of the spin tween in seconds.
    /// </summary>
    public float timeRotation = 6.0f;
    /// <summary>
    /// Number of full turns added on top of the target angle, so the wheel visibly spins before it
    /// lands.
    /// </summary>
    public float numRotation = 13.0f;
    /// <summary>
    /// True once a pack segment has been chosen. It is set only through EnableSpin, and it blocks
    /// SpineWheel.
    /// </summary>
    bool hasSpun = false;
    public GameObject blockedTextObject;
    GameObject hintTextObject;
    /// <summary>
    /// Index 0 to 3 into Const.PACK_MULTIPLAYER, chosen by the last pack segment the wheel landed
    /// on.
    /// </summary>
    int spunPackIndex;
    bool hasSpunBlockedOpponentHint = false;
    bool hasSpun1Hint = false;
    public RoundPanelController roundPanelController;
    /// <summary>
    /// The last segment number (0 to 5) seen while rotating. It starts at -1 so the first rotating
    /// frame plays a tick.
    /// </summary>
    int angleLockCurrent = -1;
    bool rotating = false;

    /// <summary>
    /// When set, Play calls this instead of starting a pack.
    /// </summary>
    public Action ActRePlay { get; set; }

    void Awake()
    {
        // The layout is adjusted before the screen is first shown. The hint-count label is taken
        // as the first child of the hints button.
        AlineUI();
        ResetWheel();
        hintTextObject = buttonHints.transform.GetChild(0).gameObject;
    }

    // Use this for initialization
    void Start ()
    {
        Multiplayer.instance.DestroyDialogLoading();
        ADSManager.instance.HideBanner();
    }

    public void ResetWheel()
    {
        MyDebug.LogI("Reset Wheel");
        buttonHints.SetActive(false);
        buttonBuyHints.SetActive(false);
        blockedTextObject.SetActive(false);
        EnableSpin(true);
        hasSpun1Hint = false;
        hasSpunBlockedOpponentHint = false;
    }

    /// <summary>
    /// true shows Spin and hides Play, and false does the reverse. Both cases restore the Spin
    /// button's interactability and animation, undoing the lock that Spin applies.
    /// </summary>
    public void EnableSpin(bool value)
    {
        MyDebug.LogI("Enable Spin: " + value);
        hasSpun = !value;
        buttonSpin.SetActive(value);
        buttonPlay.SetActive(!value);
        buttonSpin.GetComponent<Button>().interactable = true;
        buttonSpin.GetComponent<Animation>().enabled = true;
    }
    // Update is called once per frame
    void Update()
    {
        if (rotating)
        {
            // Integer division by 60 turns the angle into a segment number. For example, 130
            // degrees gives segment 2. A tick sounds each time the wheel enters a new segment.
            if (angleLockCurrent != Mathf.FloorToInt(wheel.transform.eulerAngles.z) / 60)
            {
                angleLockCurrent = Mathf.FloorToInt(wheel.transform.eulerAngles.z) / 60;
                SoundManager.instance.SoundWheelSpine();
            }
        }

    }

    /// <summary>
    /// The count comes from the "HINT" preference, which defaults to 5 when it has never been
    /// stored.
    /// </summary>
    public void DisplayHintsNumber(bool hasButtonMoreHint, bool isBlocked = false)
    {
        int numberOfHints = PlayerPrefs.GetInt("HINT", 5);
        var rectTransform = buttonHints.GetComponent<RectTransform>();
        var hintsText = hintTextObject.GetComponent<Text>();

        hintsText.text = "x" + numberOfHints.ToString();
        float yPos = 206f;

        if (hasButtonMoreHint)
        {
            yPos = 30f;
        }

        // The button is placed left of the count label by the label's width plus 35, so a longer
        // count such as "x100" pushes it further left.
        rectTransform.anchoredPosition = new Vector2(-hintsText.preferredWidth - 35f, yPos);
        blockedTextObject.SetActive(isBlocked);

        if (isBlocked)
        {
            buttonBuyHints.SetActive(false);
            buttonHints.SetActive(false);
        }
    }

    public void SetWaitForOpponentInfo()
    {
        opponentNameText.text = "Opponent";
        string playerName = MultiplayerManager.instance.player.Get<string>("displayName");
        // Names are shortened to the shared limit so that long names fit the label.
        playerNameText.text = MyUtils.CutText(playerName, Const.PLAYERNAME_CHARACTERS_LIMIT);      
        StartCoroutine(Leaderboard.instance.DownloadAvatar(MultiplayerManager.instance.player.Get<string>("userId"), player.transform));
        opponent.GetComponent<Image>().sprite = noAvatar;
    }

    public void SetPlayersInfo()
    {
        var enemyPlayer = MultiplayerManager.instance.enemy;
        var currentPlayer = MultiplayerManager.instance.player;
        string enemyName = enemyPlayer.Get<string>("displayName");
        string currentPlayerName = currentPlayer.Get<string>("displayName");
        opponentNameText.text = MyUtils.CutText(enemyName, Const.PLAYERNAME_CHARACTERS_LIMIT);
        playerNameText.text = MyUtils.CutText(currentPlayerName, Const.PLAYERNAME_CHARACTERS_LIMIT);      
        StartCoroutine(LoadAvatar());
    }

    public void SetWelcomeToRound()
    {
        var currentMatch = MultiplayerManager.instance.currentMatchData;
        string round = currentMatch.Get<string>("currentRound");
        message.text = string.Format (Texts.TXT_MULTIPLAYER_WHEELSCREEN_WELCOMETOROUND, round);
    }

    public void SetRoundsInfo()
    {
        roundPanelController.DisplayMatchResult(MultiplayerManager.instance.currentMatchData);
    }

    IEnumerator LoadAvatar()
    {
        // Short delay before both avatar downloads start.
        yield return new WaitForSeconds(0.2f);
        StartCoroutine(Leaderboard.instance.DownloadAvatar(MultiplayerManager.instance.enemy.Get<string>("userId"), opponent.transform));
        StartCoroutine(Leaderboard.instance.DownloadAvatar(MultiplayerManager.instance.player.Get<string>("userId"), player.transform));
    }

    public void Play()
    {
        SoundManager.instance.SoundButton();
        if (ActRePlay != null)
        {
            ActRePlay();
        } else
        {
            StartGameWithPack(spunPackIndex);
        }
    }

    public void SpineWheel()
    {
        // Ignored once a pack has been chosen, so Play must be used or the wheel reset first.
        if (!hasSpun)
        {
            Spin();
        }
    }

    /// <summary>
    /// Returns an angle that stays 10 to 50 degrees inside its 60-degree segment, so the wheel
    /// never stops near a border. Random.Range with ints excludes the upper bound. For example, 127
    /// has remainder 7, which becomes 10 to 14, giving 130 to 134. An angle of 355 has remainder
    /// 55, which becomes 46 to 50, giving 346 to 350.
    /// </summary>
    int RandomDegree()
    {
        int newAngle = UnityEngine.Random.Range(0, 360);
        int remainder = newAngle % 60;
        if (remainder < 10)
        {
            remainder = UnityEngine.Random.Range(10, 15);
        } else if (remainder > 50)
        {
            remainder = 60 - UnityEngine.Random.Range(10, 15);
        }
        newAngle = remainder + (newAngle / 60) * 60;
        return newAngle;
    }

    void Spin()
    {
        buttonPlay.SetActive(false);
        buttonHints.SetActive(false);
        buttonBuyHints.SetActive(false);
        SoundManager.instance.SoundButton();
        rotating = true;
        buttonSpin.SetActive(true);
        // The button stays visible but locked while the wheel turns, and EnableSpin unlocks it
        // again.
        buttonSpin.GetComponent<Button>().interactable = false;
        buttonSpin.GetComponent<Animation>().enabled = false;
        var currentRoundData = MultiplayerManager.instance.currentRoundData;
        // Bonus segments already won in this round are read back from the round data, so they
        // cannot be won twice.
        hasSpun1Hint = currentRoundData.Get<bool>("hasAdd1Hint");
        hasSpunBlockedOpponentHint = currentRoundData.Get<bool>("hasBanHint");

        int blockHintStart = 0;
        int blockHintEnd = 59;
        int spunHintStart = 180;
        int spunHintEnd = 239;

        // The seed is the time since startup truncated to whole seconds.
        UnityEngine.Random.seed = (int)Time.realtimeSinceStartup;
        int newAngle = RandomDegree();

        // Redraws while the angle falls in a bonus segment already won. If both bonuses are taken,
        // only the four pack segments are accepted.
        while ((hasSpun1Hint && ((newAngle >= spunHintStart && newAngle <= spunHintEnd)) ||
            (hasSpunBlockedOpponentHint && (newAngle >= blockHintStart && newAngle <= blockHintEnd))))
        {
            newAngle = RandomDegree();
        }

        // The tween ends at newAngle plus 13 full turns over 6 seconds. Euler angles wrap at 360,
        // so the wheel rests at newAngle. For example, 132 lands in 120 to 180 and gives 7x7.
        LeanTween.rotateZ(wheel, newAngle + numRotation * 360, timeRotation).setEase(LeanTweenType.easeOutExpo).setOnComplete(CompleteRotation);
    }

    void CompleteRotation()
    {

        rotating = false;
        SoundManager.instance.SoundMatrixChoose();
        MultiplayerManager.instance.rePlay = REPLAY.NO;
        // The wrapped rest angle decides the outcome.
        float degree = wheel.transform.rotation.eulerAngles.z;
        bool hasSpinTo1Hint = false;
        var currentRoundData = MultiplayerManager.instance.currentRoundData;
        // Ban segment. The opponent's hints are banned for the round, and the player may spin
        // again.
        if (degree >= 0f && degree < 60f)
        {
            hasSpunBlockedOpponentHint = true;
            EnableSpin(true);
            message.text = Texts.TXT_MULTIPLAYER_WHEELSCREEN_OPPONENT_BANNEDHINT;
            currentRoundData["hasBanHint"] = true;
        }
        else if (degree >= 60f && degree < 120f)
        {
            // Pack segments set the pack index and call EnableSpin(false), which sets hasSpun and
            // reveals Play and the hint buttons.
            spunPackIndex = 0;
            message.text = string.Format(Texts.TXT_MULTIPLAYER_WHEELSCREEN_INFO, "6x6");
            EnableSpin(false);
            buttonHints.SetActive(true);
            buttonBuyHints.SetActive(true);
            DisplayHintsNumber(false);
        }
        else if (degree >= 120f && degree < 180f)
        {
            spunPackIndex = 1;
            message.text = string.Format(Texts.TXT_MULTIPLAYER_WHEELSCREEN_INFO, "7x7");
            EnableSpin(false);
            buttonHints.SetActive(true);
            buttonBuyHints.SetActive(true);
            DisplayHintsNumber(false);
        }
        else if (degree >= 180f && degree < 240f)
        {
            // Add-hint segment. The stored hint count is incremented and saved right away, and
            // spinning stays enabled.
            hasSpun1Hint = true;
            message.text = Texts.TXT_MULTIPLAYER_WHEELSCREEN_ADD1HINT;
            int numberOfHints = PlayerPrefs.GetInt("HINT", 5);
            PlayerPrefs.SetInt("HINT", ++numberOfHints);
            PlayerPrefs.Save();
            DisplayHintsNumber(true, false);
            EnableSpin(true);
            buttonHints.SetActive(true);
            AnalyticsManager.instance.BonusHintMulti(false);
            currentRoundData["hasAdd1Hint"] = true;
            hasSpinTo1Hint = true;
        }
        else if (degree >= 240f && degree < 300f)
        {
            spunPackIndex = 2;
            message.text = string.Format(Texts.TXT_MULTIPLAYER_WHEELSCREEN_INFO, "8x8");
            EnableSpin(false);
            buttonHints.SetActive(true);
            buttonBuyHints.SetActive(true);
            DisplayHintsNumber(false);
        }
        else if (degree >= 300f && degree < 360f)
        {
            spunPackIndex = 3;
            message.text = string.Format(Texts.TXT_MULTIPLAYER_WHEELSCREEN_INFO, "9x9");
            EnableSpin(false);
            buttonHints.SetActive(true);
            buttonBuyHints.SetActive(true);
            DisplayHintsNumber(false);
        }

        // A chosen pack takes precedence over the bonus flags when the round is written.
        if (hasSpun)
        {
            currentRoundData["packName"] = Const.PACK_MULTIPLAYER[spunPackIndex];
        } else if (hasSpun1Hint)
        {
            currentRoundData["hasAdd1Hint"] = true;
        } else if (hasSpunBlockedOpponentHint)
        {
            currentRoundData["hasBanHint"] = true;
        }

        // A loading dialog covers the screen until the save finishes. Unity calls in the
        // continuation go through the main-thread queue because the callback may run elsewhere. A
        // faulted or cancelled save is reported as a timeout.
        Multiplayer.instance.ShowDialogLoading();
        currentRoundData.SaveAsync().ContinueWith(t =>
        {
            DoOnMainThread.instans.QueueOnMainThread(() =>
            {
                Multiplayer.instance.DestroyDialogLoading();
            });
            if (t.IsFaulted || t.IsCanceled)
            {
                DoOnMainThread.instans.QueueOnMainThread(() =>
                {
                    Multiplayer.instance.TimedOut();
                });
            } else
            {
                // After the hint bonus is saved, Spin stays locked while the hint animation plays.
                // Spin is then unlocked and a video-ad offer opens, and accepting it grants one
                // more hint through ShowVideoAdsMultiplayer.
                if (hasSpinTo1Hint)
                {
                    DoOnMainThread.instans.QueueOnMainThread(() =>
                    {
                        buttonSpin.GetComponent<Button>().interactable = false;
                        buttonSpin.GetComponent<Animation>().enabled = false;
                        GameObject hintAnim = (GameObject)Instantiate(Resources.Load("AddHintAnim"));
                        HintAnimEffect effect = hintAnim.GetComponent<HintAnimEffect>();
                        effect.onFinishedAnim = () =>
                        {
                            buttonSpin.GetComponent<Button>().interactable = true;
                            buttonSpin.GetComponent<Animation>().enabled = true;
                            GameObject dialog = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogWatchVideoAdsOffer"));
                            dialog.transform.SetParent(transform.parent, false);
                            UIDialogTwoButtonMulti dialogController = dialog.GetComponent<UIDialogTwoButtonMulti>();
                            dialogController.ActYes = () => {
                                Destroy(dialog);
                                ShowVideoAdsMultiplayer();
                            };
                        };
                        hintAnim.transform.SetParent(transform.parent, false); 
                    });
                }
            }
        });
    }

    /// <summary>
    /// matrixIndex is 6 plus the pack index, so pack 2 gives 8, matching its 8x8 label. Levels are
    /// drawn from 1 to the total minus 1, and draws are kept until three distinct indexes exist.
    /// The loop ends only after that, so the pack must report a total of at least 4. The first
    /// index is played first.
    /// </summary>
    public void StartGameWithPack(int indexPack)
    {
        var curPack = MultiplayerManager.instance.listIndexPack;
        curPack.Clear();
        GameManager.instance.packName = Const.PACK_MULTIPLAYER[indexPack];
        GameManager.instance.matrixIndex = 6 + indexPack;
        GameManager.instance.playStyle = PlayType.NORMAL;
        int levelIndex;
        while (true)
        {
            levelIndex = UnityEngine.Random.Range(1, GameManager.instance.GetTotalLevelsInPack());
            if (curPack.Count == 0)
            {
                curPack.Add(levelIndex);
            } else
            {
                bool isNewLevel = true;
                for (int j = 0; j < curPack.Count; j++)
                {
                    if (curPack[j] == levelIndex)
                    {
                        isNewLevel = false;
                    }
                }
                if (isNewLevel)
                {
                    curPack.Add(levelIndex);
                }
            }
            if (curPack.Count > 2)
            {
                break;
            }
        }
        GameManager.instance.levelIndex = curPack[0];
        MultiplayerManager.instance.listIndexPack = curPack;
        // The loading dialog is parented to this screen so it shows while the game scene loads.
        GameObject dialogLoading = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogLoading"));
        dialogLoading.transform.SetParent(transform, false);
        GameManager.instance.stateType = StateType.LOADGAME;
        SceneManager.LoadScene("InGameScene");
    }

    /// <summary>
    /// Stops any running spin, resets the rotation, and clears hasSpun and ActRePlay so the next
    /// visit starts fresh. It then hands control back to the multiplayer menu panel.
    /// </summary>
    public void Back()
    {
        SoundManager.instance.SoundButton();
        MultiplayerManager.instance.isNewMatch = false;
        LeanTween.cancel(wheel);
        wheel.transform.rotation = Quaternion.identity;
        hasSpun = false;
        ActRePlay = null;
        transform.parent.GetComponent<Multiplayer>().menuMultiplayer.SetActive(true);
        transform.parent.GetComponent<Multiplayer>().spineWheel.SetActive(false);
        transform.parent.GetComponent<Multiplayer>().Refresh();
    }

    void ShowDialogRes()
    {
        if (MultiplayerManager.instance.rePlay == REPLAY.NO) return;
        if (MultiplayerManager.instance.rePlay == REPLAY.YES)
        {
            MultiplayerManager.instance.rePlay = REPLAY.NO;
        }
    }

    /// <summary>
    /// Unknown names fall back to 0, the same index as PackMulti6.
    /// </summary>
    public int GetPackIndexFromPackName(string packName)
    {
        switch (packName)
        {
            case "PackMulti6":
                return 0;
            case "PackMulti7":
                return 1;
            case "PackMulti8":
                return 2;
            case "PackMulti9":
                return 3;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Turns the wheel to the centre of the segment for the opponent's last pack: 90 for 6x6, 150
    /// for 7x7, 270 for 8x8 and 330 for 9x9. These are the same ranges that CompleteRotation reads.
    /// An unknown pack name leaves the wheel where it is.
    /// </summary>
    public void SetOpponentLastResultInfo(ParseObject lastRound)
    {
        string packName = lastRound.Get<string>("packName");
        switch (packName)
        {
            case "PackMulti6":
                wheel.GetComponent<Transform>().eulerAngles = new Vector3(0f, 0f, 90f);
                break;
            case "PackMulti7":
                wheel.GetComponent<Transform>().eulerAngles = new Vector3(0f, 0f, 150f);
                break;
            case "PackMulti8":
                wheel.GetComponent<Transform>().eulerAngles = new Vector3(0f, 0f, 270f);
                break;
            case "PackMulti9":
                wheel.GetComponent<Transform>().eulerAngles = new Vector3(0f, 0f, 330f);
                break;
        }

        string round = lastRound.Get<string>("Turn");

        message.text = string.Format(Texts.TXT_MULTIPLAYER_WHEELSCREEN_OPPONENT_TIME, round);
    }

    /// <summary>
    /// Lays out the panels by the width-to-height ratio. This relies on child order: 0 is the text,
    /// 1 the table effect, 2 the buttons and 4 the round panel. For example, 1080x1920 gives 0.5625
    /// and takes the taller layout at full scale. A ratio of 0.75 takes the shorter layout with the
    /// table scaled to 0.8. Ratios from 0.66 to 0.7 scale the table to 0.95 at y -100.
    /// </summary>
    private void AlineUI()
    {
        float _ratio = (float)Screen.width / (float)Screen.height;
        Transform textPanel = transform.GetChild(0);
        Transform tableEffect = transform.GetChild(1);
        Transform buttonPanel = transform.GetChild(2);
        Transform roundPanel = transform.GetChild(4);

        if (_ratio >= 0.66f)
        {
            RectTransform rectText = textPanel.GetComponent<RectTransform>();
            rectText.anchoredPosition = new Vector2(0, -120.0f);
            RectTransform rectRound = roundPanel.GetComponent<RectTransform>();
            rectRound.anchoredPosition = new Vector2(0, -760.0f);
            RectTransform rectButton = buttonPanel.GetComponent<RectTransform>();
            rectButton.anchoredPosition = new Vector2(0, -1200.0f);
        }
        else
        {
            RectTransform rectText = textPanel.GetComponent<RectTransform>();
            rectText.anchoredPosition = new Vector2(0, -130.0f);
            RectTransform rectRound = roundPanel.GetComponent<RectTransform>();
            rectRound.anchoredPosition = new Vector2(0, -853.0f);
            RectTransform rectButton = buttonPanel.GetComponent<RectTransform>();
            rectButton.anchoredPosition = new Vector2(0, -1250.0f);

            RectTransform rectTableEffect = tableEffect.GetComponent<RectTransform>();
            rectTableEffect.localScale = new Vector2(1, 1);
            rectTableEffect.anchoredPosition = new Vector2(0f, -200.0f);
        }

        // This second check overrides the table effect set above only for ratios of 0.66 or more.
        if (_ratio > 0.7f)
        {
            RectTransform rectTableEffect = tableEffect.GetComponent<RectTransform>();
            rectTableEffect.localScale = new Vector2(0.8f, 0.8f);
            rectTableEffect.anchoredPosition = new Vector2(0f, -200.0f);
        }
        else if (_ratio >= 0.66f)
        {
            RectTransform rectTableEffect = tableEffect.GetComponent<RectTransform>();
            rectTableEffect.localScale = new Vector2(0.95f, 0.95f);
            rectTableEffect.anchoredPosition = new Vector2(0f, -100.0f);
        }
    }

    public void onCloseDialogBuyHints(GameObject buyHintDialog)
    {
        // The count is redrawn after closing, because hints may have been bought in the dialog.
        buyHintDialog.SetActive(false);
        DisplayHintsNumber(false);
    }

    void onFinishWatchingVideoAds()
    {
        // An ad reward adds one hint, the same way the add-hint segment does, and records the ad
        // as the source in analytics.
        int numberOfHints = PlayerPrefs.GetInt("HINT", 5);
        PlayerPrefs.SetInt("HINT", ++numberOfHints);
        PlayerPrefs.Save();
        DisplayHintsNumber(true);
        GameObject hintAnim = (GameObject)Instantiate(Resources.Load("AddHintAnim"));
        hintAnim.transform.SetParent(transform.parent, false);
        AnalyticsManager.instance.BonusHintMulti(true); 
    }

    public void ShowVideoAdsMultiplayer()
    {
        ADSManager.instance.ShowIncentivizedAdWithCallback(onFinishWatchingVideoAds);
    }

    void onPurchaseSuccess(string id)
    {
        DisplayHintsNumber(false);
        // The callback removes itself, so it handles only one purchase.
        InAppManager.instance.onPurchaseSuccess = null;
    }

    public void BuyHintsMultiplayer(int quantity)
    {
        MyDebug.LogI(quantity);
        // The success callback is registered before the purchase starts. Only 5, 20 and 100 start
        // a purchase.
        InAppManager.instance.onPurchaseSuccess = onPurchaseSuccess;
        switch (quantity)
        {
            case 5:
                InAppManager.instance.buyHINT5();
                break;
            case 20:
                InAppManager.instance.buyHINT20();
                break;
            case 100:
                InAppManager.instance.buyHINT100();
                break;
            default:
                break;
        }
    }
}
