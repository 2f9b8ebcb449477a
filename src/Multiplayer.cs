/*
 * Drives the multiplayer lobby scene: it lists the player's open matches, history and leaderboard,
 * starts or resumes matches on the wheel screen, and hands off to the in-game scene. Remote work
 * goes through Parse queries and cloud functions whose continuations run off Unity's main thread,
 * so they only set fields or queue UI work through DoOnMainThread. Update runs a small load state
 * machine over firstLoad, loaded, received and the shared timerLoading watchdog: Refresh or the
 * wait coroutine arms it, GetPlayingMatches fills the shared match list, and Update then closes
 * the loading dialog and counts used slots. Most shared state lives on MultiplayerManager.instance
 * (player, enemy, current match and round, level lists), which Start and the replay methods read
 * and reset.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Parse;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class Multiplayer : MonoBehaviour {

	/// <summary>
	/// Singleton reference; Awake keeps the first instance and destroys any later copy of this
	/// object.
	/// </summary>
	public static Multiplayer instance = null;

    /// <summary>
    /// Which lobby tab is active; async callbacks check it so results that arrive after a tab
    /// switch are not drawn.
    /// </summary>
    public ToggleScreenMulti toggleScreenMulti;

	public GameObject leaderboardUI;

	public GameObject menuMultiplayer;

	public GameObject spineWheel;

	public GameObject scrollView;

	public GameObject prefabUser;

	public GameObject prefabHistory;

	public GameObject userAvatar;

	public Text userName;

	public GameObject scrollRect;

	public Sprite[] spriteLogFB;

    public GameObject toggle;

    public GameObject gameResultPanel;

    public GameObject wheelObject;

    private GameObject DialogLoading = null;
	/// <summary>
	/// Opponent ids of the listed matches, rebuilt on each ShowMatchesList.
	/// </summary>
	private List<string> playingIds;

	/// <summary>
	/// Set on a worker thread once GetPlayingMatches has stored its results; Update polls it
	/// together with loaded.
	/// </summary>
	private bool received;

    /// <summary>
    /// Number of listed matches, counted by CalculateSlot; stays -1 until the first list load
    /// finishes, so FindMatch's slot check does not stop a search before then unless slot is below
    /// -1.
    /// </summary>
    private int usingSlot = -1;

	/// <summary>
	/// Makes the post-load step in Update run once per Refresh cycle.
	/// </summary>
	private bool ShowOnTimes;

	/// <summary>
	/// Set by wait or Refresh; until then Update does not start the match query.
	/// </summary>
	private bool firstLoad = false;

	/// <summary>
	/// Set when Update has issued GetPlayingMatches, so it is issued once per cycle.
	/// </summary>
	private bool loaded = false;

	/// <summary>
	/// While true, Update adds frame time to timerLoading; while false, Update zeroes it every
	/// frame.
	/// </summary>
	private bool startTimerLoading = false;

	private Color newRed = new Color(0.85882354f, 0.50980395f, 0.42745098f);

    private Color newBlue = new Color(0.48235294f, 0.78431374f, 0.70980394f);

    /// <summary>
    /// Seconds spent loading; reaching Const.MULTIPLAYER_TIMEOUT makes Update show the connection
    /// error.
    /// </summary>
    private float timerLoading = 0.0f;

    /// <summary>
    /// True while a wheel screen is open; it stops push-driven refreshes and timeout dialogs in
    /// Update.
    /// </summary>
    private bool isWheel = false;

    /// <summary>
    /// Keeps one lobby controller: a second copy destroys itself at once and returns before
    /// replacing instance.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate (gameObject);
            return;
        }
        instance = this;
    }

	/// <summary>
	/// Callback for CheckConnectionToParse when no user is known: asks for a name, then closes the
	/// loading dialog.
	/// </summary>
	void OnConnectToParseSuccess(){
		
		ShowPopupEnterName ();

		DestroyDialogLoading ();
	}
		
	/// <summary>
	/// Forces the watchdog to expire so Update shows the connection error on the next frame.
	/// </summary>
	void OnConnectToParseFailed(){
		TimedOut ();
	}

	/// <summary>
	/// Picks the entry path from login state and MultiplayerManager.rePlay: new users go to the
	/// connection check, a normal visit loads the match list, and a return from a played round
	/// resumes at the wheel, the end-of-match result or the list.
	/// </summary>
	void Start () {

		toggleScreenMulti = ToggleScreenMulti.GAMES;

		AlignUI ();

		GameManager.instance.resetGamePrefab ();

        SoundManager.instance.PlayBGMusic(SoundManager.instance.citylines_bgm_multiplayer);

        GameManager.instance.stateType = StateType.MULTIPLAYER;

        playingIds = new List<string>();

        timerLoading = 0f;

        ADSManager.instance.ShowBanner();

        // No Facebook session and no saved USERNAME means there is no account to load yet.
        if (Facebook.Unity.FB.IsLoggedIn == false && PlayerPrefs.GetString("USERNAME",string.Empty) == string.Empty) {

			ShowDialogLoading ();

			MultiplayerManager.instance.CheckConnectionToParse (OnConnectToParseSuccess, OnConnectToParseFailed);

		} else {

			// A player who signed in on an earlier run is signed in again from the device's saved session.
			if (MultiplayerManager.instance.player == null && ParseUser.CurrentUser != null) {
				MultiplayerManager.instance.player = ParseUser.CurrentUser;
				MultiplayerManager.instance.fetchProComp = true;
			}

			// Not replaying: do a normal list load and arm the
			// watchdog after a one-second delay.
			if(MultiplayerManager.instance.rePlay == REPLAY.NO){

				ShowDialogLoading ();

				MultiplayerManager.instance.refresh ();

				loaded = false;

				StartCoroutine(wait(1f));
			}

			if (MultiplayerManager.instance.rePlay == REPLAY.YES) {

				// Coming back from the first turn of a match no opponent has played yet: the list
				// is reloaded instead of opening the wheel.
				if(MultiplayerManager.instance.currentRoundData.Get<int>("Turn") == 1 &&
					MultiplayerManager.instance.enemyData.Count == 0){

					ShowDialogLoading ();

					MultiplayerManager.instance.refresh ();

					loaded = false;

					StartCoroutine(wait(1f));
				}
				else
				{
					// Other returns drop the round that was just played; the next screen fetches
					// fresh data.
					startTimerLoading = false;

					MultiplayerManager.instance.playerData = null;

					MultiplayerManager.instance.enemyData = null;

					MultiplayerManager.instance.currentRoundData = null;

					MultiplayerManager.instance.numCompletePack = 0;

					// A finished match shows its result; one whose currentRound equals the round
					// count reloads the list; any other match fetches its current round and
					// reopens the wheel.
					if(MultiplayerManager.instance.currentMatchData.Get<string>("status") == Status.COMPLETE.ToString()){
						ShowEndMatchResult();
					}
					else if(MultiplayerManager.instance.currentMatchData.Get<string>("currentRound") == Const.MULTIPLAYER_NUMROUNDS.ToString())
					{
						Refresh();
					}
					else{

						ShowDialogLoading();

						ParseObject currentMatchData = MultiplayerManager.instance.currentMatchData;

						var request = new Dictionary<string, object> {
							{"matchId", currentMatchData.Get<string>("userDataId")},
							{"currentRound",currentMatchData.Get<string>("currentRound")},
							{"playerId",currentMatchData.Get<string>("playerID")},
							{"opponentId",currentMatchData.Get<string>("enemyID")}
						};

						ParseUser enemy = new ParseUser();

						string currentUser = MultiplayerManager.instance.player.Get<string>("userId");

						string playerID = currentMatchData.Get<string>("playerID");

						// The opponent is whichever side of the match the signed-in user is not; a
						// local ParseUser carries only the id and name the wheel shows.
						if (currentUser == playerID) {

							enemy["userId"] = MultiplayerManager.instance.currentMatchData.Get<string>("enemyID");
							enemy["displayName"] = MultiplayerManager.instance.currentMatchData.Get<string>("enemyName");
							enemy.Username = MultiplayerManager.instance.currentMatchData.Get<string>("enemyName");
							
						} else {

							enemy["userId"] = MultiplayerManager.instance.currentMatchData.Get<string>("playerID");
							enemy["displayName"] = MultiplayerManager.instance.currentMatchData.Get<string>("playerName");
							enemy.Username = MultiplayerManager.instance.currentMatchData.Get<string>("playerName");

						}

						MultiplayerManager.instance.enemy = enemy;

						// Runs on a worker thread; a failed call leaves the loading dialog up
						// until the watchdog expires.
						ParseCloud.CallFunctionAsync<ParseObject>("GetCurrentRound", request).ContinueWith(t1 => {

							if (!t1.IsFaulted && !t1.IsCanceled)
							{
								ParseObject roundData = t1.Result;


								MultiplayerManager.instance.currentRoundData = roundData;

								MultiplayerManager.instance.playerData = roundData.Get<List<object>>("playerData");

								MultiplayerManager.instance.enemyData = roundData.Get<List<object>>("opponentData");

								// Wheel UI changes must run on the main thread.
								DoOnMainThread.instans.QueueOnMainThread(() => {

									ShowWheelForPlayerToSpin();
								});


							}


						});
					}
				}
			}
				
		}

	}

	/// <summary>
	/// Switches the Games toggle on; Unity's Toggle fires its value-changed listeners only when the
	/// value changes.
	/// </summary>
	public void RefreshToGame()
	{
        toggle.GetComponent<Toggle>().isOn = true;
    }

	void AlignUI()
	{
		MenuMultiplayerController menuMultiplayerController = menuMultiplayer.GetComponent<MenuMultiplayerController> ();
		menuMultiplayerController.AlignUI();
	}

	/// <summary>
	/// Fills the header with the signed-in user's display name and avatar and starts the score
	/// fetch; does nothing while no user with an ObjectId exists.
	/// </summary>
	void LoadUserInfo(){

		if (ParseUser.CurrentUser != null && ParseUser.CurrentUser.ObjectId != null) {
			userName.text = ParseUser.CurrentUser.Get<string>("displayName");
			StartCoroutine(Leaderboard.instance.DownloadAvatar(ParseUser.CurrentUser.Get<string>("userId"),userAvatar.transform));
            GetScore(ParseUser.CurrentUser.Get<string>("userId"));
        }
    }

    /// <summary>
    /// Sets the watchdog straight to its limit instead of waiting; the value survives only while
    /// startTimerLoading is true, because Update zeroes it otherwise before checking.
    /// </summary>
    public void TimedOut() {
		timerLoading = Const.MULTIPLAYER_TIMEOUT;

        MyDebug.LogI("Force time out!");
    }

	// Update is called once per frame
	void Update () {

		if (startTimerLoading) {
			timerLoading += Time.deltaTime;
		} else {
			timerLoading = 0;
		}

		// A push only refreshes the list while the lobby is shown and no wheel is open; the flag
		// is cleared either way.
		if (MultiplayerManager.instance.receivedPush) {
			MultiplayerManager.instance.receivedPush = false;
			if (GameManager.instance.stateType == StateType.MULTIPLAYER && !isWheel) {
				Refresh ();
			}
		}

		// Waits for the manager's fetchProComp as well as this script's flags, so the query never
		// runs before that flag is set.
		if (firstLoad && !loaded && !received && MultiplayerManager.instance.fetchProComp) {

			loaded = true;

			ShowDialogLoading ();

			GetPlayingMatches ();
		}

		// Both flags true means the match list arrived; ShowOnTimes makes the close-and-count step
		// run once.
		if (loaded && received) {

			if (!ShowOnTimes) {

				ShowOnTimes = true;

				DestroyDialogLoading ();

				CalculateSlot ();
			}

		} else if (timerLoading >= Const.MULTIPLAYER_TIMEOUT) {

            // A timeout while a wheel is open is ignored and the timer keeps its value.
            if (isWheel) return;

            timerLoading = 0f;

			startTimerLoading = false;

            MyDebug.LogI("Time out!");

            GameObject[] slotsMultiplayer = GameObject.FindGameObjectsWithTag("Slot");
			// With no match rows on screen the error dialog leads back to the main menu; with rows
			// present it only informs and the lobby stays usable.
			if (slotsMultiplayer.Length == 0) {

				DestroyDialogLoading ();

				GameObject dialog = (GameObject)Instantiate (Resources.Load ("Dialog/UIDialogOK"));
				dialog.transform.SetParent(gameObject.transform, false);
				dialog.GetComponent<UIDialogOK> ().text.text = "Connection error! Please try again later.";
				dialog.GetComponent<UIDialogOK> ().Act = () => {
					GameManager.instance.playStyle = PlayType.MENU;
					BackKey ();
				};
			} else {

				DestroyDialogLoading ();

				GameObject dialog = (GameObject)Instantiate (Resources.Load ("Dialog/UIDialogOK"));
				dialog.transform.SetParent(gameObject.transform, false);
				dialog.GetComponent<UIDialogOK> ().text.text = "Connection error! Please try again later.";
			}
		}
	}

	/// <summary>
	/// Starts a random match through the CreateRandomMatch cloud function, then loads its current
	/// round and opens the wheel for the creator or the joined-match screen for a joiner.
	/// </summary>
	public void FindMatch() {
		
		ShowDialogLoading ();

		SoundManager.instance.SoundButton();
        
        leaderboardUI.SetActive(false);

       // All slots in use: the purchase offer replaces the search.
       if(usingSlot >= MultiplayerManager.instance.slot)
        {
			DestroyDialogLoading ();
            ShowPopupBuySlot();
        }
        else
        {
            string currentUser = MultiplayerManager.instance.player.Get<string>("userId");

			string currentUserName = MultiplayerManager.instance.player.Get<string>("displayName");

			var request = new Dictionary<string, object> {
				{"userId", currentUser},
				{"userName", currentUserName}
			};

			ParseCloud.CallFunctionAsync<ParseObject>("CreateRandomMatch", request).ContinueWith(t => {

				if (!t.IsFaulted && !t.IsCanceled)
				{
					ParseObject match = t.Result;


					MultiplayerManager.instance.currentMatchData = match;

					// The same dictionary is reused to ask GetCurrentRound for the match that came
					// back.
					request.Clear ();

					request.Add("matchId",match.Get<string>("userDataId"));
					request.Add("currentRound",match.Get<string>("currentRound"));
					request.Add("playerId",match.Get<string>("playerID"));
					request.Add("opponentId",match.Get<string>("enemyID"));

					// The current user is not the creator, so they joined someone else's match and
					// the creator is the opponent.
					if (match.Get<string>("playerID") != currentUser) {

						ParseUser enemy = new ParseUser();

						enemy["userId"] = MultiplayerManager.instance.currentMatchData.Get<string>("playerID");
						enemy["displayName"] = MultiplayerManager.instance.currentMatchData.Get<string>("playerName");
						enemy.Username = MultiplayerManager.instance.currentMatchData.Get<string>("playerName");

						MultiplayerManager.instance.enemy = enemy;

					}else if(MultiplayerManager.instance.currentMatchData.Get<string>("status") == Status.PLAYING.ToString()){
						ParseUser enemy = new ParseUser ();
						enemy ["userId"] = MultiplayerManager.instance.currentMatchData.Get<string> ("enemyID");
						enemy ["displayName"] = MultiplayerManager.instance.currentMatchData.Get<string> ("enemyName");
						enemy.Username = MultiplayerManager.instance.currentMatchData.Get<string> ("enemyName");

						MultiplayerManager.instance.enemy = enemy;
					}

					ParseCloud.CallFunctionAsync<ParseObject>("GetCurrentRound", request).ContinueWith(t1 => {

						if (!t1.IsFaulted && !t1.IsCanceled)
						{
							ParseObject roundData = t1.Result;


							MultiplayerManager.instance.currentRoundData = roundData;

							MultiplayerManager.instance.playerData = roundData.Get<List<object>>("playerData");

							MultiplayerManager.instance.enemyData = roundData.Get<List<object>>("opponentData");

							// The creator spins for a new round; a joiner first replays the levels
							// the creator already played.
							if (match.Get<string>("playerID") == currentUser) {

								MultiplayerManager.instance.isNewMatch = true;

								DoOnMainThread.instans.QueueOnMainThread(() => {
									
									ShowWheelForPlayerToSpin();
								});

							} else {

								DoOnMainThread.instans.QueueOnMainThread(() => {

									ShowWheelScreenAfterFoundCreatedMatch(roundData.Get<List<object>>("playerData"));
								});
							}
								
						}
						else
						{
							// Any failure in either call ends in the timeout dialog through the
							// forced watchdog.
							TimedOut();
						}


					});
				}
				else
				{
					TimedOut();
				}


			});
        }
	}

	public void ShowLeaderBoard()
    {
		leaderboardUI.SetActive (true);
		Leaderboard.instance.InitLeaderboard ();
	}

	/// <summary>
	/// Opens the wheel so the local player can spin; a new match shows a waiting state instead of
	/// the opponent's details.
	/// </summary>
	public void ShowWheelForPlayerToSpin()
	{

        MyDebug.LogI("ShowWheelForPlayerToSpin");

		DestroyDialogLoading ();

		startTimerLoading = false;

        isWheel = true;

        menuMultiplayer.SetActive(false);

        spineWheel.SetActive(true);

        wheelObject.SetActive(true);

        gameResultPanel.SetActive(false);

        Wheel wheelScript = spineWheel.GetComponent<Wheel>();

        if (MultiplayerManager.instance.isNewMatch) {

			wheelScript.SetWaitForOpponentInfo ();

		} else {

			wheelScript.SetPlayersInfo ();
		}

        wheelScript.SetRoundsInfo();

		wheelScript.SetWelcomeToRound ();
	}
		
	/// <summary>
	/// Reopens the wheel after a round with the opponent's last result and a Play button instead of
	/// spinning, and shows the previous round's end dialog when there is one.
	/// </summary>
	public void ShowWheelScreenAndDisplayLastPack(){

        MyDebug.LogI("ShowWheelScreenAndDisplayLastPack");

        startTimerLoading = false;

        isWheel = true;

        menuMultiplayer.SetActive(false);

		spineWheel.SetActive(true);

        wheelObject.SetActive(true);

        gameResultPanel.SetActive(false);

        Wheel wheelScript = spineWheel.GetComponent<Wheel>();

		wheelScript.SetPlayersInfo ();
	
		// With no levels played by either side, Play starts the round's pack fresh; otherwise
		// ReplayRound replays the levels already chosen.
		if(MultiplayerManager.instance.playerData.Count == 0 &&
			MultiplayerManager.instance.enemyData.Count == 0){

			wheelScript.ActRePlay = () => {

				wheelScript.StartGameWithPack(wheelScript.GetPackIndexFromPackName(MultiplayerManager.instance.currentRoundData.Get<string>("packName")));

			};

		}else{

			wheelScript.ActRePlay = () => { ReplayRound();};

		}

		wheelScript.SetOpponentLastResultInfo (MultiplayerManager.instance.currentRoundData);

		wheelScript.buttonPlay.SetActive (true);
		wheelScript.buttonBuyHints.SetActive (true);
		wheelScript.buttonHints.SetActive (true);

		wheelScript.EnableSpin (false);
		wheelScript.DisplayHintsNumber (false,MultiplayerManager.instance.currentRoundData.Get<bool>("hasBanHint"));
		wheelScript.SetRoundsInfo ();

		ParseObject currentMatchData = MultiplayerManager.instance.currentMatchData;

		// Round numbers are stored as strings: for currentRound "3" the request asks for round
		// "2", the one just ended; round 1 has no previous round and skips this.
		if (int.Parse(currentMatchData.Get<string> ("currentRound")) > 1) {

			var request = new Dictionary<string, object> {
				{"matchId", currentMatchData.Get<string>("userDataId")},
				{"currentRound",(int.Parse(currentMatchData.Get<string>("currentRound"))-1).ToString()},
				{"playerId",currentMatchData.Get<string>("playerID")},
				{"opponentId",currentMatchData.Get<string>("enemyID")}
			};


			ShowDialogLoading ();

			ParseCloud.CallFunctionAsync<ParseObject>("GetCurrentRound", request).ContinueWith(t1 => {

				if (!t1.IsFaulted && !t1.IsCanceled) {
					ParseObject roundData = t1.Result;
					DoOnMainThread.instans.QueueOnMainThread (() => {
						DestroyDialogLoading ();
						ShowDialogEndRound (roundData);
					});

				}


			});
		}
	}

	/// <summary>
	/// Builds the end-of-round dialog from a round record, showing both times from the local
	/// player's side and the points won.
	/// </summary>
	public void ShowDialogEndRound (ParseObject currentRoundData)
	{
        MyDebug.LogI("ShowDialogEndRound");
        GameObject dialog = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogEndRound_2"));
		dialog.transform.SetParent(gameObject.transform, false);

		float timePlayer = currentRoundData.Get<float>("timeCompPlayer");

		float timeOpponent = currentRoundData.Get<float>("timeCompOpponent");

		int round = int.Parse(currentRoundData.Get<string> ("Turn"));

		UIDialogEndRound uiDialogEndRound = dialog.GetComponent<UIDialogEndRound>();

		uiDialogEndRound.SetRound (round);

		// When both times have the same whole seconds they are cut to two decimals so the shown
		// difference is visible: 12.3456 becomes FloorToInt(1234.56)/100 = 12.34.
		if((int)timePlayer == (int)timeOpponent){
			
			timePlayer = (Mathf.FloorToInt(timePlayer*100f)/100f);
			timeOpponent = (Mathf.FloorToInt(timeOpponent*100f)/100f);
		}

		// The record stores times by its "player" field; when the local user is the other side the
		// two values swap.
		if (currentRoundData.Get<string>("player") == MultiplayerManager.instance.player.Get<string>("userId")) {

			uiDialogEndRound.SetTimePlayer (timePlayer);

			uiDialogEndRound.SetTimeOpponent (timeOpponent);

		} else {

			uiDialogEndRound.SetTimePlayer (timeOpponent);

			uiDialogEndRound.SetTimeOpponent (timePlayer);
		}


		if (currentRoundData.Get<string> ("winner") == MultiplayerManager.instance.player.Get<string>("userId")) {

			uiDialogEndRound.SetTitleWin(currentRoundData.Get<string> ("packName"));

			// Round numbers are 1-based, so round 1 reads ROUND_SCORES[0].
			uiDialogEndRound.SetPointsGain(Const.ROUND_SCORES[round-1]);

			AchievementManager.instance.RegisterEvent(AchievementType.TOTAL_WON_ROUNDS, GameManager.instance.matrixIndex);

		} else if (currentRoundData.Get<string> ("winner") == MultiplayerManager.instance.enemy.Get<string>("userId")) {

			uiDialogEndRound.SetTitleLost(currentRoundData.Get<string> ("packName"));

			uiDialogEndRound.SetPointsGain(0);

		} else {
			uiDialogEndRound.SetTitleDraw(currentRoundData.Get<string> ("packName"));

			uiDialogEndRound.SetPointsGain(0);
		}

		uiDialogEndRound.Act = () => {
			Destroy(dialog);
		};
		
	}

	/// <summary>
	/// Stores the user's leaderboard score on the manager, or -1 when the query fails or is
	/// cancelled.
	/// </summary>
	void GetScore(string id){

		ParseQuery<ParseObject> query = ParseObject.GetQuery("Leaderboard").WhereEqualTo("userId",id);

		query.FirstAsync().ContinueWith(t => {
			if (t.IsFaulted || t.IsCanceled) {
				MyDebug.LogE("Error get score");

				MultiplayerManager.instance.playerScore = -1;
			} else {

				MultiplayerManager.instance.playerScore = t.Result.Get<int>("score");

			}
		});

	}

	/// <summary>
	/// Same query as GetScore but reports through callBack, with 0 on failure; callBack runs on the
	/// task's thread, not the main thread.
	/// </summary>
	public void GetLeaderboardScore(string id, Action<int> callBack){

		ParseQuery<ParseObject> query = ParseObject.GetQuery("Leaderboard").WhereEqualTo("userId",id);

		query.FirstAsync().ContinueWith(t => {
			if (t.IsFaulted || t.IsCanceled) {
				
				callBack(0);

			} else {

				callBack(t.Result.Get<int>("score"));

			}
		});

	}

	/// <summary>
	/// Clears the list and loads the player's history records, newest first.
	/// </summary>
	public void getHistory()
	{

		ShowDialogLoading ();

		scrollView.GetComponent<SlotController>().Clear();

		var query = new ParseQuery<ParseObject>("History").WhereEqualTo ("playerId", MultiplayerManager.instance.player.Get<string>("userId")).OrderByDescending ("createdAt");

		query.FindAsync ().ContinueWith (t => {

			if (t.IsFaulted || t.IsCanceled) {

				MyDebug.LogE ("Error get history Data");

				TimedOut();

			} else {

				List<ParseObject> datas = new List<ParseObject>();

				foreach(ParseObject data in t.Result)
				{
					datas.Add(data);
				}

				// Rows are built only if the History tab is still active and at least one record
				// came back; otherwise only the loading dialog closes.
				if(toggleScreenMulti == ToggleScreenMulti.HISTORY && datas.Count > 0)
				{
					DoOnMainThread.instans.QueueOnMainThread(() => {
						StartCoroutine (ShowHistory (datas));
					});
				}
				else
				{
					DoOnMainThread.instans.QueueOnMainThread(() => {
						DestroyDialogLoading();
					});
				}
		
			}
		});
	}


	/// <summary>
	/// Coroutine that adds one history row per step and closes the loading dialog at the end.
	/// </summary>
	IEnumerator ShowHistory(List<ParseObject> listHistory)
	{
		int count = listHistory.Count;
		// Records past maxNumHistory are deleted on the server and not shown: with 25 records and
		// a limit of 20, indices 20 to 24 are deleted and count drops to 20.
		if (count > MultiplayerManager.instance.maxNumHistory) {

			for (int i = MultiplayerManager.instance.maxNumHistory; i< listHistory.Count; i++) {
				listHistory [i].DeleteAsync ();

				count -- ;
			}

		} else {
			count = listHistory.Count;
		}

		for (int i = 0; i < count; i++) {

			// Yielding between rows spreads the row creation over frames.
			yield return new WaitForSeconds (0f);

			GameObject gameObj = Instantiate (prefabHistory);
			
			try
			{
				User userScript = gameObj.GetComponent<User>();

				scrollView.GetComponent<SlotController>().AddItem (gameObj.transform);
				
				StartCoroutine (Leaderboard.instance.DownloadAvatar (listHistory [i].Get<string>("opponentId"), userScript.userAvatar));

				userScript.displayName.text = MyUtils.CutText(listHistory [i].Get<string>("opponentName").ToString(),Const.PLAYERNAME_CHARACTERS_LIMIT);
				
				userScript.enClick = false;

				userScript.turnTxt.text = "Round " + listHistory [i].Get<string>("round") + "/" + Const.MULTIPLAYER_NUMROUNDS;

				string vs = listHistory [i].Get<int>("numWon") + " : " + listHistory [i].Get<int>("numLost");

				if (listHistory [i].Get<string>("status") == Status.COMPLETE.ToString()) {
					// A winner stored as the text "null" is shown as a draw.
					if (listHistory [i].Get<string>("winner").ToString () == "null") {
						userScript.SetDraw (vs);
					} else if (listHistory [i].Get<string>("winner").ToString () == MultiplayerManager.instance.player.Get<string>("userId")) {
						userScript.SetWin (vs);
					} else {
						userScript.SetLose (vs);
					}
				} else {
					userScript.SetExpire ();
				}
			}catch(Exception e)
			{
				Destroy(gameObj);

				MyDebug.LogE (e.ToString ());
			}

		}

		DestroyDialogLoading ();
	}
		

	/// <summary>
	/// Loads every match to list in one OR query: unfinished matches the user created, PLAYING
	/// matches the user joined, and finished matches where the user holds playTurn and
	/// hasSeenResult is not true.
	/// </summary>
	public void GetPlayingMatches(){

		string currentUser = MultiplayerManager.instance.player.Get<string> ("userId");


		var createdMatches = new ParseQuery<ParseObject>("UserData").WhereEqualTo("playerID",currentUser).WhereNotEqualTo("status",Status.COMPLETE.ToString());

		var joinedMatches = new ParseQuery<ParseObject>("UserData").WhereEqualTo("enemyID",currentUser).WhereEqualTo("status",Status.PLAYING.ToString());

		var unseenResults = new ParseQuery<ParseObject>("UserData").WhereEqualTo("playTurn",currentUser).WhereEqualTo("status",Status.COMPLETE.ToString()).WhereNotEqualTo("hasSeenResult",true);


		var allQueries = ParseQuery<ParseObject>.Or(createdMatches, joinedMatches, unseenResults);

		allQueries.FindAsync().ContinueWith(t =>
		{

			if(t.IsFaulted || t.IsCanceled)
			{
				TimedOut();

			} else {

				DoOnMainThread.instans.QueueOnMainThread (() => {
					DestroyDialogLoading ();
				});
					
		
				// The shared list is cleared and refilled here on a worker thread, before received
				// is set.
				MultiplayerManager.instance.PlayingMacthes.Clear();

				foreach (ParseObject obj in t.Result) {
					var status = obj.Get<string> ("status");
					// Only OPEN, PLAYING, NEW and COMPLETE matches are kept; any other status is
					// dropped.
					if (status == Status.OPEN.ToString () || status == Status.PLAYING.ToString () || status == Status.NEW.ToString () || status == Status.COMPLETE.ToString ()) {
						MultiplayerManager.instance.PlayingMacthes.Add (obj);
					}
				}

				received = true;


				DoOnMainThread.instans.QueueOnMainThread (() => {
					ShowMatchesList ();
				});

			}
		});

	}

	/// <summary>
	/// Rebuilds the Games tab rows from the shared list, splitting matches by whether playTurn is
	/// the local user; it does nothing on other tabs.
	/// </summary>
	private void ShowMatchesList()
	{
		if (toggleScreenMulti == ToggleScreenMulti.GAMES) {
			// Old rows carry the "Slot" tag and are destroyed before new rows are added.
			GameObject[] slotsMultiplayer = GameObject.FindGameObjectsWithTag ("Slot");
			for (int i = 0; i < slotsMultiplayer.Length; i++) {
				Destroy (slotsMultiplayer [i]);
			}

			List<ParseObject> yourTurn = new List<ParseObject> ();
			List<ParseObject> waiting = new List<ParseObject> ();

			playingIds.Clear ();

			foreach (ParseObject p in MultiplayerManager.instance.PlayingMacthes) {

				if ((p ["playTurn"]).ToString () == MultiplayerManager.instance.player.Get<string>("userId")) {

					yourTurn.Add (p);

				} else {

					waiting.Add (p);
				}
			}

			ShowYourTurn (yourTurn);

			ShowWaiting (waiting);
		}
	}

	/// <summary>
	/// Adds a clickable row for each match waiting on the local player, with time left, score ratio
	/// and opponent avatar.
	/// </summary>
	private void ShowYourTurn(List<ParseObject> matches){

		foreach (ParseObject p in matches) {

			TimeZone localZone = TimeZone.CurrentTimeZone;
			TimeSpan nowOffset = localZone.GetUtcOffset(DateTime.Now);

			// Subtracting the local UTC offset turns local time into UTC to match CreatedAt; a
			// match created 3600 seconds ago shows MATCH_TIMEOUT minus 3600 seconds left.
			TimeSpan time = (DateTime.Now-nowOffset) - (DateTime)p.CreatedAt;

			GameObject row = Instantiate (prefabUser);

			User userScript = row.GetComponent<User> ();

			scrollView.GetComponent<SlotController>().AddItem (row.transform);

			userScript.matchData = p;

			userScript.turnTxt.text = "Round "+p.Get<string>("currentRound") + "/" + Const.MULTIPLAYER_NUMROUNDS;

			userScript.SetTimeLeft (Const.MATCH_TIMEOUT - (float)time.TotalSeconds);

			userScript.enClick = true;

			userScript.status.text = "YOUR TURN";


			userScript.statusImage.color = newBlue;

			userScript.displayName.color = newBlue;
				
			// The opponent and ratio are read from whichever side the local user is not, with the
			// user's own score first.
			if (p.Get<string>("playerID") == MultiplayerManager.instance.player.Get<string>("userId")) {

				playingIds.Add (p.Get<string>("enemyID"));

				userScript.enemyId = p.Get<string>("enemyID");

				userScript.enemyName = p.Get<string>("enemyName");

				userScript.displayName.text = MyUtils.CutText(p.Get<string>("enemyName"),Const.PLAYERNAME_CHARACTERS_LIMIT);

				userScript.SetRatio (p.Get<int>("playerScore"), p.Get<int>("enemyScore"));
				
				StartCoroutine(Leaderboard.instance.DownloadAvatar((p ["enemyID"]).ToString(), userScript.userAvatar));

			}

			if (p.Get<string>("enemyID") == MultiplayerManager.instance.player.Get<string>("userId")) {
                
				playingIds.Add (p.Get<string>("playerID"));

				userScript.enemyId = p.Get<string>("playerID");

				userScript.enemyName = p.Get<string>("playerName");

				userScript.displayName.text = MyUtils.CutText(p.Get<string>("playerName"),Const.PLAYERNAME_CHARACTERS_LIMIT);

				userScript.SetRatio (p.Get<int>("enemyScore"), p.Get<int>("playerScore"));

				StartCoroutine(Leaderboard.instance.DownloadAvatar((p ["playerID"]).ToString(), userScript.userAvatar));

			}

		}

		scrollView.GetComponent<SlotController> ().ResetSlot ();
	} 

	/// <summary>
	/// Adds non-clickable rows for matches waiting on the opponent, built like the your-turn rows.
	/// </summary>
	private void ShowWaiting(List<ParseObject> matches){

		foreach (ParseObject p in matches) {
			
			TimeZone localZone = TimeZone.CurrentTimeZone;
			TimeSpan nowOffset = localZone.GetUtcOffset(DateTime.Now);

			TimeSpan time = (DateTime.Now-nowOffset) - (DateTime)p.CreatedAt;

            GameObject row = Instantiate (prefabUser);

			scrollView.GetComponent<SlotController>().AddItem (row.transform);

			User userScript = row.GetComponent<User>();

			userScript.matchData = p;

			userScript.enClick = false;

			userScript.turnTxt.text = "Round "+p.Get<string>("currentRound") + "/" + Const.MULTIPLAYER_NUMROUNDS;

			userScript.SetTimeLeft (Const.MATCH_TIMEOUT - (float)time.TotalSeconds);

			userScript.status.text = "Opponent's Turn";

			userScript.statusImage.color = newRed;

			userScript.displayName.color = newRed;


			if (p.Get<string>("playerID") == MultiplayerManager.instance.player.Get<string>("userId")) {

				playingIds.Add (p.Get<string>("enemyID"));

				userScript.enemyId = p.Get<string>("enemyID");

				userScript.enemyName = p.Get<string>("enemyName");

				// An OPEN match shows the placeholder name "Opponent" instead of the enemy name.
				if (p.Get<string>("status") == Status.OPEN.ToString()) {
					userScript.displayName.text = "Opponent";
				} else {
					userScript.displayName.text = MyUtils.CutText(p.Get<string>("enemyName"),Const.PLAYERNAME_CHARACTERS_LIMIT);
				}

				StartCoroutine(Leaderboard.instance.DownloadAvatar((p ["enemyID"]).ToString(), userScript.userAvatar));

				userScript.SetRatio (p.Get<int>("playerScore"), p.Get<int>("enemyScore"));

			}

			if (p.Get<string>("enemyID") == MultiplayerManager.instance.player.Get<string>("userId")) {

				playingIds.Add (p.Get<string>("playerID"));

				userScript.enemyId = p.Get<string>("playerID");

				userScript.enemyName = p.Get<string>("playerName");

				userScript.displayName.text = MyUtils.CutText(p.Get<string>("playerName"),Const.PLAYERNAME_CHARACTERS_LIMIT);

				StartCoroutine(Leaderboard.instance.DownloadAvatar((p ["playerID"]).ToString(), userScript.userAvatar));

				userScript.SetRatio (p.Get<int>("enemyScore"), p.Get<int>("playerScore"));

			}
		}

		scrollView.GetComponent<SlotController> ().ResetSlot ();
	} 
		
	/// <summary>
	/// Shows the result panel in place of the wheel for a finished match; closing it returns to the
	/// lobby, clears the current match and round, and reloads the list.
	/// </summary>
	void ShowEndMatchScreen (ParseObject matchData){
		MyDebug.LogI("ShowEndMatchResult");

		Wheel wheelScript = spineWheel.GetComponent<Wheel>();

		menuMultiplayer.SetActive(false);

		spineWheel.SetActive(true);

		wheelObject.SetActive(false);

		gameResultPanel.SetActive(true);

		GameResultPanelController gameResultScript = gameResultPanel.GetComponent<GameResultPanelController>();

		gameResultScript.SetResult(matchData);

		wheelScript.SetPlayersInfo();

		wheelScript.SetRoundsInfo();

		gameResultScript.OnCloseResultPanel = () => 
		{

			MyDebug.LogI("OnCloseResultPanel");

			menuMultiplayer.SetActive(true);

			spineWheel.SetActive(false);

            wheelObject.SetActive(true);

            gameResultPanel.SetActive(false);

			MultiplayerManager.instance.currentMatchData = null;

			MultiplayerManager.instance.currentRoundData = null;

			Refresh();
		};
	}

	/// <summary>
	/// When the local user holds playTurn on the finished match, the last round's end dialog is
	/// fetched and shown with the result screen; otherwise only the result screen opens.
	/// </summary>
	public void ShowEndMatchResult(){
		ParseObject matchData = MultiplayerManager.instance.currentMatchData;

		if (matchData.Get<string> ("playTurn") == MultiplayerManager.instance.player.Get<string> ("userId")) {

			var request = new Dictionary<string, object> {
				{"matchId", matchData.Get<string>("userDataId")},
				{"currentRound",matchData.Get<string>("currentRound")},
				{"playerId",matchData.Get<string>("playerID")},
				{"opponentId",matchData.Get<string>("enemyID")}
			};

			ShowDialogLoading ();

			ParseCloud.CallFunctionAsync<ParseObject>("GetCurrentRound", request).ContinueWith(t1 => {

				if (!t1.IsFaulted && !t1.IsCanceled)
				{
					ParseObject roundData = t1.Result;
					DoOnMainThread.instans.QueueOnMainThread (() => {
						DestroyDialogLoading ();
						ShowDialogEndRound(roundData);
						ShowEndMatchScreen(matchData);
					});
			
				}

			});
		} else {
			ShowEndMatchScreen(matchData);
		}
	}

	/// <summary>
	/// Opens the wheel for a player who joined an existing match, with Play set to replay the
	/// creator's levels.
	/// </summary>
	void ShowWheelScreenAfterFoundCreatedMatch (List<object> playerData){

        MyDebug.LogI("ShowWheelScreenAfterFoundCreatedMatch");

        // Unlike the other wheel screens this leaves isWheel false, so Update still acts on pushes
        // and timeouts while it is open.
        isWheel = false;

		DestroyDialogLoading ();

		menuMultiplayer.SetActive(false);

		spineWheel.SetActive(true);

        wheelObject.SetActive(true);

        gameResultPanel.SetActive(false);

        Wheel wheelScript = spineWheel.GetComponent<Wheel> ();

		wheelScript.SetPlayersInfo ();

		wheelScript.SetRoundsInfo ();

		wheelScript.ActRePlay = () => {
			ReplayAfterFoundCreatedMatch (playerData);
		};

		wheelScript.SetOpponentLastResultInfo (MultiplayerManager.instance.currentRoundData);

		wheelScript.EnableSpin (false);

		wheelScript.buttonPlay.SetActive (true);


	}

	/// <summary>
	/// Loads the in-game scene with the same levels the match creator played, taken from the keys
	/// of the creator's round data.
	/// </summary>
	void ReplayAfterFoundCreatedMatch(List<object> data){

        MyDebug.LogI("ReplayAfterFoundCreatedMatch");

        MultiplayerManager.instance.rePlay = REPLAY.YES;

		// packIndex is the manager's own list, so Clear empties listIndexPack too.
		List<int> packIndex = MultiplayerManager.instance.listIndexPack;

		string pack = MultiplayerManager.instance.currentRoundData.Get<string>("packName");

		packIndex.Clear();

		int multiplayerPackIndex = -1;

		GameManager.instance.packName = pack;

		// Looks the round's pack name up in PACK_MULTIPLAYER; a name that is not found leaves the
		// index at -1.
		for (int i = 0; i < Const.PACK_MULTIPLAYER.Length; i++) {
			if (Const.PACK_MULTIPLAYER [i] == pack) {
				multiplayerPackIndex = i;
			}
		}

		// The pack's position is offset by 6: index 2 gives 8, and a missing pack gives 5.
		GameManager.instance.matrixIndex = 6+multiplayerPackIndex;

		GameManager.instance.playStyle = PlayType.NORMAL;


		foreach (object o in data) {

			IDictionary<string,object> dict = o as IDictionary<string,object>;

			// Each key of each entry is a level number stored as text; the first one becomes the
			// level to open.
			foreach (string key in dict.Keys) {
				packIndex.Add(int.Parse(key.ToString()));
			}
		}
		GameManager.instance.levelIndex = packIndex[0];
		MultiplayerManager.instance.listIndexPack = packIndex;
		GameObject dialog = (GameObject)Instantiate (Resources.Load ("Dialog/UIDialogLoading"));
		dialog.transform.SetParent(gameObject.transform, false);
		GameManager.instance.stateType = StateType.LOADGAME;

		ADSManager.instance.HideBanner();//An banner quang cao khi chuyen man.

		SceneManager.LoadScene ("InGameScene");

	}

	/// <summary>
	/// Loads the in-game scene for the current round: three new random levels when neither side has
	/// played, otherwise the levels the other side already played.
	/// </summary>
	public void ReplayRound(){

        MyDebug.LogI("Replay round!");

        MultiplayerManager.instance.rePlay = REPLAY.YES;
		try
		{
			IList<object> data = new List<object>();

			List<int> packIndex = MultiplayerManager.instance.listIndexPack;

			string pack = MultiplayerManager.instance.currentRoundData.Get<string>("packName");

			packIndex.Clear();

			int multiplayerPackIndex = -1;

			GameManager.instance.packName = pack;

			for (int i = 0; i < Const.PACK_MULTIPLAYER.Length; i++) {
				if (Const.PACK_MULTIPLAYER [i] == pack) {
					multiplayerPackIndex = i;
				}
			}

			GameManager.instance.matrixIndex = 6+multiplayerPackIndex;

			GameManager.instance.playStyle = PlayType.NORMAL;

			if(MultiplayerManager.instance.playerData.Count == 0 &&
				MultiplayerManager.instance.enemyData.Count == 0){

				// Draws levels until three different ones are collected; Random.Range with ints
				// excludes the upper bound, so draws run from 1 to total-1.
				while (true) {

					int levelIndex = UnityEngine.Random.Range (1, GameManager.instance.GetTotalLevelsInPack ());

					if (packIndex.Count == 0) {

						packIndex.Add (levelIndex);

					} else {

						bool isNewLevel = true;

						for (int i = 0; i < packIndex.Count; i++) {

							if (packIndex [i] == levelIndex) {

								isNewLevel = false;
							}
						}

						if (isNewLevel) {

							packIndex.Add (levelIndex);
						}
					}

					if (packIndex.Count > 2) {
						break;
					}
				}


				GameManager.instance.levelIndex = packIndex[0];

				MultiplayerManager.instance.listIndexPack = packIndex;

				GameObject dialog = (GameObject)Instantiate (Resources.Load ("Dialog/UIDialogLoading"));

				dialog.transform.SetParent(gameObject.transform, false);

				GameManager.instance.stateType = StateType.LOADGAME;

				ADSManager.instance.HideBanner();//An banner quang cao khi chuyen man.

				SceneManager.LoadScene ("InGameScene");

				return;
			}

			// The levels are copied from whichever side has played; if both sides hold levels,
			// data stays the empty list.
			if (MultiplayerManager.instance.playerData.Count == 0) {

				data = MultiplayerManager.instance.enemyData;

			} else if(MultiplayerManager.instance.enemyData.Count == 0) {

				data = MultiplayerManager.instance.playerData;

			}

			foreach (object o in data) {

				IDictionary<string,object> dict = o as IDictionary<string,object>;

				foreach (string key in dict.Keys) {
					packIndex.Add(int.Parse(key.ToString()));
				}
                GameManager.instance.levelIndex = packIndex[0];
                MultiplayerManager.instance.listIndexPack = packIndex;
            }


			GameObject loadingDialog = (GameObject)Instantiate (Resources.Load ("Dialog/UIDialogLoading"));

			loadingDialog.transform.SetParent(gameObject.transform, false);

			GameManager.instance.stateType = StateType.LOADGAME;

			ADSManager.instance.HideBanner();//An banner quang cao khi chuyen man.

			SceneManager.LoadScene ("InGameScene");

		}
		catch
		{
			GameObject dialog = (GameObject)Instantiate (Resources.Load ("Dialog/UIDialogOK"));

			dialog.transform.SetParent(gameObject.transform, false);

			dialog.GetComponent<UIDialogOK> ().SetText ("rePlay error");
		}
	}

	/// <summary>
	/// Counts every listed match as a used slot, including finished matches still waiting to be
	/// seen.
	/// </summary>
	void CalculateSlot(){
		
		usingSlot = 0;

		usingSlot += MultiplayerManager.instance.PlayingMacthes.Count;
	}

	/// <summary>
	/// Leaves the lobby for the main menu in single-player mode, resetting the manager first.
	/// </summary>
	public void BackKey()
	{
		MyDebug.LogI("Back key");

		SoundManager.instance.SoundButton();

        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_MenuVsSaigon);

        ScreenManager.instance.screenType =  ScreenManager.ScreenType.MAINMENU;

		GameManager.instance.playStyle = PlayType.MENU;

		GameManager.instance.playMode = PlayMode.SINGLEPLAY;

		MultiplayerManager.instance.refresh ();

		ADSManager.instance.HideBanner();//An banner quang cao khi chuyen man.

		SceneManager.LoadScene ("MenuScene");
	}

	/// <summary>
	/// Starts a new load cycle: clears the list, shows the default slot, resets the flags so Update
	/// queries again, and restarts the watchdog.
	/// </summary>
	public void Refresh()
	{
        MyDebug.LogI("Refresh");

        scrollView.GetComponent<SlotController>().Clear();

        scrollView.GetComponent<SlotController> ().createDefaultSlot ();

        firstLoad = true;

		loaded = false;

		received = false;

        isWheel = false;

        ShowOnTimes = false;

        timerLoading = 0;

        MultiplayerManager.instance.refresh ();
	}

	/// <summary>
	/// Arms the first load after the delay given by Start and starts the watchdog.
	/// </summary>
	IEnumerator wait(float waitTime)
	{
		yield return new WaitForSeconds (waitTime);
		firstLoad = true;
		startTimerLoading = true;
	}

    /// <summary>
    /// Creates at most one loading dialog; only a new dialog restarts the watchdog at zero.
    /// </summary>
    public void ShowDialogLoading()
    {
        if (DialogLoading == null)
        {
            DialogLoading = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogLoadingMulti"));
            DialogLoading.transform.SetParent(gameObject.transform, false);

            startTimerLoading = true;
            timerLoading = 0;
        }
    }

    /// <summary>
    /// Closing the loading dialog also refreshes the header user info and stops the watchdog; with
    /// no dialog open nothing happens.
    /// </summary>
    public void DestroyDialogLoading(){

        if(DialogLoading != null)
        {
            Destroy(DialogLoading);

            DialogLoading = null;

            LoadUserInfo();

			startTimerLoading = false;
        }
    }

    /// <summary>
    /// Offers more slots; Yes starts the purchase and closes the dialog.
    /// </summary>
    public void ShowPopupBuySlot()
    {
        GameObject dialog = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogBuySlot"));

        dialog.transform.SetParent(gameObject.transform, false);

        UIDialogTwoButtonMulti script = dialog.GetComponent<UIDialogTwoButtonMulti>();

        script.ActYes = () => {
            BuyUnlimitedSlot();
            Destroy(dialog);
        };
    }

    public void BuyUnlimitedSlot()
    {
        InAppManager.instance.PurchaseUnlimitedSlot();
    }


    /// <summary>
    /// Stops the watchdog so the login dialog is not replaced by a timeout error; its callback does
    /// nothing.
    /// </summary>
    public void ShowPopupEnterName()
    {
		startTimerLoading = false;

		GameObject dialog = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogLogin"));

		dialog.transform.SetParent(gameObject.transform, false);

		UIDialogLogin script = dialog.GetComponent<UIDialogLogin>();

        script.Act = () => {
        };
    }

    public void LogInOutFB(){

		SoundManager.instance.SoundButton ();

        MultiplayerManager.instance.FBLog();
    }

	public void resetScrollRect(){
		// A vertical normalized position of 0 is the bottom of a ScrollRect.
		scrollRect.GetComponent<ScrollRect> ().verticalNormalizedPosition = 0;
	}

    /// <summary>
    /// Handles tab toggles; only the toggle that turned on acts, so the one turning off is ignored.
    /// </summary>
    public void GroupToggle(GameObject toggleObject)
    {
        if (!toggleObject.GetComponent<Toggle>().isOn) return;

		MyDebug.LogI("GroupToggle");

        SoundManager.instance.SoundButton();

        switch (toggleObject.name)
        {
            case "LeaderBoard":
                toggleScreenMulti = ToggleScreenMulti.LEADERBOARD;
                RefreshToggle();
                break;
            case "History":
                // Leaving the leaderboard closes its panel through Leaderboard.OnBackClick before
                // the new tab loads.
                if (toggleScreenMulti == ToggleScreenMulti.LEADERBOARD)
                {
					Leaderboard.instance.OnBackClick (leaderboardUI);
                }
                toggleScreenMulti = ToggleScreenMulti.HISTORY;
                getHistory();
                break;
            case "Games":
                if (toggleScreenMulti == ToggleScreenMulti.LEADERBOARD)
                {
					Leaderboard.instance.OnBackClick (leaderboardUI);
                }
                toggleScreenMulti = ToggleScreenMulti.GAMES;
				resetScrollRect();
				Refresh ();
                break;
            default:
                
                break;
        }
    }

    /// <summary>
    /// Reloads the active tab: matches list, history, or user info and leaderboard.
    /// </summary>
    public void RefreshToggle()
    {
        switch (toggleScreenMulti)
        {
            case ToggleScreenMulti.GAMES:
                    resetScrollRect();
					Refresh ();
    				break;
            case ToggleScreenMulti.HISTORY:
                    getHistory();
                    break;
            case ToggleScreenMulti.LEADERBOARD:

				MyDebug.LogI("loadLeaderBoard");

				LoadUserInfo ();

				ShowLeaderBoard ();

                    break;
            default:
               
                break;
        }
    }

	
}
