/*
 * Runs one puzzle board and, in multiplayer, the round's timing and result upload. loadLevel
 * builds grid lines, paired colored circles and bridges from the level data. Before the circles
 * are placed, sortCirclr and getGroupBtnBigItem reorder the level's lines and pick the `terrain`
 * line that finish later uses. Update ticks the timers, dismisses the tutorial and calls
 * GameUpdate only in the RUNNING state. finish stores stars in PlayerPrefs in single play. In
 * multiplayer it records per-level times, then loads the next level or sends results through
 * SendResult, SaveMatchAsync, SendRoundData, SaveRoundDataAsync and ShowResultAndSwitchScene, with
 * retry popups on failure.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Threading.Tasks;
using Parse;

/// <summary>
/// Board controller that overrides the GamePlay hooks onStarLoad, finish, touchUpChild and
/// onFinishLoadItem, and keeps single-play and multiplayer flow apart by checking
/// GameManager.instance.playMode.
/// </summary>
public class Pack : GamePlay {

	bool tutorialComplete;
	GameObject tutorial;
	public GameObject panelTutorial;

	public UIGameManager uiGame;

	public Text txtHint;

	/// <summary>
	/// Serialized so the Inspector can change it; it is exposed read-only through HintTimer and
	/// starts at 10.
	/// </summary>
	[SerializeField]float hintTimer = 10;
	public float HintTimer{get{return hintTimer;}}

	GameObject snow, sakura;

	//Status GameOver
	public float playTime;
	/// <summary>
	/// Time spent on the current level only. PlayingTime zeroes it whenever `reset` is pending,
	/// while playTime keeps running across all levels of a round.
	/// </summary>
	public float timeCompletePerPack;

	/// <summary>
	/// Watchdog for uploads. While startTimerSendData is set, TimerSendData grows each frame, and
	/// after 5 seconds without success Update shows the retry popup and restarts the count from
	/// zero.
	/// </summary>
	private float TimerOutSendData = 5;
	private float TimerSendData =0;
	
	private bool startTimerSendData;

	/// <summary>
	/// Set by finish in multiplayer and by ShowDialogStarting. It is consumed on the next
	/// PlayingTime tick with startTimer on, which zeroes the per-level time and turns
	/// uiGame.startTimer off.
	/// </summary>
	bool reset;
	/// <summary>
	/// finish points this at one of the unlock dialogs on a level's first completion. Each of those
	/// dialog methods sets it back to null, so a dialog is queued once per unlock.
	/// </summary>
	public System.Action onFinishAnimation;
	/// <summary>
	/// Holds at most one loading dialog; ShowDialogLoading creates it only when absent and
	/// DestroyDialogLoading clears the reference.
	/// </summary>
	GameObject DialogLoading;
	
	/// <summary>
	/// PlayingTime and the upload watchdog run before the state checks, so multiplayer time keeps
	/// counting during tutorial, pause or completion states.
	/// </summary>
	void Update(){
		if(GameManager.instance.playMode == PlayMode.MULTIPLAY){
			PlayingTime ();
			if(startTimerSendData)
			{
				TimerSendData += Time.deltaTime;
				if(TimerSendData >= TimerOutSendData){
					ShowPopupRetry(ShowDialogLoading);
					TimerSendData = 0;
				}
			}
		}
		// While pauseTimer is set, Timer is held at zero instead of frozen, so it restarts from
		// zero when the tutorial ends.
		if(pauseTimer == true){
			Timer = 0;
		}else{
			Timer += Time.deltaTime;
		}
		if(GameManager.instance.stateType == StateType.TUTORIAL){
			// A touch ends the tutorial only after MyLoopListener has seen the animation complete
			// at least once.
			if(tutorialComplete == true && Input.touchCount > 0){
				pauseTimer = false;
				Destroy(tutorial);
				panelTutorial.SetActive(false);
				GameManager.instance.stateType = StateType.RUNNING;
				UIGameManager.instance.SetControlsButtonEnable(true);
			}
		}
		// GameUpdate runs only for the NORMAL, PLAYING, BONUS and BRIDGE play styles and only in
		// the RUNNING state; any other combination returns early.
		if(GameManager.instance.playStyle != PlayType.NORMAL && GameManager.instance.playStyle != PlayType.PLAYING && GameManager.instance.playStyle != PlayType.BONUS && GameManager.instance.playStyle != PlayType.BRIDGE){
			return;
		}
		if(GameManager.instance.stateType != StateType.RUNNING){
			return;
		}
		GameUpdate();
	}
		
	int star;
	
	/// <summary>
	/// Single play starts the circle pop-in right away. Multiplayer restores playTime through
	/// checkPause and waits for the start dialog's GO button, whose CloseDialogStaring plays the
	/// same animation.
	/// </summary>
	public override void onStarLoad() {
		gamescreen = gamescreen1;
		loadLevel (GameManager.instance.levelIndex, GameManager.instance.matrixIndex);
		if(GameManager.instance.playMode == PlayMode.SINGLEPLAY){
			packLoadAnimation ();
		}
		if(GameManager.instance.playMode == PlayMode.MULTIPLAY){
			// Keeps the upload watchdog off until the end of the round.
			startTimerSendData = false;
			checkPause();
			ShowDialogStarting();
		}
	}

	/// <summary>
	/// The `matrix` argument is only logged; it is replaced by the level data's matrix value before
	/// anything uses it.
	/// </summary>
	public void loadLevel(int lv,int matrix){
		MyDebug.LogI ("Packname: " + GameManager.instance.packName + " Level: " + lv + " Matrix: " + matrix);
		
		// Looks up the level by pack name and level number, so both keys must exist in dataLevel.
		mapLevel = GameManager.instance.dataLevel [GameManager.instance.packName] [lv];
		matrix = mapLevel.matrix;

		if (getObjectEffect () != null) {
			getObjectEffect ().SetActive (false);
		}

		this.Lcolor = GenObj.Lcolor;
		// Groups levels in blocks of 25 for the star record key. For example, lv 1 to 25 give 1,
		// lv 26 gives (25)/25+1 = 2, and lv 51 gives 3.
		GameManager.instance.packIndex = (lv-1)/25+1;
		// hint config
		txtHint.text = PlayerPrefs.GetInt("HINT",5) > 0 ? PlayerPrefs.GetInt("HINT",5).ToString()+"" : "+";

		SoundManager.instance.soundBackGroundPlay ();

		// Cleared so that packLoadAnimation animates only this level's circles.
		cirOnMap.Clear();
		GameManager.instance.levelIndex = lv;
		GameManager.instance.matrixIndex = matrix;
		sliderComplete.value = 0;
		uiGame.clearStar ();
		move = 0;
		colorIndexForCalcMove = Color.black;
		uiGame.setTextComplete ("0");
        uiGame.setTextPackName(GameManager.instance.packName);
        // Any exception while filling the multiplayer labels, such as a missing field on the match
        // objects, is caught here and the pack name label reads "error" instead.
        try {
            if (GameManager.instance.playMode == PlayMode.MULTIPLAY) {
                if (MultiplayerManager.instance.isNewMatch) {
                    uiGame.imageMultiplayer.GetComponent<ImageMultiplayer>().SetTextOpponentName("Opponent");
                } else {
                    uiGame.imageMultiplayer.GetComponent<ImageMultiplayer>().SetTextOpponentName(MyUtils.CutText(MultiplayerManager.instance.enemy.Get<string>("displayName"),Const.PLAYERNAME_CHARACTERS_LIMIT));
                }

                uiGame.imageMultiplayer.GetComponent<ImageMultiplayer>().SetTextPlayerName(MyUtils.CutText(MultiplayerManager.instance.player.Get<string>("displayName"),Const.PLAYERNAME_CHARACTERS_LIMIT));

                // On a replay, this shows the time already stored for the round: the opponent's
                // time when opponentData has entries, otherwise the player's. Without a replay, -1
                // is passed.
                if (MultiplayerManager.instance.rePlay == REPLAY.YES) {
                    var currentRoundData = MultiplayerManager.instance.currentRoundData;
                    if(currentRoundData.Get<List<object>>("opponentData").Count > 0){
                        uiGame.imageMultiplayer.GetComponent<ImageMultiplayer>().SetTextOpponentTime(currentRoundData.Get<float>("timeCompOpponent"));
                    }else if (currentRoundData.Get<List<object>>("playerData").Count > 0){
                        uiGame.imageMultiplayer.GetComponent<ImageMultiplayer>().SetTextOpponentTime(currentRoundData.Get<float>("timeCompPlayer"));
                    }
                } else {
                    uiGame.imageMultiplayer.GetComponent<ImageMultiplayer>().SetTextOpponentTime(-1);
                }
            }
        } catch {
            uiGame.setTextPackName("error");
        }

		loadPrameter (matrix);
		// Places two grid pieces per step, one at (GridWith/2, i*wO) and one at (i*wO,
		// GridWith/2). The loop runs for i = 1 to m-1, so it makes m-1 pieces of each kind.
		for (int i = 1; i < m; i++) {
			GameObject obj = ObjectManager.instance.getGrid (true);
			obj.transform.parent = gamescreen.transform;
			obj.transform.localPosition = transformToMid (GridWith/2f, i*wO);
			obj.GetComponent<Transform> ().localScale = new Vector3 (1f, 1f, 1f);
			obj.layer=(gamescreen.layer);

			obj = ObjectManager.instance.getGrid (false);
			obj.transform.parent = gamescreen.transform;
			obj.transform.localPosition = transformToMid (i*wO, GridWith/2f);
			obj.GetComponent<Transform> ().localScale = new Vector3 (1f, 1f, 1f);
			obj.layer=(gamescreen.layer);
		}

        // Must run before the circles are read, because it reorders mapLevel.lines and
        // mapLevel.circles together.
        sortCirclr(matrix, lv); //sort
		
		string[] arr = mapLevel.circles;
		
		// circles holds two cells per color, so the color index steps up on every even index. For
		// example, 6 entries give circleCount 3 and colors 0,0,1,1,2,2.
		int color = -1;
		circleCount = arr.Length / 2;
		
		for (int i = 0; i < arr.Length; i++) {
			if (i % 2 == 0) {
				color++;
			}

			// Each entry is an integer cell index, parsed and turned into grid coordinates.
			Grid gr = ConvertIntToGrid(int.Parse(arr[i])); 

            GameObject obj = ObjectManager.instance.getCircle(color);

            obj.transform.parent = gamescreen.transform;
			obj.transform.localPosition = MatrixToPixel(gr.X, gr.Y); // convert grid to position at screen in Matrix
			obj.layer=(gamescreen.layer);
			circleArr [gr.X, gr.Y] = obj.GetComponent<Circle> ();
			circleArr [gr.X, gr.Y].setColor (Lcolor [color]); //pick color
			// Circles start at zero scale and stay invisible until packLoadAnimation grows them.
			circleArr [gr.X, gr.Y].setScale (0);
            cirOnMap.Add(circleArr [gr.X, gr.Y]);
		}
		
		string[] bridges = mapLevel.bridges;
		
		GameManager.instance.bridgeCount = 0;
		
		// Entries of "0" are skipped, so only nonzero cell indices create bridges and count toward
		// bridgeCount.
		for (int i = 0; i < bridges.Length; i++) {
			if (bridges[i].Equals("0")) {
				continue;
			}
			Grid g = ConvertIntToGrid(int.Parse(bridges[i]));
			createBridge(g.X, g.Y);
			GameManager.instance.bridgeCount++;
			
		}
		
		GameManager.instance.levelHasBridges = GameManager.instance.bridgeCount>0;
		
		if (GameManager.instance.playMode == PlayMode.SINGLEPLAY) {
			uiGame.setTextLevel (lv + "/"+GameManager.instance.GetTotalLevelsInPack());
		}
		
		// Slider maximum is m*m minus the number of color pairs plus the bridges. For example, m =
		// 5 with 3 pairs and 1 bridge gives 25 - 3 + 1 = 23.
		sliderComplete.maxValue = m * m - circleCount + GameManager.instance.bridgeCount;
		
		// The plain tutorial appears while TUTORIAL is 0 on levels without bridges, and the bridge
		// tutorial while TUTORIAL_BRIDGE is 0 on levels with bridges. A destroyed earlier tutorial
		// compares equal to null in Unity, so it does not trigger the block below.
		if (PlayerPrefs.GetInt ("TUTORIAL", 0) == 0 && !GameManager.instance.levelHasBridges) {
			tutorial = Instantiate (GenObj.tutorial);
		} else if (PlayerPrefs.GetInt ("TUTORIAL_BRIDGE", 0) == 0 && GameManager.instance.levelHasBridges) {
			tutorial = Instantiate (GenObj.tutorial_bridge);
		}
		
		// The TUTORIAL state makes Update skip GameUpdate, and the Complete subscription lets
		// MyLoopListener mark the animation as finished so a touch can dismiss it.
		if (tutorial != null) {
			pauseTimer = true;
			GameManager.instance.stateType = StateType.TUTORIAL;
			SkeletonAnimation tutorialAnimation = tutorial.GetComponent<SkeletonAnimation> ();
			tutorialComplete = false;

			panelTutorial.transform.GetChild (0).GetComponent<Text> ().text = "HOW TO PLAY";
			tutorialAnimation.state.Complete += MyLoopListener;
			tutorial.transform.parent = gamescreen.transform;
			tutorial.transform.localScale = new Vector2 (1, 1);
			if (GameManager.instance.levelHasBridges) {
				panelTutorial.transform.GetChild (0).GetComponent<Text> ().text = "LEVEL WITH BRIDGE";
				tutorial.transform.localPosition = new Vector2 (0, 0);
			}
			panelTutorial.SetActive (true);
		}
		StartPlayingTimer();

	}

    /// <summary>
    /// packages in list normal pack change color Rivermap.
    /// </summary>
    private void setGridBoundColor()
    {
        // The i-th color is applied when the current pack matches the i-th entry of
        // Const.NOMAL_PACK_NAME. It recolors the first four children of gamescreen's first child.
        List<Color> ListColor = new List<Color>()
        {
            HexToRGB("34a28c"),
            HexToRGB("009cb4"),
            HexToRGB("937ba3"),
            HexToRGB("808ad8"),
            HexToRGB("B0514A"),
            HexToRGB("73AB96")
        };
        for (int i = 0; i < Const.NOMAL_PACK_NAME.Length; i++)
        {
		    if(Const.NOMAL_PACK_NAME[i].Equals(GameManager.instance.packName))
            {
				Transform temp = gamescreen.transform.GetChild(0);
                temp.GetChild(0).GetComponent<SpriteRenderer>().color = ListColor[i];
                temp.GetChild(1).GetComponent<SpriteRenderer>().color = ListColor[i];
                temp.GetChild(2).GetComponent<SpriteRenderer>().color = ListColor[i];
                temp.GetChild(3).GetComponent<SpriteRenderer>().color = ListColor[i];
		    }
        }
        
    }

    /// <summary>
    /// Runs on every completion of the tutorial animation; after the first one, Update accepts a
    /// touch to dismiss the tutorial.
    /// </summary>
    void MyLoopListener (Spine.AnimationState state, int trackIndex, int loopCount) {
        tutorialComplete = true;
		panelTutorial.transform.GetChild (0).GetComponent<Text> ().text = "TAP TO CONTINUE";
	}

	/// <summary>
	/// Slides the current screen 1536 units to the left while the other screen slides to the
	/// origin. gamescreen is swapped right away, so a loadLevel that follows builds into the
	/// incoming screen. The old screen is kept in gameScreenOld because the field changes before
	/// the tween ends.
	/// </summary>
	public void onNextMap(Action onFinishAnim)
    {
		GameObject gameScreenOld = gamescreen;
		Go.to (gamescreen.transform, 0.5f, new GoTweenConfig().position ( new Vector2 (-1536, 0)))
			.setOnCompleteHandler((c)=>
		{
			ObjectManager.instance.removeLineTexture();
			Transform[] arr = gameScreenOld.GetComponentsInChildren<Transform> (true);
			// Parks the old root at +1536 so it sits to the right, ready to be the next incoming
			// screen, before its children are cleared.
			arr[0].position = new Vector2 (1536, 0);
			destroyOnFinish (arr);
			if(onFinishAnim != null){
				onFinishAnim.Invoke();
			}
		});
		gamescreen = gamescreen== gamescreen1 ? gamescreen2 : gamescreen1;
		Go.to (gamescreen.transform, 0.5f, new GoTweenConfig().position ( new Vector2 (0, 0)))
			.setOnCompleteHandler((c)=>
		{
			packLoadAnimation ();
		});
	}
	/// <summary>
	/// Mirror of onNextMap. The outgoing screen slides to +1536, and the incoming one is first
	/// placed at -1536 so it enters from the left.
	/// </summary>
	public void onPrevMap(Action onFinishAnim)
    {
		GameObject gameScreenOld = gamescreen;
		Go.to (gamescreen.transform, 0.5f, new GoTweenConfig().position ( new Vector2 (+1536, 0)))
        .setOnCompleteHandler((c)=>
		{
			ObjectManager.instance.removeLineTexture();
			Transform[] arr = gameScreenOld.GetComponentsInChildren<Transform> (true);
			destroyOnFinish (arr);
			if(onFinishAnim != null){
				onFinishAnim.Invoke();
			}
		});
		gamescreen = gamescreen== gamescreen1 ? gamescreen2 : gamescreen1;
		gamescreen.transform.position = new Vector2 (-1536, 0);
		Go.to (gamescreen.transform, 0.5f, new GoTweenConfig().position ( new Vector2 (0, 0)))
        .setOnCompleteHandler((c)=>
		{
			packLoadAnimation ();
		});
	}
	
    /// <summary>
    /// Starts the pop-in of every circle on the board. Only the last circle gets true as the third
    /// argument, and an empty list starts nothing.
    /// </summary>
    public void packLoadAnimation()
    {
		for (int i = 0; i < cirOnMap.Count; i++) {
			if(i==cirOnMap.Count-1)
			    cirOnMap[i].loadanimation (0, scale,true);
			else
				cirOnMap [i].loadanimation (0, scale,false);
		}
	}

    private List<Circle> cirOnMap = new List<Circle>();

    /// <summary>
    /// Reorders lines in two steps. First it sorts lines by cell count in descending order,
    /// swapping the matching circle pair (2i, 2i+1) with each line so endpoints stay attached. For
    /// example, lengths [3,5,4] become [5,3,4] and then [5,4,3].
    /// </summary>
    void sortCirclr(int matrix, int level)
    {
        for (int i = 0; i < mapLevel.lines.Length-1; i++)
            for (int j = i+1; j < mapLevel.lines.Length; j++)
            {
                /* 
                 * it sorts 
                 */
                string[] t1 = mapLevel.lines [i].Split('-');
				string[] t2 = mapLevel.lines [j].Split('-');
                if(t1.Length<t2.Length)
                {
                   
                    string l = mapLevel.lines[i];
                    mapLevel.lines[i] = mapLevel.lines[j];
                    mapLevel.lines[j] = l;

                    string b1 = mapLevel.circles[i*2];
                    string b2 = mapLevel.circles[(i*2)+1];
                    mapLevel.circles[i*2] = mapLevel.circles[j*2];
                    mapLevel.circles[(i*2)+1] = mapLevel.circles[(j*2)+1];
                    mapLevel.circles[j*2] = b1;
                    mapLevel.circles[(j*2) + 1] = b2;
                }
            }

        // Second step: each sorted line is moved to slot k in new arrays of the same size. Even
        // positions draw randomly from the slots in listLnBig and odd positions from listLntwoBig,
        // so the layout can differ on each load.
        int circlesLength = mapLevel.circles.Length;
        string[] newArr = new string[circlesLength];
        string[] newLines = new string[circlesLength / 2];

        int LnLength = mapLevel.lines.Length;

		// pakage:three lines big
		List<int> listLnBig = new List<int>(){2,3,4,6,8}; 
		// pakage:two lines big
		List<int> listLntwoBig = new List<int>(){0,1,5,7,9}; 

		int lnTttle = -1;
		switch(GameManager.instance.packName){
		case "Da Nang":
			lnTttle = 3;
			break;
		case "Sydney":
			lnTttle = 3;
			break;
		case "New York":
			lnTttle = 6;
			break;
		}

		List<int> tempBig = new List<int>();
		List<int> tempNomal = new List<int>();

		// Keeps only slots that exist for this level. For example, with 4 lines tempBig is {2,3}
		// and tempNomal is {0,1}.
		for(int i=0; i<listLnBig.Count;i++){
			if(listLnBig[i] < LnLength){
				tempBig.Add(listLnBig[i]);
			}
		}
		for(int i=0; i<listLntwoBig.Count;i++){
			if(listLntwoBig[i]<LnLength){
				tempNomal.Add(listLntwoBig[i]);
			}
		}
		
		for (int i = 0; i < mapLevel.lines.Length; i++) {
			int k = 0;
			if (lnTttle >0 && i == 0 && lnTttle<mapLevel.lines.Length) {
				k = lnTttle;
				tempBig.Remove(k);
			}else
			if(i%2 == 0 && tempBig.Count > 0){
				k = tempBig[UnityEngine.Random.Range(0,tempBig.Count)];
				tempBig.Remove(k);
			}else{
				k = tempNomal[UnityEngine.Random.Range(0,tempNomal.Count)];
				tempNomal.Remove(k);
			}
			newLines[k] = mapLevel.lines[i];
			newArr[k*2] = mapLevel.circles[i*2];
			newArr[(k*2)+1] = mapLevel.circles[(i*2)+1];
		}
		mapLevel.lines = newLines;
		mapLevel.circles = newArr;

		getGroupBtnBigItem(lnTttle);
	}

	/// <summary>
	/// Swaps two lines along with their circle pairs at 2*l1, 2*l1+1 and 2*l2, 2*l2+1, keeping each
	/// line matched to its endpoints.
	/// </summary>
	void swichLineTitle(int l1, int l2){
		string temt = string.Empty;
		string c1 = string.Empty;
		string c2 = string.Empty;
		// swich line
		temt = mapLevel.lines[l1];
		mapLevel.lines[l1] = mapLevel.lines[l2];
		mapLevel.lines[l2] = temt;
		// swich circle
		c1 = mapLevel.circles[l1*2];
		c2 = mapLevel.circles[(l1*2)+1];
		mapLevel.circles[l1*2] = mapLevel.circles[l2*2];
		mapLevel.circles[(l1*2) + 1] = mapLevel.circles[(l2*2) + 1];
		mapLevel.circles[l2*2] = c1;
		mapLevel.circles[(l2*2) + 1] = c2;
		
	}

	int terrain = -1; //vị trí line titile giữ
	/// <summary>
	/// Cell indices of the block that getGroupBtnBigItem computes; finish passes it with terrain to
	/// transformLineTextTure.
	/// </summary>
	List<int> GrBtnBig; 
	/// <summary>
	/// Builds GrBtnBig from up to three rows starting one row above the board's middle row, taking
	/// three cells for odd m and two for even m. Because continue does not advance posMid, the
	/// first row past m*(m-3) ends the collection. For example, m = 7 gives 16,17,18,23,24,25, and
	/// m = 6 gives 8,9,14,15.
	/// </summary>
	void getGroupBtnBigItem(int lnMax){
		terrain = -1;
		// get gr.
		GrBtnBig = new List<int>();
		if(m%2 != 0){
			int posMid = (m*(m-1)/2)+((m-1)/2);
			posMid -= m;

			for(int i=0;i<3;i++){
				if(posMid > m*(m-3)){
					continue;
				}
				GrBtnBig.Add(posMid-1);
				GrBtnBig.Add(posMid);
				GrBtnBig.Add(posMid+1);
				posMid+=m;
			}
		}else{
			int posMid = (m*(m-1)/2);
			posMid -= m;
			
			for(int i=0;i<3;i++){
				if(posMid > m*(m-3)){
					continue;
				}
				GrBtnBig.Add(posMid-1);
				GrBtnBig.Add(posMid);
				posMid+=m;
			}
		}
		string l = string.Empty;
		for(int i=0; i<GrBtnBig.Count;i++){
			l+=GrBtnBig[i]+",";
		}

		// check
		List<int> listIndexLineHaveTwoTitle = new List<int> ();
		for(int i=0;i<mapLevel.lines.Length;i++){
			string[] cells = mapLevel.lines [i].Split('-');

			for (int c=0; c<cells.Length; c++) {
				int ia = int.Parse(cells [c]); 
				Vector2 vC = ConvertIntToVecter(ia);
				if(vC.y < m-3 && vC.x!=0 && vC.x!=m-1){
					if(m>6?vC.y>0: true){
						listIndexLineHaveTwoTitle.Add(i);
						break;
					}
				}
			}
		}
		
		// pakage:two lines big
		List<int> listLntwoBig = new List<int>(){0,1,5,7,9}; 
		// Chooses terrain per pack, sometimes swapping the first qualifying line into a fixed
		// slot: Hanoi and Paris use 2, New York uses 3, and Rio de Janeiro uses 4, or 2 with fewer
		// than 5 lines. Packs not listed, or levels with no qualifying line, leave terrain at -1.
		if(listIndexLineHaveTwoTitle.Count > 0){
			switch(GameManager.instance.packName){
			case "Amsterdam":
				for(int i=0;i<listLntwoBig.Count;i++){
					if(listIndexLineHaveTwoTitle.Contains(listLntwoBig[i]) && checkLineHaveTowTitle(listLntwoBig[i],GrBtnBig)){
						terrain = listLntwoBig[i];
						break;
					}
				}
				if(listIndexLineHaveTwoTitle.Contains(2)){
					swichLineTitle(2,listIndexLineHaveTwoTitle[0]);
					terrain = 2;
				}
				if(terrain == -1){
					swichLineTitle(0,listIndexLineHaveTwoTitle[0]);
					terrain = 0;
				}
				break;
			case "Saigon":
				for(int i=0;i<listLntwoBig.Count;i++){
					if(listIndexLineHaveTwoTitle.Contains(listLntwoBig[i])){
						terrain = listLntwoBig[i];
						break;
					}
				}
				if(terrain == -1){
					swichLineTitle(0,listIndexLineHaveTwoTitle[0]);
					terrain = 0;
				}
				break;
			case "Moscow":
			case "Kid":
				for(int i=0;i<listLntwoBig.Count;i++){
					if(listIndexLineHaveTwoTitle.Contains(listLntwoBig[i]) && checkLineHaveTowTitle(listLntwoBig[i],GrBtnBig)){
						terrain = listLntwoBig[i];
						break;
					}
				}
				if(terrain == -1){
					swichLineTitle(0,listIndexLineHaveTwoTitle[0]);
					terrain = 0;
				}
				break;
			case "Hanoi": 
				if(!listIndexLineHaveTwoTitle.Contains(2)){
					swichLineTitle(2,listIndexLineHaveTwoTitle[0]);
				}
				terrain = 2;
				break;
			case "Da Nang":
				for(int i=0;i<listLntwoBig.Count;i++){
					if(listIndexLineHaveTwoTitle.Contains(listLntwoBig[i])  && checkLineHaveTowTitle(listLntwoBig[i],GrBtnBig)){
						terrain = listLntwoBig[i];
						break;
					}
				}
				
				if(terrain == -1){
					if(listIndexLineHaveTwoTitle.Contains(3)){
						terrain = 3;
					}else{
						terrain = listIndexLineHaveTwoTitle[0];
					}
				}
				break;
			case "Rio de Janeiro":
				int t =4;
				if(mapLevel.lines.Length < 5){
					t =2;
				}
				if(!listIndexLineHaveTwoTitle.Contains(t)){
					swichLineTitle(t,listIndexLineHaveTwoTitle[0]);
				}
				terrain = t;
				break;
			case "Sydney":
				if(!checkLineHaveTowTitle(3,GrBtnBig)){
					for(int i=0;i<listLntwoBig.Count;i++){
						if(listIndexLineHaveTwoTitle.Contains(listLntwoBig[i])){
							terrain = listLntwoBig[i];
							break;
						}
					}
					if(terrain == -1){
						swichLineTitle(listLntwoBig[0],listIndexLineHaveTwoTitle[0]);
						terrain = listLntwoBig[0];
					}
					
				}else{
					terrain = 3;
				}
				break;
			case "New York":
				if(!listIndexLineHaveTwoTitle.Contains(3)){
					swichLineTitle(3,listIndexLineHaveTwoTitle[0]);
				}
				terrain = 3;
				break;
			case "Tokyo": 
			case "London":
			case "Christmas":
			case "Pisa":
				for(int i=0;i<listLntwoBig.Count;i++){
					if(listIndexLineHaveTwoTitle.Contains(listLntwoBig[i])){
						terrain = listLntwoBig[i];
						break;
					}
				}
				if(terrain == -1){
					swichLineTitle(listLntwoBig[0],listIndexLineHaveTwoTitle[0]);
					terrain = listLntwoBig[0];
				}
				break;
			case "Paris":
				if(!listIndexLineHaveTwoTitle.Contains(2)){
					swichLineTitle(2,listIndexLineHaveTwoTitle[0]);
				}
				terrain = 2;
				break;
			}
		}
	}

	/// <summary>
	/// Turns a cell index into column x = i % m and row y = i / m. For example, with m = 5, cell 13
	/// gives (3, 2).
	/// </summary>
	Vector2 ConvertIntToVecter(int i){
		Vector2 v2 = Vector2.zero;
		v2.x = i%m;
		v2.y = i/m;
		return v2;
	}

	// kiểm tra line có 2 title t4
	bool checkLineHaveTowTitle(int indexLine,List<int> GrBtnBig){
		List<int> listIndex = new List<int> ();
		string[] cells = mapLevel.lines [indexLine].Split('-');
		
		for(int i=0;i<cells.Length;i++){
			int ia = int.Parse(cells [i]); 
			Vector2 vC = ConvertIntToVecter(ia);
			if(vC.y < m-3 && vC.x!=0 && vC.x!=m-1){
				if(m>6?vC.y>0: true){
					listIndex.Add(ia);
				}
			}
		}
		
		if(listIndex.Count >= 2){
			for(int i=0; i<listIndex.Count-1;i++){
				if(Mathf.Abs(listIndex[i]-listIndex[i+1]) == 1){
					return true;
				}
			}
		}
		
		return false;
	}

    public override void finish()
    {
        // Clears the move in progress so no color stays selected after completion.
        if (movebool == true)
        {
            colorIndex = Color.black;
            movebool = false;
        }

        GameManager.instance.stateType = StateType.COMPLETE;
        if(GameManager.instance.playMode == PlayMode.SINGLEPLAY){
			// Gives two stars when the move count is at most the number of color pairs plus 3,
			// otherwise one. For example, 4 pairs and 7 moves give 2 stars, and 8 moves give 1.
			if(move<=circleCount+3){
				star = 2;
			}else{
				star = 1;
			}
			GameManager.instance.star = star;
			
            // star is read back from GameManager after this call, so whatever value is there
            // afterwards is the one saved and used for achievements.
            transformLineTextTure(terrain,GrBtnBig);

			star = GameManager.instance.star;
			
			AnalyticsManager.instance.LevelCompleted(EndPlayingTimer());
			String strLv = GameManager.instance.levelIndex+string.Empty;
			string updatedRecord = string.Empty;
			String strGameMap = GameManager.instance.packName + string.Empty + GameManager.instance.packIndex;
			String strStar = PlayerPrefs.GetString(strGameMap,"");
			string[] entries=strStar.Split(',');
			// Star record is "level-stars," entries; the trailing comma leaves an empty last
			// element, which the loop skips. A page with no level finished has no record yet.
			bool levelFound = false;
			// Raises the stored stars only when the new result is higher and rebuilds the record
			// in the same order. For example, "3-1,5-2," after finishing level 3 with 2 stars
			// becomes "3-2,5-2,".
			for(int i=0;i<entries.Length-1;i++)
				{
					string[] level=entries[i].Split('-');
                    if(level[0].Equals(strLv) && star > int.Parse(level[1]))
					{
						entries[i] = strLv+"-"+star;
					}
                    if (level[0].Equals(strLv))
                        levelFound = true;
					updatedRecord+=entries[i]+",";
				}
            // A level missing from the record is a first completion. It is appended, may queue an
            // unlock dialog and counts toward the completion achievements.
            if (!levelFound)
            {
                updatedRecord += strLv + "-" + star + ",";
                #region Dialog
 
                    // Adds one to the finished-map count to include the level being finished now,
                    // since the updated record is written only further down.
                    if ( PackManager.CountMapFinished() + 1 == Const.NUMUNCLOCKMUL)
                    {
                         onFinishAnimation = ShowDialogMultiplayerUnlocked;
                    }else 
                   if(GameManager.instance.packName == "Rio de Janeiro" && GameManager.instance.levelIndex == Const.UNLOCK_SYDNEY_LEVEL)
                    {
                        onFinishAnimation = ShowDialogSydneyUnlocked;
                    }
                    else
                    if (GameManager.instance.packName == "Sydney" && GameManager.instance.levelIndex == Const.UNLOCK_NEWYORK_LEVEL)
                    {
                        onFinishAnimation = ShowDialogNewYorkUnlocked;
                    }
 #endregion
                    AchievementManager.instance.RegisterEvent(AchievementType.TOTAL_COMPLETE_LEVELS, 0);
				if(star == 3)
				{
					AchievementManager.instance.RegisterEvent(AchievementType.TOTAL_COMPLETED_LEVELS_PERFECT, 0);
				}
            }
            // A second record, keyed by pack name alone, lists finished level numbers as "3-5-".
            // Exact comparison of the split parts keeps level 1 from matching level 12.
            String pack_name = PlayerPrefs.GetString(GameManager.instance.packName,string.Empty);
			string[] pack_arr = pack_name.Split('-');
			bool levelListed = false;
			for(int i=0; i < pack_arr.Length; i++){
				if(pack_arr[i] == strLv){
					levelListed = true;
					break;
				}
			}
			if(levelListed == false){
				pack_name += strLv+"-";
				PlayerPrefs.SetString(GameManager.instance.packName,pack_name);
			}
            PlayerPrefs.SetString(strGameMap,updatedRecord);
            PlayerPrefs.Save();
            
			// Christmas shows its effect on every completion; Tokyo shows its effect only on three
			// stars.
			if(getObjectEffect()!=null)
			{
				if(GameManager.instance.packName == "Tokyo")
				{
					if(GameManager.instance.star ==3)
						getObjectEffect().SetActive(true);
				}else
				{
					getObjectEffect().SetActive(true);
				}
			}
		}
        
		
		if(GameManager.instance.playMode == PlayMode.MULTIPLAY){
			// Makes PlayingTime zero the per-level time before the next level starts counting.
			reset = true;
			SoundManager.instance.loadSoundOneshot(SoundManager.instance.level_complete);
			SendDataToServer();
		}

    }

	/// <summary>
	/// Creates the particle object for the Christmas or Tokyo pack on first use and reuses it
	/// afterwards; every other pack gets null.
	/// </summary>
	GameObject getObjectEffect()
	{
		if(GameManager.instance.packName == "Christmas")
		{
			if(snow==null)snow = (GameObject)Instantiate(Resources.Load("Particles/snow"));
			return snow;
		}else if(GameManager.instance.packName == "Tokyo")
		{
			if(sakura==null)sakura = (GameObject)Instantiate(Resources.Load("Particles/sakura"));
			return sakura;
		}
		return null;
	}

	public override void touchUpChild(){
		
	}

	/// <summary>
	/// Resets the pooled line and fill prefabs, clears grid and circle objects, and hands the final
	/// star count to the UI with the item lists.
	/// </summary>
	public override void onFinishLoadItem(List<Transform> LstLv1,List<Transform> LstLv2,List<Transform> LstLv3,Transform specialItem){
		LinePrefab.instans.resetAll();
		fillPrefab.instans.resetAll();
       
		ObjectManager.instance.removeGrid();
		ObjectManager.instance.removeCircle();
        SoundManager.instance.loadAllSound();
        uiGame.setGameStars(GameManager.instance.star,LstLv1,LstLv2,LstLv3,specialItem);
    }
	
	/// <summary>
	/// The level's time is stored before numCompletePack is incremented, so the count includes this
	/// level. For example, with numberPack 3, finishing the first level sets the count to 1 and
	/// loads listIndexPack[1].
	/// </summary>
	private void SendDataToServer()
	{
		MyDebug.LogI("Send data to server");

		SaveData ();

		MultiplayerManager.instance.numCompletePack ++;

		if(MultiplayerManager.instance.numCompletePack == MultiplayerManager.instance.numberPack)
		{
			// The last level ends the round: the upload watchdog is armed, the turn is marked
			// complete, the timer stops, and results are sent.
			startTimerSendData = true;
			MultiplayerManager.instance.completeTurn = COMPLETETURN.YES;
			uiGame.startTimer = false;
			ShowDialogLoading();
			SendResult ();
			ScreenManager.instance.screenType = ScreenManager.ScreenType.ONLINE;
		}else{
			int i = MultiplayerManager.instance.numCompletePack;
			GameManager.instance.levelIndex = MultiplayerManager.instance.listIndexPack[i];
			// onNextMap must come before loadLevel because it swaps gamescreen, so the next level
			// is built on the screen sliding in.
			onNextMap(null);
			loadLevel(GameManager.instance.levelIndex,GameManager.instance.matrixIndex);

		}
	}

	/// <summary>
	/// Appends to playerData when there is no match yet. Otherwise it writes to playerData or
	/// enemyData depending on whether the local user is the match's playerID or enemyID. A paused
	/// round updates existing entries instead of appending, and exceptions are swallowed.
	/// </summary>
	private void SaveData()
	{
		try{
			if(MultiplayerManager.instance.playerData == null){
				MultiplayerManager.instance.playerData = new List<object>();
			}
			if(MultiplayerManager.instance.enemyData == null){
				MultiplayerManager.instance.enemyData = new List<object>();
			}
			if(MultiplayerManager.instance.currentMatchData ==null){
				SetData(GameManager.instance.levelIndex.ToString(),timeCompletePerPack,MultiplayerManager.instance.playerData);
			}else{
				var matchData = MultiplayerManager.instance.currentMatchData;
				var roundData = MultiplayerManager.instance.currentRoundData;
				if(matchData["playerID"].ToString() == MultiplayerManager.instance.player.Get<string>("userId")){
					if(roundData != null){
						if(roundData.Get<string>("status") == Status.PAUSE.ToString()){
							SetDataPause(GameManager.instance.levelIndex.ToString(),timeCompletePerPack,MultiplayerManager.instance.playerData);
						}else{
							SetData(GameManager.instance.levelIndex.ToString(),timeCompletePerPack,MultiplayerManager.instance.playerData);
						}
					}else{
						SetData(GameManager.instance.levelIndex.ToString(),timeCompletePerPack,MultiplayerManager.instance.playerData);
					}
				}

				if(matchData["enemyID"].ToString() == MultiplayerManager.instance.player.Get<string>("userId")){
					if(roundData != null){
						if(roundData.Get<string>("status") == Status.PAUSE.ToString()){
							SetDataPause(GameManager.instance.levelIndex.ToString(),timeCompletePerPack,MultiplayerManager.instance.enemyData);
						}else{
							SetData(GameManager.instance.levelIndex.ToString(),timeCompletePerPack,MultiplayerManager.instance.enemyData);
						}
					}else{
						SetData(GameManager.instance.levelIndex.ToString(),timeCompletePerPack,MultiplayerManager.instance.enemyData);
					}
				}
			}
		}catch(Exception e)
		{
		}
	}
	
	/// <summary>
	/// Saves the match only when it has unsaved changes, then continues with SendRoundData. Task
	/// continuations run off Unity's main thread, so UI work is queued through DoOnMainThread, and
	/// a failure offers a retry that saves again.
	/// </summary>
	private void SaveMatchAsync(Parse.ParseObject matchData,bool ShowDialogResult)
	{
		if(matchData.IsDirty){
			matchData.SaveAsync().ContinueWith((Task t)=>{
				if(!t.IsFaulted && !t.IsCanceled){
					DoOnMainThread.instans.QueueOnMainThread(()=>
					                                         {
						SendRoundData(matchData,ShowDialogResult);
					});
					MyDebug.LogI("Save match data success");

				}else{

					DoOnMainThread.instans.QueueOnMainThread(()=>{
						ShowPopupRetry(()=>
						{
							ShowDialogLoading();
							SaveMatchAsync(matchData,ShowDialogResult);
						});	
					});

				}
			});
		}else{
			SendRoundData(matchData,ShowDialogResult);
		}
	}
	
	/// <summary>
	/// Moves the match status forward: an OPEN match whose enemyID is not the string "null" becomes
	/// PLAYING, and a NEW match becomes OPEN with playTurn "null". sendDataSuccess stays NO until
	/// the round save succeeds.
	/// </summary>
	public void SendResult(bool ShowDialogResult = true)
	{
		MultiplayerManager.instance.playingMultiplayer = PLAYINGMULTIPLAYER.NO;

		MultiplayerManager.instance.sendDataSuccess = SENDDATASUCCESS.NO;

		ShowDialogLoading();

		var matchData = MultiplayerManager.instance.currentMatchData;
		if (matchData.Get<string> ("enemyID") != "null" && matchData.Get<string> ("status") == Status.OPEN.ToString ()) {
			matchData["status"] = Status.PLAYING.ToString ();

		} else {
			if (matchData.Get<string> ("status") == Status.NEW.ToString ()) {
				matchData["playTurn"] = "null";
				matchData["status"] = Status.OPEN.ToString ();
			}
		}

		SaveMatchAsync (matchData, ShowDialogResult);
	}
	
	/// <summary>
	/// On success, marks the upload done, stops the watchdog, stores the saved round, and starts
	/// the result coroutine on the main thread. On failure, the retry popup saves the same round
	/// again.
	/// </summary>
	private void SaveRoundDataAsync(Parse.ParseObject roundData,bool ShowDailogResult)
	{
		roundData.SaveAsync().ContinueWith((Task t)=>
		{
			if(!t.IsFaulted && !t.IsCanceled){
				MultiplayerManager.instance.sendDataSuccess = SENDDATASUCCESS.YES;
				startTimerSendData = false;
				MultiplayerManager.instance.currentRoundData = roundData;
				DoOnMainThread.instans.QueueOnMainThread(()=>{
						StartCoroutine(ShowResultAndSwitchScene(playTime,ShowDailogResult));
				});

			}else{

				DoOnMainThread.instans.QueueOnMainThread(()=>{
					ShowPopupRetry(()=>
					{
						ShowDialogLoading();
						SaveRoundDataAsync(roundData,ShowDailogResult);
					});	
				});
			}
		});
	}
	
	private void SendRoundData(Parse.ParseObject matchData, bool ShowDailogResult)
	{
		// Clamps the reported time so it never exceeds the round limit.
		if(playTime >= MultiplayerManager.instance.limitPlayTime){
			playTime = MultiplayerManager.instance.limitPlayTime;
		}

		var roundData = MultiplayerManager.instance.currentRoundData;
		roundData["playerData"] = MultiplayerManager.instance.playerData;
		roundData["opponentData"] = MultiplayerManager.instance.enemyData;
		
		// The round becomes PLAYING only when both sides have results. Otherwise it stays OPEN and
		// the local MULTIADS_COUNTER goes up by one.
		if(MultiplayerManager.instance.playerData.Count > 0 && MultiplayerManager.instance.enemyData.Count > 0){
			roundData["status"] = Status.PLAYING.ToString();
		}
		else{
			int count = PlayerPrefs.GetInt("MULTIADS_COUNTER",0) + 1;
			PlayerPrefs.SetInt("MULTIADS_COUNTER", count);
			PlayerPrefs.Save();
			roundData["status"] = Status.OPEN.ToString();
		}
		roundData["dataTimePause"] = string.Empty;

		// Writes playTime to timeCompPlayer or timeCompOpponent depending on which match id is the
		// local user; the opponent side also records its userId.
		if(MultiplayerManager.instance.currentMatchData["playerID"].ToString() == MultiplayerManager.instance.player.Get<string>("userId")){
			roundData["timeCompPlayer"] = playTime;
		}

		if(MultiplayerManager.instance.currentMatchData["enemyID"].ToString() == MultiplayerManager.instance.player.Get<string>("userId")){
			roundData["timeCompOpponent"] = playTime;
			roundData["opponent"] = MultiplayerManager.instance.player.Get<string>("userId");
		}
		SaveRoundDataAsync(roundData,ShowDailogResult);
	}
	
	/// <summary>
	/// The end-round dialog stays unclickable until the match is fetched. On success its button
	/// leads to the multiplayer screen; on failure a retry popup fetches again.
	/// </summary>
	private void FetchMatchDataSync(Parse.ParseObject matchData,UIDialogEndRound endRoundDialogScript)
	{
				matchData.FetchAsync().ContinueWith((t)=>{
						if(!t.IsFaulted && !t.IsCanceled){
									startTimerSendData = false;
									DoOnMainThread.instans.QueueOnMainThread(()=>{
										endRoundDialogScript.enClick = true;
										endRoundDialogScript.Act = SwitchToMultiplayerMainscreen;
									});
								
						}else
						{
							DoOnMainThread.instans.QueueOnMainThread(()=>{
								ShowPopupRetry(()=>
								{
									FetchMatchDataSync(matchData,endRoundDialogScript);
								});	
							});	
						}
						});
	}
	
	IEnumerator ShowResultAndSwitchScene(float result, bool ShowDailogResult)
	{
		// Waits 0.2 seconds before removing the loading dialog and showing the result.
		yield return new WaitForSeconds(0.2f);
		DestroyDialogLoading();

		if(ShowDailogResult){
			
			// Uses the two-sided result dialog only on a replay where both sides have data;
			// otherwise the one-sided dialog shows the local time rounded to one decimal.
			if(MultiplayerManager.instance.rePlay == REPLAY.YES && MultiplayerManager.instance.playerData.Count > 0 && MultiplayerManager.instance.enemyData.Count >0){
				GameObject go = (GameObject)Instantiate (Resources.Load ("Dialog/UIDialogEndRound_2"));
				go.transform.SetParent (uiGame.InstantiateParent.transform, false);
				var currentRoundData = MultiplayerManager.instance.currentRoundData;
				var currentMatchData = MultiplayerManager.instance.currentMatchData;
				float timePlayer = currentRoundData.Get<float>("timeCompPlayer");
				float timeOpponent = currentRoundData.Get<float>("timeCompOpponent");
				int currentRound = int.Parse(currentRoundData.Get<string>("Turn"));
				var endRoundDialogScript = go.GetComponent<UIDialogEndRound>();
				endRoundDialogScript.SetRound(currentRound);
				
				// When the whole seconds match, both times are truncated to two decimals so the
				// dialog can tell them apart. For example, 12.348 and 12.341 both become 12.34.
				if((int)timePlayer == (int)timeOpponent){
					timePlayer = Mathf.FloorToInt(timePlayer*100)/100f;
					timeOpponent = Mathf.FloorToInt(timeOpponent*100)/100f;
				}
				
				// Swaps the two times when the local user is the enemy, so the player slot always
				// shows the local user's time.
				if(currentMatchData.Get<string>("playerID") == MultiplayerManager.instance.player.Get<string>("userId")){
					endRoundDialogScript.SetTimePlayer(timePlayer);
					endRoundDialogScript.SetTimeOpponent(timeOpponent);
				}else{
					endRoundDialogScript.SetTimePlayer(timeOpponent);
					endRoundDialogScript.SetTimeOpponent(timePlayer);
				}
				
				if(currentRoundData.Get<string>("winner") == MultiplayerManager.instance.player.Get<string>("userId")){
					endRoundDialogScript.SetTitleWin(currentRoundData.Get<string>("packName"));
					// Points come from ROUND_SCORES at round minus one, so round 1 reads index 0;
					// a loss or draw gives 0.
					endRoundDialogScript.SetPointsGain(Const.ROUND_SCORES[currentRound - 1]);
				}else if(currentRoundData.Get<string>("winner") == MultiplayerManager.instance.enemy.Get<string>("userId")){
					endRoundDialogScript.SetTitleLost(currentRoundData.Get<string>("packName"));
					endRoundDialogScript.SetPointsGain(0);
				}else{
					endRoundDialogScript.SetTitleDraw(currentRoundData.Get<string>("packName"));
					endRoundDialogScript.SetPointsGain(0);
				}
				
				endRoundDialogScript.enClick= false;
				
				var matchData = MultiplayerManager.instance.currentMatchData;
				FetchMatchDataSync(matchData,endRoundDialogScript);
			 
			}else{
				
				GameObject go = (GameObject)Instantiate (Resources.Load ("Dialog/UIDialogEndRound_1"));
				go.transform.SetParent (uiGame.InstantiateParent.transform, false);
				var scriptEndRound1 = go.GetComponent<UIDialogEndRound1>();
				scriptEndRound1.SetRound(MultiplayerManager.instance.currentRoundData.Get<string>("Turn"));
				scriptEndRound1.SetTime(System.Math.Round(result, 1).ToString());
				scriptEndRound1.Act = SwitchToMultiplayerMainscreen;
			}
		}else{
			SwitchToMultiplayerMainscreen();
		}
	}
	
	
	/// <summary>
	/// Shows the larger of the two stored times when either is above zero, otherwise the default
	/// start text. pauseGame stays on until the GO button runs CloseDialogStaring.
	/// </summary>
	public void ShowDialogStarting()
	{
		reset = true;
		var roundData = MultiplayerManager.instance.currentRoundData;
		float timePlayer  = roundData.Get<float>("timeCompPlayer");
		float timeOpponent = roundData.Get<float>("timeCompOpponent");
		string currentRound = roundData.Get<string>("Turn");
		
		float timeOpponentResult = Mathf.Max(timePlayer,timeOpponent);
		GameObject go = (GameObject)Instantiate(Resources.Load("dialog/UIDialogStartGameMulti"));
		go.transform.SetParent (uiGame.InstantiateParent.transform, false);
		var startDialog = go.GetComponent<UIDialogForMulti>();
		startDialog.SetTitle(string.Format("<color=#DD6857FF>ROUND {0}</color>",currentRound));
		if(timeOpponentResult > Mathf.Epsilon)
			startDialog.SetText(string.Format(Texts.TXT_DIALOG_MULTIPLAYER_STARTGAME_OPPONENTTIME,System.Math.Round(timeOpponentResult,1)));
		else
			startDialog.SetText(Texts.TXT_DIALOG_MULTIPLAYER_STARTGAME_CONTENT);
		startDialog.Act = CloseDialogStaring;//bắt đầu tính thời gian
		startDialog.SetTextButton("GO");
		pauseGame = true;
	}
	
	/// <summary>
	/// These three unlock dialogs differ only in their text. Each clears onFinishAnimation first so
	/// it is not queued again.
	/// </summary>
	public void ShowDialogMultiplayerUnlocked()
    {
        onFinishAnimation = null;

        GameObject go = (GameObject)Instantiate(Resources.Load("dialog/UIDialogForMulti"));
        go.transform.SetParent(uiGame.InstantiateParent.transform, false);
        go.GetComponent<UIDialogForMulti>().SetTitle(Texts.TXT_DIALOG_TITLE_CONGRATULATIONS);
        go.GetComponent<UIDialogForMulti>().SetText(Texts.TXT_DIALOG_MULTIPLAYER_UNLOCKED_CONTENT);
        go.GetComponent<UIDialogForMulti>().text.alignment = TextAnchor.MiddleCenter;
        go.GetComponent<UIDialogForMulti>().buttonText.text = Texts.TXT_DIALOG_BUTTON_CONTINUE;
    }
    public void ShowDialogSydneyUnlocked()
    {
        onFinishAnimation = null;

        GameObject go = (GameObject)Instantiate(Resources.Load("dialog/UIDialogForMulti"));
        go.transform.SetParent(uiGame.InstantiateParent.transform, false);
        go.GetComponent<UIDialogForMulti>().SetTitle(Texts.TXT_DIALOG_TITLE_CONGRATULATIONS);
        go.GetComponent<UIDialogForMulti>().SetText(Texts.TXT_DIALOG_SYDNEY_UNLOCKED_CONTENT);
        go.GetComponent<UIDialogForMulti>().text.alignment = TextAnchor.MiddleCenter;
        go.GetComponent<UIDialogForMulti>().buttonText.text = Texts.TXT_DIALOG_BUTTON_CONTINUE;
    }
    public void ShowDialogNewYorkUnlocked()
    {
        onFinishAnimation = null;

        GameObject go = (GameObject)Instantiate(Resources.Load("dialog/UIDialogForMulti"));
        go.transform.SetParent(uiGame.InstantiateParent.transform, false);
        go.GetComponent<UIDialogForMulti>().SetTitle(Texts.TXT_DIALOG_TITLE_CONGRATULATIONS);
        go.GetComponent<UIDialogForMulti>().SetText(Texts.TXT_DIALOG_NEWYORK_UNLOCKED_CONTENT);
        go.GetComponent<UIDialogForMulti>().text.alignment = TextAnchor.MiddleCenter;
        go.GetComponent<UIDialogForMulti>().buttonText.text = Texts.TXT_DIALOG_BUTTON_CONTINUE;
    }
	
	/// <summary>
	/// Appends one single-key dictionary mapping the level index to its time, such as {"12": 34.5};
	/// exceptions are swallowed.
	/// </summary>
	private void SetData(string levelindex, float time, IList<object> LData)
	{
		try
		{
			var LevelItem = new Dictionary<string, object>()
			{
				{levelindex, time}
			};
			LData.Add(LevelItem);
		}catch(Exception e)
		{
		}
	}
	
	/// <summary>
	/// Overwrites the time in every entry keyed by this level and never adds entries;
	/// SaveDataPauseGame is what creates those entries beforehand.
	/// </summary>
	private void SetDataPause(string levelindex,float time, IList<object> LData)
	{
		foreach (var map in LData)
		{
			var entry = map as IDictionary<string, object>;
			if(entry.ContainsKey(levelindex)){
				entry[levelindex] = time;
			}
		}
	}
	
	/// <summary>
	/// Runs every multiplayer frame. When the cumulative playTime reaches the limit, it is clamped,
	/// every level is recorded with that time, and the result is sent. The time label refreshes
	/// even when the timer is stopped.
	/// </summary>
	private void PlayingTime()
	{
		if(uiGame.startTimer)
		{
			if(reset){//reset lại khi setup pack new
				timeCompletePerPack = 0;
				reset = false;
				uiGame.startTimer = false;
			}else{
				playTime = playTime + Time.deltaTime;
				timeCompletePerPack = timeCompletePerPack + Time.deltaTime; 
				if(playTime >= MultiplayerManager.instance.limitPlayTime){
					uiGame.startTimer = false;
					playTime = MultiplayerManager.instance.limitPlayTime;
					reEditData();
					SendResult();
				}
				
			}
		}
		uiGame.imageMultiplayer.GetComponent<ImageMultiplayer>().SetTextPlayTime(playTime);
	}  
	
	/// <summary>
	/// Rebuilds the local user's list with one entry per round level, each set to playTime, for at
	/// most min(numberPack, listIndexPack.Count) levels. For example, numberPack 3 with 5 listed
	/// levels writes 3 entries.
	/// </summary>
	public void reEditData()
	{
		int count = 0;
		if(MultiplayerManager.instance.playerData == null){
			MultiplayerManager.instance.playerData = new List<object>();
		}
		if(MultiplayerManager.instance.enemyData == null){
			MultiplayerManager.instance.enemyData = new List<object>();
		}
		if(MultiplayerManager.instance.numberPack <MultiplayerManager.instance.listIndexPack.Count){
			count = MultiplayerManager.instance.numberPack;
		}else{
			count = MultiplayerManager.instance.listIndexPack.Count;
		}

		if(MultiplayerManager.instance.currentMatchData ==null){
			MultiplayerManager.instance.playerData.Clear();
			for(int i=0;i<count;i++){
				SetData(MultiplayerManager.instance.listIndexPack[i].ToString(),playTime,MultiplayerManager.instance.playerData);
			}
		}else{
			var matchData = MultiplayerManager.instance.currentMatchData;
			if(matchData["playerID"].ToString() == MultiplayerManager.instance.player.Get<string>("userId")){
				MultiplayerManager.instance.playerData.Clear();
				for(int i=0;i<count;i++){
					SetData(MultiplayerManager.instance.listIndexPack[i].ToString(),playTime,MultiplayerManager.instance.playerData);
				}
			}
			
			if(matchData["enemyID"].ToString() == MultiplayerManager.instance.player.Get<string>("userId")){
				MultiplayerManager.instance.enemyData.Clear();
				for(int i=0;i<count;i++){
					SetData(MultiplayerManager.instance.listIndexPack[i].ToString(),playTime,MultiplayerManager.instance.enemyData);
				}
			}
		}
	}
	
	/// <summary>
	/// Pads the local user's list with zero-time entries from its current length up to the round's
	/// level count. For example, 1 entry with a count of 3 adds listIndexPack[1] and
	/// listIndexPack[2].
	/// </summary>
	public void SaveDataPauseGame()
	{
		int count = 0;
		
		if(MultiplayerManager.instance.playerData == null){
			MultiplayerManager.instance.playerData = new List<object>();
		}
		if(MultiplayerManager.instance.enemyData == null){
			MultiplayerManager.instance.enemyData = new List<object>();
		}


		if(MultiplayerManager.instance.numberPack <MultiplayerManager.instance.listIndexPack.Count){
			count = MultiplayerManager.instance.numberPack;
		}else{
			count = MultiplayerManager.instance.listIndexPack.Count;
		}

		if(MultiplayerManager.instance.currentMatchData == null){
			int start = MultiplayerManager.instance.playerData.Count > 0 ? MultiplayerManager.instance.playerData.Count : 0;
			for(int i=start;i<count;i++){
				SetData(MultiplayerManager.instance.listIndexPack[i].ToString(),0,MultiplayerManager.instance.playerData);
			}
		}else{
			var matchData = MultiplayerManager.instance.currentMatchData;
			if(matchData["playerID"].ToString() == MultiplayerManager.instance.player.Get<string>("userId")){

				int start = MultiplayerManager.instance.playerData.Count > 0 ? MultiplayerManager.instance.playerData.Count : 0;
				for(int i=start;i<count;i++){
					SetData(MultiplayerManager.instance.listIndexPack[i].ToString(),0,MultiplayerManager.instance.playerData);
				}
			}
			
			if(matchData["enemyID"].ToString() == MultiplayerManager.instance.player.Get<string>("userId")){
				int start = MultiplayerManager.instance.enemyData.Count > 0 ? MultiplayerManager.instance.enemyData.Count : 0;
				for(int i=start;i<count;i++){
					SetData(MultiplayerManager.instance.listIndexPack[i].ToString(),0,MultiplayerManager.instance.enemyData);
				}
			}
		}
	}
	
	/// <summary>
	/// Truncates playTime toward zero, so 12.9 seconds becomes "12".
	/// </summary>
	private string showText(float val){
		return ((int)playTime).ToString();
	}
	
	/// <summary>
	/// Runs when the start dialog's GO is pressed: it unpauses, starts the round timer, marks
	/// multiplayer as playing, and pops in the circles.
	/// </summary>
	private void CloseDialogStaring()
	{
		pauseGame = false;
		uiGame.startTimer = true;
		MultiplayerManager.instance.playingMultiplayer =PLAYINGMULTIPLAYER.YES;
		packLoadAnimation ();
	}
	
	private void SwitchToMultiplayerMainscreen()
	{
		GameManager.instance.reParentForMulti();
		ADSManager.instance.HideBanner();
		uiGame.ShowDialogLoading();
		// Frees assets no longer referenced before the Multiplayer scene loads.
		Resources.UnloadUnusedAssets();
		SceneManager.LoadScene("Multiplayer");
	}
	
	private void PopupErrorDialog(string str){
		GameObject go = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogOk"));
		go.transform.SetParent (uiGame.InstantiateParent.transform, false);
		go.GetComponent<UIDialogOK>().SetText(str);
	}
	
	public void ShowDialogLoading()
	{
		if(DialogLoading == null){
			DialogLoading = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogLoadingMulti"));
			DialogLoading.transform.SetParent (UIGameManager.instance.InstantiateParent.transform, false);
		}
	}

	public void DestroyDialogLoading()
	{
		if(DialogLoading != null){
			Destroy(DialogLoading);
			DialogLoading = null;
		}
	}
	
	/// <summary>
	/// A paused round resumes with playTime set to the seconds elapsed since the stored
	/// dataTimePause on the local clock; for example, a pause 90 seconds ago gives 90. Other
	/// statuses start at 0, and a missing round leaves playTime unchanged.
	/// </summary>
	private void checkPause()
	{
		if(MultiplayerManager.instance.currentRoundData!=null)
		{
			if(MultiplayerManager.instance.currentRoundData.Get<string>("status") == Status.PAUSE.ToString()){
				DateTime oldDate = DateTime.Parse (MultiplayerManager.instance.currentRoundData.Get<string>("dataTimePause"));
				TimeSpan elapsed = DateTime.Now - oldDate;
				playTime = (float)elapsed.TotalSeconds;
			}else{
				playTime = 0;
			}
		}
	}
	
	/// <summary>
	/// Stops the watchdog and removes the loading dialog while the popup is open. Retry runs
	/// onRetry and then re-arms the watchdog, so another 5 seconds without success brings the popup
	/// back.
	/// </summary>
	private void ShowPopupRetry(Action onRetry)
	{
		MyDebug.LogI("ShowPopupRetry");
		startTimerSendData = false;
		DestroyDialogLoading();
		GameObject go = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogOK"));	
		go.transform.SetParent (uiGame.InstantiateParent.transform, false);
		go.GetComponent<UIDialogOK>().text.text = "Connection error!";
		go.GetComponent<UIDialogOK>().buttonText.text = "Retry";
		go.GetComponent<UIDialogOK>().Act = ()=>
		{
			onRetry();
			startTimerSendData = true;
		};
	}
}
