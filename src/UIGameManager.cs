/*
 * Runs the in-game HUD for a pack level. At start it lays out the header and buttons from the
 * screen's aspect ratio, loads the hint count from PlayerPrefs and sets up single-player or
 * multiplayer controls. Each frame, Update compares pack.Timer with pack.HintTimer and, once the
 * player has been idle long enough, shakes the hint button through a chain of four tweens. When a
 * level is won, setGameStars flies star images into the header slots, and the last star calls
 * onFinished, which swaps the play row (hint, previous, next) for the completion row (question,
 * share, next) through aniFinish. Navigation, retry, exit and pause handlers read and change the
 * shared GameManager, ScreenManager and pack state, while isEnableNavigation blocks previous/next
 * until the pack's map animation reports back through OnFinishAnimLevel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using Parse;
using System;

/// <summary>
/// Scene singleton reached through the static instance field; Awake destroys any later copy, so
/// only the first one survives.
/// </summary>
public class UIGameManager : MonoBehaviour
{

	public GameObject imageMultiplayer;

	public GameObject panelStarsInfo;

	public GameObject imageTop, textComplete;
	public Text textLevel;
	public Text txtPackName;
	public GameObject textHint;
	public GameObject stars;
	public Animator[] animatorHomeMenu;
	public GameObject CoinObjtxt;
	public GameObject InstantiateParent;
	public ShareImage shareImage;
	public GameObject SettingsButton, PreviousButton, NextButton, RetryButton, HintButton, NextCompleteButton, ShareButton, QuestionButton;
	public Sprite surrenderSprite;

	public Pack pack;
	public GameObject starArr;
	/// <summary>
	/// Counts the hint-button shakes that have finished; ButtonEffectEnd increments it and Update
	/// resets it after NumAnim shakes.
	/// </summary>
	private int countAnim;
	/// <summary>
	/// True while a shake chain is running, so Update never starts a second chain over the first.
	/// </summary>
	private bool called;
	[HideInInspector]
	public bool startTimer;
	private Vector3 oldButtonPos;
	public static UIGameManager instance = null;
	/// <summary>
	/// Duration of each of the four shake steps, so one full shake takes 0.4 seconds.
	/// </summary>
	private float scaleTime = 0.1f;
	/// <summary>
	/// After this many shakes, Update zeroes pack.Timer, so shaking stops until the idle timer
	/// reaches HintTimer again.
	/// </summary>
	private int NumAnim = 5;
	/// <summary>
	/// Anchored Y values: posDownY holds a hidden button row and posUpY a shown one; Awake raises
	/// posUpY on tall screens, and wide screens scale it by 0.82.
	/// </summary>
	private float posDownY = -100, posUpY = 375;
	/// <summary>
	/// Cleared by GoNextLevel and GoPrevLevel while the map animates, and set again only by
	/// SetControlsButtonEnable(true); CanGoPreviousLevel and CanGoNextLevel return false while it
	/// is cleared.
	/// </summary>
	private bool isEnableNavigation = true;
	void Awake()
	{
		// A second manager destroys its own GameObject at once and returns before touching the
		// shared screen state.
		if (instance != null)
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		instance = this;

		ScreenManager.instance.screenType = ScreenManager.ScreenType.PACKGAME;

		// Tall screens such as 1080x1920 (ratio 0.5625) fall under 0.57 and get a shown-row height
		// of 405 instead of 375.
		if ((float)Screen.width / (float)Screen.height <= 0.57f)
		{
			posUpY = 405;
		}
	}

	private void SetButtonEnable(GameObject button, bool value)
	{
		Button btn = button.GetComponent<Button>();
		btn.interactable = value;
	}

	/// <summary>
	/// Passing true first restores isEnableNavigation so the CanGo checks can pass; passing false
	/// leaves the flag alone and simply disables both buttons.
	/// </summary>
	public void SetControlsButtonEnable(bool value)
	{
		if (value == true)
		{
			isEnableNavigation = true;
		}
		SetButtonEnable(PreviousButton, value && CanGoPreviousLevel());
		SetButtonEnable(NextButton, value && CanGoNextLevel());
	}

	/// <summary>
	/// ColorBlock is a struct, so it is copied, given a gray disabled color, reassigned to Next,
	/// and then shared with Previous and Retry.
	/// </summary>
	private void InitButtons()
	{
		var buttonNext = NextButton.GetComponent<Button>();
		var buttonPrev = PreviousButton.GetComponent<Button>();
		var buttonRetry = RetryButton.GetComponent<Button>();
		ColorBlock colorBlock = buttonNext.colors;
		colorBlock.disabledColor = Color.gray;
		buttonNext.colors = colorBlock;
		buttonPrev.colors = buttonNext.colors;
		buttonRetry.colors = buttonNext.colors;
		buttonNext.interactable = CanGoNextLevel();
		buttonPrev.interactable = CanGoPreviousLevel();
	}

    /// <summary>
    /// alineUI runs first so the hint badge and button sizes are set before oldButtonPos is
    /// captured as the shake's rest position.
    /// </summary>
    void Start () {
		alineUI();
		// With no stored value, the player starts with 5 hints; a count of zero shows "+" to point
		// toward buying more.
		GameManager.instance.hint = PlayerPrefs.GetInt("HINT", 5);
		textHint.GetComponent<Text>().text = GameManager.instance.hint > 0 ? GameManager.instance.hint.ToString() : "+";
		oldButtonPos = HintButton.transform.localPosition;
		// Multiplayer hides level navigation, resets the per-round hint counter and shows the
		// surrender sprite on the settings button.
		if (GameManager.instance.playMode == PlayMode.MULTIPLAY)
		{
			imageMultiplayer.SetActive(true);
			imageTop.SetActive(false);
			HintButton.SetActive(true);
			PreviousButton.SetActive(false);
			NextButton.SetActive(false);
			if (GameManager.instance.hint == 0)
            {
				HintButton.GetComponent<Button>().interactable = false;
			}
			MultiplayerManager.instance.hintUsed = 0;
			ParseObject currentRoundData = MultiplayerManager.instance.currentRoundData;
			if (currentRoundData != null)
			{
				bool hasBanhint = currentRoundData.Get<bool>("hasBanHint");

				// A hint ban hides the button only when the round's status is something other than
				// "NEW".
				if (hasBanhint == true && currentRoundData.Get<string>("status") != "NEW")
				{
					HintButton.SetActive(false);
				}
			}
			SettingsButton.GetComponent<Image>().sprite = surrenderSprite;
		}
		else
		{
			imageMultiplayer.SetActive(false);
			imageTop.SetActive(true);
		}
		InitButtons();
	}

	/// <summary>
	/// Drives the idle hint shake; it does nothing once the level is complete or the completion row
	/// is loaded.
	/// </summary>
	void Update ()
	{
		if (GameManager.instance.stateType == StateType.COMPLETE || GameManager.instance.stateType == StateType.LOADEDALL)
		{
			return;
		}

		if (countAnim >= NumAnim)
		{
			pack.Timer = 0;
			countAnim = 0;
		}
		// Starts a shake when the idle timer reaches HintTimer and no shake is already running.
		if (pack.Timer >= pack.HintTimer)
		{
			if (!called)
			{
				ButtonEffectStart();
			}
		}
		else
		{
			// If the timer has been reset mid-shake (for example by onSuggest), the button is
			// tweened back to rest and countAnim is set to -1, so the pending ButtonEffectEnd
			// brings it back to 0.
			if (called)
			{
				Go.to(HintButton.transform, scaleTime, new GoTweenConfig().localPosition(oldButtonPos));
				countAnim = -1;
			}
		}
	}

	/// <summary>
	/// Shakes the button 10 units right, back to rest, 10 units left, and back again; each step
	/// starts from the previous tween's completion handler, and the chain ends in ButtonEffectEnd.
	/// </summary>
	private void ButtonEffectStart()
	{
		called = true;
		Vector3 pos = oldButtonPos;
		pos.x += 10f;
		Go.to(HintButton.transform, scaleTime, new GoTweenConfig().localPosition(pos)).setOnCompleteHandler((x) =>
		{
			ButtonEffect_1(oldButtonPos);
		});
	}

	private void ButtonEffect_1(Vector3 pos)
	{
		Go.to(HintButton.transform, scaleTime, new GoTweenConfig().localPosition(pos)).setOnCompleteHandler((x) =>
		{
			ButtonEffect_2(oldButtonPos);
		});
	}

	private void ButtonEffect_2(Vector3 pos)
	{
		Vector3 startPos = pos;
		startPos.x -= 10f;
		Go.to(HintButton.transform, scaleTime, new GoTweenConfig().localPosition(startPos)).setOnCompleteHandler((x) =>
		{
			ButtonEffect_3(oldButtonPos);
		});
	}

	private void ButtonEffect_3(Vector3 pos)
	{
		Go.to(HintButton.transform, scaleTime, new GoTweenConfig().localPosition(pos)).setOnCompleteHandler((x) =>
		{
			ButtonEffectEnd();
		});
	}

	private void ButtonEffectEnd()
    {
		called = false;
		countAnim++;
	}

	/// <summary>
	/// Star i starts after a delay of 0.75*(i-1) seconds (0, 0.75, 1.5), grows to scale 1.5, then
	/// after a further 0.3 seconds shrinks into header slot i. The item reveal for each star is
	/// delayed 0.5 seconds past that star's start.
	/// </summary>
	public void setGameStars(int starNum,List<Transform> LstLv1, List<Transform> LstLv2, List<Transform> LstLv3, Transform specialItem)
	{
        clearStar();
        for (int i = 1; i <= starNum; i++)
        {
			float posX = 0;

			switch (starNum)
			{
				case 1:
					posX = 0;
					break;
                case 2:
					posX = ((-250) + (i - 1) * 500);
					break;
				default:
					posX = ((-500) + (i - 1) * 500);

					break;
			}

			starArr.SetActive(true);
			// Uses the first starNum children of starArr, so starNum must be between 1 and the
			// container's child count; clearStar assumes three.
			Transform transStar = starArr.transform.GetChild(i - 1).transform;
			transStar.position = new Vector2(0, 270);
			float y = -180 + (i - 1) * 180;
			Camera cam = Camera.main;
			Vector2 w = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 1));
			float alph = (w.x) / 768f;
			posX *= alph;

			posX = 0;


			// Reads the Image at index i of stars' images (i starts at 1), so that array needs at
			// least starNum+1 entries.
			float y1 = stars.transform.position.y, x1 = stars.GetComponentsInChildren<Image>()[i].transform.position.x;


			RectTransform starSlot = stars.GetComponentsInChildren<Image>()[i].rectTransform;

			// Slot size is divided by 152x143 and halved, giving the scale the star tweens to when
			// it lands in the slot.
			float starsclaleX = starSlot.rect.width / 152, starsclaleY = starSlot.rect.height / 143;
			// Only the last star calls onFinished. This check comes before i == 1, so with one
			// star, onFinished runs and no load-star sound plays.
			if (i == starNum)
			{
				 Go.to(transStar, 0.2f, new GoTweenConfig().scale(1.5f).position(new Vector2(posX, transStar.position.y)).setDelay(0.2f * (i - 1) + 0.55f * (i - 1))).setOnCompleteHandler((c) =>
				{
					Go.to(transStar, 0.2f, new GoTweenConfig().scale(new Vector2(starsclaleX / 2, starsclaleY /  2)).position(new Vector2(x1, y1)).setDelay(0.3f)).setOnCompleteHandler((d) =>
					{
						onFinished();
					});
				});
				// The last star reveals the group matching starNum: 1 gives LstLv1 plus LstLv2, 2
				// gives LstLv3, and 3 falls to the special item.
				loadAniforItem(LstLv1, LstLv2, LstLv3, specialItem, starNum, (0.2f * (i - 1) + 0.55f * (i - 1)) + 0.3f + 0.2f);
			}
			else
			if (i == 1)
			{
				 Go.to(transStar, 0.2f, new GoTweenConfig().scale(1.5f).position(new Vector2(posX, transStar.position.y)).setDelay(0.2f * (i - 1) + 0.55f * (i - 1))).setOnCompleteHandler((c) =>
				{
					Go.to(transStar, 0.2f, new GoTweenConfig().scale(new Vector2(starsclaleX / 2, starsclaleY / 2)).position(new Vector2(x1, y1)).setDelay(0.3f)).setOnCompleteHandler((d) =>
					{
						SoundManager.instance.soundLoadStar(2);
					});
				});
				loadAniforItem(LstLv1, LstLv2, LstLv3, specialItem, 1, (0.2f * (i - 1) + 0.55f * (i - 1)) + 0.3f + 0.2f);
			}
			else
			{
				Go.to(transStar, 0.2f, new GoTweenConfig().scale(1.5f).position(new Vector2(posX, transStar.position.y)).setDelay(0.2f * (i - 1) + 0.55f * (i - 1))).setOnCompleteHandler((c) =>
				{
					Go.to(transStar, 0.2f, new GoTweenConfig().scale(new Vector2(starsclaleX / 2, starsclaleY / 2)).position(new Vector2(x1, y1)).setDelay(0.3f)).setOnCompleteHandler((d) =>
					{
						SoundManager.instance.soundLoadStar(3);
					});
				});
				loadAniforItem(LstLv1, LstLv2, LstLv3, specialItem, 2, (0.2f * (i - 1) + 0.55f * (i - 1)) + 0.3f + 0.2f);
			}

		}
	}

	/// <summary>
	/// numstar 1 appends LstLv2's items into the LstLv1 list itself, so the caller's list grows.
	/// numstar 2 uses LstLv3. Any other value animates only spacialItem. Each chosen transform
	/// scales to 1 over Const.TIMELOAD_ITEM after the given delay.
	/// </summary>
	void loadAniforItem(List<Transform> LstLv1, List<Transform> LstLv2, List<Transform> LstLv3, Transform spacialItem, int numstar, float delay)
	{
		List<Transform> lstItemAni;
		switch (numstar)
		{
			case 1:
				lstItemAni = LstLv1;
				for (int i = 0; i < LstLv2.Count; i++)
				{
					lstItemAni.Add(LstLv2[i]);
				}
				break;
            case 2:
				lstItemAni = LstLv3;
				break;
            default:
				lstItemAni = null;
				break;
		}
		if (lstItemAni != null)
		{
			for (int j = 0; j < lstItemAni.Count; j++)
			{
				if (j == lstItemAni.Count - 1)
				{
					Go.to(lstItemAni[j], Const.TIMELOAD_ITEM, new GoTweenConfig().scale(1f).setDelay(delay));
				}
				else
				{
					Go.to(lstItemAni[j], Const.TIMELOAD_ITEM, new GoTweenConfig().scale(1f).setDelay(delay));
				}
			}
		         
        }
		if (lstItemAni == null)
		{
			Go.to(spacialItem, Const.TIMELOAD_ITEM, new GoTweenConfig().scale(1f).setDelay(delay));
		}

	}

	/// <summary>
	/// Zeroes the position and scale of the first three star children and hides the container, so
	/// stars stay invisible until setGameStars animates them.
	/// </summary>
	public void clearStar()
	{
		for (int i = 1; i <= 3; i++)
		{
			starArr.transform.GetChild(i - 1).transform.position = Vector3.zero;
			starArr.transform.GetChild(i - 1).transform.localScale = Vector3.zero;
		}
		starArr.SetActive(false);
	}

	/// <summary>
	/// Runs once the last star lands: refreshes ad points, fires the pack's finish callback, shows
	/// the completion row and freezes the level timer.
	/// </summary>
	public void onFinished()
	{
		ADSManager.instance.UpdateAdsPoints();
		if (pack.onFinishAnimation != null)
		{
			pack.onFinishAnimation();
		}
		aniFinish(true);
		pack.pauseTimer = true;
	}

	/// <summary>
	/// Single-player clears lines, fills, grid, circles and line textures, hides the banner and
	/// loads MenuScene. Multiplayer instead opens a quit dialog: Yes marks the turn complete and
	/// sets playTime to the round's limit, and No unpauses the game.
	/// </summary>
	public void onExitInGame()
	{
		SoundManager.instance.SoundButton();
		if (GameManager.instance.stateType == StateType.COMPLETE || GameManager.instance.stateType == StateType.TUTORIAL)
		{
			return;
		}
		if (GameManager.instance.playMode == PlayMode.SINGLEPLAY)
		{
			AnalyticsManager.instance.GiveUp(pack.EndPlayingTimer());
			ShowDialogLoading();
			LinePrefab.instans.resetAll();
			fillPrefab.instans.resetAll();
			ObjectManager.instance.removeGrid();
			ObjectManager.instance.removeCircle();
			ObjectManager.instance.removeLineTexture();
			ADSManager.instance.HideBanner();
			Resources.UnloadUnusedAssets();
			SceneManager.LoadScene("MenuScene");
		}
		else if (GameManager.instance.playMode == PlayMode.MULTIPLAY)
		{
			GameObject objDialog = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogQuitMulti"));
			objDialog.transform.SetParent(InstantiateParent.transform, false);
			objDialog.GetComponent<UIDialogTwoButtonMulti>().SetContentLimitTime();
			objDialog.GetComponent<UIDialogTwoButtonMulti>().ActYes = () =>
			{
				AnalyticsManager.instance.GiveUpMulti();
				Destroy(objDialog);
				pack.ShowDialogLoading();
				MultiplayerManager.instance.completeTurn = COMPLETETURN.YES;
				pack.playTime = MultiplayerManager.instance.limitPlayTime;

			};
			objDialog.GetComponent<UIDialogTwoButtonMulti>().ActNo = () =>
			{
				pack.pauseGame = false;
			};
		}
	}

	/// <summary>
	/// The idle timer is reset before any guard, so even an ignored press stops the hint shake. The
	/// count comes from PlayerPrefs and is passed on to pack.suggestLines.
	/// </summary>
	public void onSuggest(GameObject store)
	{
		pack.Timer = 0;
		SoundManager.instance.SoundButton();
		if (GameManager.instance.stateType != StateType.RUNNING || !isEnableNavigation)
		{
			return;
		}
		int nhint = PlayerPrefs.GetInt("HINT", 5);
		if (GameManager.instance.playMode == PlayMode.MULTIPLAY)
		{
			// In multiplayer, presses beyond Const.MAXHINTS_USED_MULTI, or with no hints left, do
			// nothing; reaching the cap hides the button.
			if (MultiplayerManager.instance.hintUsed >= Const.MAXHINTS_USED_MULTI || nhint == 0)
			{
				return;
			}
			AnalyticsManager.instance.UseHintMulti();
			MultiplayerManager.instance.hintUsed += 1;
			pack.suggestLines(GameManager.instance.matrixIndex, GameManager.instance.levelIndex, nhint);
			if (MultiplayerManager.instance.hintUsed >= Const.MAXHINTS_USED_MULTI)
			{
				HintButton.SetActive(false);
			}
			
		}
        else
        {
			// With no hints in single-player, the game and timer are paused and the purchase flow
			// opens; the success callback reloads the count from PlayerPrefs and refreshes the
			// badge.
			if (nhint <= 0)
			{
				pack.pauseGame = true;
				InAppManager.instance.onPurchaseSuccess = delegate (string str)
				{
					GameManager.instance.hint = PlayerPrefs.GetInt("HINT", 5);
					textHint.GetComponent<Text>().text = GameManager.instance.hint > 0 ? GameManager.instance.hint.ToString() : "+";
					checkResizeBtnHint(GameManager.instance.hint);
				};
				InAppManager.instance.buyHint(store);
				ScreenManager.instance.screenType = ScreenManager.ScreenType.BUYHINTMENU;
				ScreenManager.instance.preScreen.Add(store);
				pack.pauseTimer = true;
			}
			else
			{
				AnalyticsManager.instance.UseHint();
				pack.suggestLines(GameManager.instance.matrixIndex, GameManager.instance.levelIndex, nhint);
			}

		}
		// Refreshes the label from GameManager.instance.hint, which this method does not change
		// itself.
		textHint.GetComponent<Text>().text = GameManager.instance.hint > 0 ? GameManager.instance.hint.ToString() : "+";
		checkResizeBtnHint(GameManager.instance.hint);
	}

	/// <summary>
	/// On resume, the hint count is reloaded from PlayerPrefs so the badge matches the stored
	/// value.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
			GameManager.instance.hint = PlayerPrefs.GetInt("HINT", 5);
			textHint.GetComponent<Text>().text = GameManager.instance.hint > 0 ? GameManager.instance.hint.ToString() : "+";
			checkResizeBtnHint(GameManager.instance.hint);
		}
	}

	/// <summary>
	/// Uses the same teardown as exit, then reloads the current level and matrix, restores the play
	/// row and replays the pack's load animation.
	/// </summary>
	public void onRetry()
	{
		SoundManager.instance.SoundButton();
		if (GameManager.instance.stateType == StateType.COMPLETE || GameManager.instance.stateType == StateType.TUTORIAL)
		{
			return;
		}
		LinePrefab.instans.resetAll();
		fillPrefab.instans.resetAll();
		ObjectManager.instance.removeGrid();
		ObjectManager.instance.removeCircle();
		ObjectManager.instance.removeLineTexture();
		pack.Timer = 0;
		pack.loadMap();
		aniFinish(false);
		SetControlsButtonEnable(true);
        pack.loadLevel(GameManager.instance.levelIndex,GameManager.instance.matrixIndex);
        pack.packLoadAnimation();
		
	}

	public void onCompleteHomeClick(Animator ani)
	{
		SoundManager.instance.SoundButton();
        pack.loadMap();
		// Sets the state to UNLOAD and the play style to MENU before hiding the given animator's
		// panel.
		GameManager.instance.stateType = StateType.UNLOAD;
		GameManager.instance.playStyle = PlayType.MENU;
		ani.SetBool("IsDisplayed", false);
	}

    /// <summary>
    /// Resumes the timer and swaps back to the play row; the Animator argument is not used.
    /// </summary>
    public void onCompleteReplayClick(Animator ani)
    {
		pack.pauseTimer = false;
		SoundManager.instance.SoundButton();
        aniFinish(false);
    }

	/// <summary>
	/// Acts only after aniFinish(true) has set LOADEDALL. If the next level index exists in the
	/// pack data, it loads in place; otherwise it returns to MenuScene. An interstitial is shown at
	/// most once per raised m_canShowInterstitial flag.
	/// </summary>
	public void onCompleteNextClick()
	{
		SoundManager.instance.SoundButton();
		if (GameManager.instance.stateType != StateType.LOADEDALL)
		{
			return;
		}
		clearStar();
		if (GameManager.instance.dataLevel[GameManager.instance.packName].ContainsKey(GameManager.instance.levelIndex + 1))
		{
			MapLevel data = GameManager.instance.dataLevel[GameManager.instance.packName][GameManager.instance.levelIndex + 1];
			pack.onNextMap(OnFinishAnimLevel);
            pack.loadLevel(data.level, data.matrix);
			aniFinish(false);
		}
        else
        {
			ADSManager.instance.HideBanner();
			ShowDialogLoading();
			Resources.UnloadUnusedAssets();
			SceneManager.LoadScene("MenuScene");
		}
		pack.pauseTimer = false;
		if (ADSManager.instance.m_canShowInterstitial)
        {
			ADSManager.instance.ShowInterstitiaAd();
			ADSManager.instance.m_canShowInterstitial = false;
        }
	}

    

    /// <summary>
    /// Sends the game back to the pack menu and hides every home-menu animator still showing.
    /// </summary>
    void goHome()
    {
        GameManager.instance.stateType = StateType.MENUPACK;
        GameManager.instance.playStyle = PlayType.MENU;
        GameManager.instance.resetParam();
        for (int i = 0; i < animatorHomeMenu.Length; i++)
        {
            if (animatorHomeMenu[i].GetBool("IsDisplayed") == true)
            {
                animatorHomeMenu[i].SetBool("IsDisplayed", false);
            }
        }
    }

    public void setTextComplete(string str)
    {
		// Appends a percent sign, so callers pass only the number.
		textComplete.GetComponent<Text>().text = str + "%";
    }

	public void setTextLevel(string str)
    {
		textLevel.text = str;
    }
	public void setTextPackName(string str)
	{
		txtPackName.text = str;
	}

	public void ShowStarInfoDialog()
    {
		ScreenManager.instance.screenType = ScreenManager.ScreenType.TUTORIAL_STARS;
		panelStarsInfo.SetActive(true);
		// circleCount + 3 is the move limit that aniFinish also checks before showing this dialog.
		panelStarsInfo.GetComponent<PanelInfoStar>().showStarsInfo(pack.move,pack.circleCount + 3);
	}

	/// <summary>
	/// Ratios above 0.7 count as wide: button size drops from 175 to 154, and the play row's Y
	/// drops from 375 to 307.5 (or 405 to 332.1). The completion row is placed at posDownY.
	/// </summary>
	private void SetDefaultButtonSize()
	{
		float ratio = (float)Screen.width / (float)Screen.height;
		bool isWide = ratio > 0.7f;

		List<GameObject> arrayBtnAll = new List<GameObject>() { SettingsButton, PreviousButton, NextButton, RetryButton, HintButton, NextCompleteButton, ShareButton, QuestionButton };
		List<GameObject> arrayBtnC1 = new List<GameObject>() { SettingsButton, PreviousButton, NextButton, RetryButton, HintButton};
		List<GameObject> arrayBtnC2 = new List<GameObject>() { NextCompleteButton, ShareButton, QuestionButton };

		float size = 175;
		float posY = posUpY;
		if (isWide)
		{
			size *= 0.88f;
			posY *= 0.82f;
		}

		foreach (GameObject objBtn in arrayBtnAll)
		{
			RectTransform btnRec = objBtn.GetComponent<RectTransform>();
			btnRec.sizeDelta = new Vector2(size,size);
		}


		foreach (GameObject objBtn in arrayBtnC1)
		{
			RectTransform btnRec = objBtn.GetComponent<RectTransform>();
			btnRec.anchoredPosition = new Vector2(btnRec.anchoredPosition.x, posY);
		}

		foreach (GameObject objBtn in arrayBtnC2)
		{
			RectTransform btnRec = objBtn.GetComponent<RectTransform>();
			btnRec.anchoredPosition = new Vector2(btnRec.anchoredPosition.x,posDownY);
		}
	}

	/// <summary>
	/// Uses fixed sizes and positions for the header and its three star boxes, found by child index
	/// under imageTop, so the prefab's child order must match these indices.
	/// </summary>
	public void alineUI()
    {
		int nhint = PlayerPrefs.GetInt("HINT", 5);
		checkResizeBtnHint(nhint);
		// Header
		RectTransform headerRec = imageTop.transform.GetChild(0).GetComponent<RectTransform>();
		headerRec.sizeDelta = new Vector2(506,143);
		headerRec.anchoredPosition = new Vector2(headerRec.anchoredPosition.x,60);

		RectTransform starBoxHeaderRec = headerRec.transform.GetChild(0).GetComponent<RectTransform>();
		starBoxHeaderRec.sizeDelta = new Vector2(153,143);
		starBoxHeaderRec.anchoredPosition = new Vector2(-175,0);

		RectTransform Star2Rec = headerRec.transform.GetChild(1).GetComponent<RectTransform>();
		Star2Rec.sizeDelta = new Vector2(153, 143);
		Star2Rec.anchoredPosition = new Vector2(0, 0);

		RectTransform Star3Rec = headerRec.transform.GetChild(2).GetComponent<RectTransform>();
		Star3Rec.sizeDelta = new Vector2(153, 143);
		Star3Rec.anchoredPosition = new Vector2(175, 0);

		RectTransform panelTitlePackRec = imageTop.transform.GetChild(1).GetComponent<RectTransform>();
		panelTitlePackRec.anchoredPosition = new Vector2(panelTitlePackRec.anchoredPosition.x,-76);

		imageTop.transform.GetChild(2).GetComponent<Image>().enabled = true;

		RectTransform textLevelRec = imageTop.transform.GetChild(3).GetComponent<RectTransform>();
		textLevelRec.anchoredPosition = new Vector2(textLevelRec.anchoredPosition.x, 75);

		RectTransform textLvClick = imageTop.transform.GetChild(4).GetComponent<RectTransform>();
		textLvClick.anchoredPosition = new Vector2(textLvClick.anchoredPosition.x, 75);


		SetDefaultButtonSize();

		RectTransform hintButtonRecHint = HintButton.GetComponent<RectTransform>();
		RectTransform textHintrec = hintButtonRecHint.transform.GetChild(0).GetComponent<RectTransform>();
		textHintrec.sizeDelta = new Vector2(90, 90);
		// Captured again after SetDefaultButtonSize moves the hint button, so the shake returns to
		// the laid-out position.
		oldButtonPos = HintButton.transform.localPosition;


		//local size Grid
		RectTransform gridRec = transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
		gridRec.sizeDelta = new Vector2(1536, 490);
	}

	/// <summary>
	/// Counts of 100 or more get a wider badge so three digits fit; below that, badge size and
	/// offset depend only on whether the screen ratio is above 0.7.
	/// </summary>
	public void checkResizeBtnHint(int hint)
	{
		float ratio = (float)Screen.width / (float)Screen.height;
		RectTransform hintButtonRecHint = HintButton.transform.GetChild(0).GetComponent<RectTransform>();
		RectTransform textHintRec = hintButtonRecHint.GetComponentInChildren<Text>().GetComponent<RectTransform>();
		if (hint >= 100)
        {
			hintButtonRecHint.sizeDelta = new Vector2(100, 90);
			if (ratio > 0.7f)
            {
				hintButtonRecHint.localPosition = new Vector2(80, 40);
			}
			else
            {
				hintButtonRecHint.localPosition = new Vector2(100, 50);
			}
			textHintRec.sizeDelta = new Vector2(91, 80);
			textHintRec.localPosition = new Vector2(-5, -9);
		}
		else
		{
			if (ratio > 0.7f)
			{
				hintButtonRecHint.sizeDelta = new Vector2(78, 73);
				hintButtonRecHint.localPosition = new Vector2(75, 40);
				textHintRec.sizeDelta = new Vector2(75.4f, 67.4f);
				textHintRec.localPosition = new Vector2(0, -7);
			}
			else
			{
				hintButtonRecHint.sizeDelta = new Vector2(90, 90);
				hintButtonRecHint.localPosition = new Vector2(100, 50);
				textHintRec.sizeDelta = new Vector2(75.4f, 67.4f);
				textHintRec.localPosition = new Vector2(0, -5);
			}

		}
	}

	/// <summary>
	/// Tweens only local Y over 0.2 seconds and keeps X; callers pass null when they need no
	/// completion callback.
	/// </summary>
	private void MoveToY(GameObject obj,float y,Action<AbstractGoTween> act)
    {
		Go.to(obj.transform,0.2f,new GoTweenConfig().localPosition(new Vector2(obj.transform.localPosition.x,y)))
			.setOnCompleteHandler(act);
	}

	/// <summary>
	/// UpY is posUpY, scaled by 0.82 on wide screens, minus 50. For example, 375 on a narrow screen
	/// gives 325, and on a wide screen 307.5 gives 257.5.
	/// </summary>
	public void aniFinish(bool finished)
    {
		float ratio = (float)Screen.width / (float)Screen.height;
		float UpY = posUpY;
		if (ratio > 0.7f)
        {
			UpY *= 0.82f;
        }
        UpY -=50;
		if (finished == true)
		{
			// On finish, the play row drops first and the state becomes LOADEDALL at once. The
			// completion row rises, and controls are re-enabled, only after the hint button's
			// tween completes.
			MoveToY(NextButton, posDownY, c => { });

			MoveToY(PreviousButton, posDownY, c => { });
			

			GameManager.instance.stateType = StateType.LOADEDALL;
			MoveToY(HintButton, posDownY, c =>
			{
				MoveToY(QuestionButton, UpY, null);
				MoveToY(ShareButton, UpY, null);
				MoveToY(NextCompleteButton, UpY, null);
				SetControlsButtonEnable(true);
				
			});
			// The star info dialog shows when moves exceed circleCount + 3 with the move tip still
			// on, or when plusForPefectMove is 0 with the 2x2 tip on. Each call turns off one
			// flag, with the 2x2 flag taking priority.
			if ((pack.move > pack.circleCount + 3 && PlayerPrefs.GetString("STARS_INFO_MOVE", "ON") == "ON") || (GameManager.instance.plusForPefectMove == 0 && PlayerPrefs.GetString("STARS_INFO_2X2", "ON") == "ON"))
			{
				ShowStarInfoDialog();
				if (GameManager.instance.plusForPefectMove == 0 && PlayerPrefs.GetString("STARS_INFO_2X2", "ON") == "ON")
				{
					PlayerPrefs.SetString("STARS_INFO_2X2", "OFF");
					PlayerPrefs.Save();
				}
				else
				{
					PlayerPrefs.SetString("STARS_INFO_MOVE", "OFF");
					PlayerPrefs.Save();
				}

			}
        }
        else
        {
			// The reverse swap: the completion row drops, and the play row rises once
			// NextCompleteButton's tween ends.
			MoveToY(QuestionButton, posDownY, null);
			MoveToY(ShareButton, posDownY, null);
			MoveToY(NextCompleteButton, posDownY, c =>
			{
				MoveToY(HintButton, UpY, null);
				MoveToY(NextButton, UpY, null);
				MoveToY(PreviousButton, UpY, null);
			});
		}
	}
    /// <summary>
    /// Previous is allowed only when the level before is recorded as finished and exists in the
    /// current pack's data.
    /// </summary>
    public bool CanGoPreviousLevel()
    {
        if (!isEnableNavigation ||
                GameManager.instance.stateType == StateType.COMPLETE ||
                GameManager.instance.stateType == StateType.TUTORIAL)
        {
            return false;
        }
        return isLevelFinished(GameManager.instance.levelIndex - 1) && GameManager.instance.dataLevel[GameManager.instance.packName].ContainsKey(GameManager.instance.levelIndex - 1);
    }

	/// <summary>
	/// Four named packs treat every level as finished. Other packs store a '-' separated list of
	/// finished level numbers under the pack name; "1-2-5" returns true for 2 and false for 3.
	/// Empty entries from an empty or leading '-' string are skipped.
	/// </summary>
	private bool isLevelFinished(int level)
    {
        if (GameManager.instance.packName == "Saigon"
             || GameManager.instance.packName == "Da Nang"
             || GameManager.instance.packName == "Kid"
             || GameManager.instance.packName == "Amsterdam")
        {
            return true;
        }
        string levelData = PlayerPrefs.GetString(GameManager.instance.packName, string.Empty);
        string[] levels = levelData.Split(new char[] { '-' });

        foreach (string entry in levels)
        {
            // int.Parse throws on any non-numeric entry in the stored list.
            if (entry != string.Empty && int.Parse(entry) == level)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Next requires the current level to be finished and a level at levelIndex + 1 in the pack
    /// data.
    /// </summary>
    public bool CanGoNextLevel()
    {
        if (!isEnableNavigation ||
                GameManager.instance.stateType == StateType.COMPLETE ||
                GameManager.instance.stateType == StateType.TUTORIAL)
        {
            return false;
        }
        return isLevelFinished(GameManager.instance.levelIndex) && GameManager.instance.dataLevel[GameManager.instance.packName].ContainsKey(GameManager.instance.levelIndex + 1);
    }

	/// <summary>
	/// Handed to pack.onNextMap and onPrevMap so navigation re-enables only after the map
	/// transition ends.
	/// </summary>
	private void OnFinishAnimLevel()
    {
		SetControlsButtonEnable(true);
    }
    public void GoNextLevel()
    {
        SoundManager.instance.SoundButton();
        if (!CanGoNextLevel())
        {
			return;
        }
        // Navigation is locked before loading so repeated taps cannot start a second transition;
        // OnFinishAnimLevel unlocks it.
        isEnableNavigation = false;
        LinePrefab.instans.resetAll();
        fillPrefab.instans.resetAll();
        ObjectManager.instance.removeCircle();
        MapLevel data = GameManager.instance.dataLevel[GameManager.instance.packName][GameManager.instance.levelIndex + 1];
		pack.onNextMap(OnFinishAnimLevel);
		pack.loadLevel(data.level, data.matrix);
        aniFinish(false);
        pack.pauseTimer = false;
        pack.Timer = 0;
    }

    public void GoPrevLevel()
    {
        SoundManager.instance.SoundButton();
        if (!CanGoPreviousLevel())
        {
			return;
        }
        // Same sequence as GoNextLevel aimed at levelIndex - 1, and this path also removes the
        // grid before loading.
        isEnableNavigation = false;
        LinePrefab.instans.resetAll();
        fillPrefab.instans.resetAll();
        ObjectManager.instance.removeGrid();
        ObjectManager.instance.removeCircle();
        MapLevel data = GameManager.instance.dataLevel[GameManager.instance.packName][GameManager.instance.levelIndex - 1];
		pack.onPrevMap(OnFinishAnimLevel);
		pack.loadLevel(data.level, data.matrix);
        aniFinish(false);
        pack.pauseTimer = false;
        pack.Timer = 0;
    }

    public void OnClickPackName()
    {
        if (GameManager.instance.stateType == StateType.TUTORIAL || GameManager.instance.stateType == StateType.COMPLETE)
        {
			return;
        }
        // Sets the PACK play style and then leaves through the normal exit path, which loads
        // MenuScene in single-player.
        GameManager.instance.playStyle = PlayType.PACK;
		onExitInGame();
	}

    public void OnClickLevelName()
    {
        if (GameManager.instance.stateType == StateType.TUTORIAL || GameManager.instance.stateType == StateType.COMPLETE)
        {
			return;
        }
        // Records the level-choice screen before exiting, so the exit path leads there.
        ScreenManager.instance.screenType = ScreenManager.ScreenType.CHOOSELEVELMENU;
        onExitInGame();
    }

	public void OnClickOption()
	{
		SoundManager.instance.SoundButton();
		if (GameManager.instance.stateType == StateType.TUTORIAL || GameManager.instance.stateType == StateType.COMPLETE)
		{
			return;
		}
		
		// In multiplayer, the settings button carries the surrender sprite and opens the quit
		// dialog instead of the pause screen.
		if (GameManager.instance.playMode == PlayMode.MULTIPLAY)
        {
			onExitInGame();
			return;
        }
        else
        {
			pack.pauseTimer = true;
			// The pause panel starts at scale 0 and pops to full size over 0.15 seconds. It is
			// registered in preScreen with the timer and game both paused.
			GameObject obj = (GameObject)Instantiate(Resources.Load("Dialog/PauseScreen"));
			obj.transform.SetParent(InstantiateParent.transform, false);
			Transform uiPanel = obj.transform.GetChild(0);
			uiPanel.localScale = Vector2.zero;
			Go.to(uiPanel, 0.15f, new GoTweenConfig().scale(1f));
			InAppManager.instance.setObjPausetting(obj.GetComponent<PauseSettings>());
			ScreenManager.instance.preScreen.Add(obj);
			ScreenManager.instance.screenType = ScreenManager.ScreenType.PAUSEGAME;
			pack.pauseGame = true;
		}

	}

	public void ShowDialogLoading()
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogLoading"));
		// Parented to this object's transform rather than InstantiateParent.
		obj.transform.SetParent(transform, false);
	}

}
