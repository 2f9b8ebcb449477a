using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;

public class LevelSelection : MonoBehaviour
{
    private const int CONST_DISPLAY = 1325;
    public int numberTransformGid;
    private int gridCount;
    private float swipeDistan = 100;
    private int numFocus = 100;
    private Vector2 delta = Vector2.zero;
    public bool moved;
    public List<GameObject> Display;
    public Sprite[] ImageStars;
    private List<GameObject> backupDislay;
    public GameObject btnPack;
    private GameObject[] DisplayTmp;

    int currentPackIndex = 1;
    float DowX, touchDownX, UpX;
    int indexDis;
    GameObject indexDisplay, nextDisplay;
    bool onehit, up, changedIndex;

    string[] SaigonLevelHeaders = { "5x5 (Easy)", "6x6", "7x7 (Medium)", "8x8", "9x9 (Hard)" };
    string[] DaNangLevelHeaders = { "6x6 (Easy)", "7x7 (Medium)", "8x8", "9x9 (Hard)", "10x10" };
    string[] KidLevelHeaders = { "5x5", "5x5", "6x6", "6x6", "5x5 Bridge", "6x6 Bridge" };
    string[] AmsterdamLevelHeaders = { "5x5(Easy)", "6x6", "7x7(Medium)", "8x8", "9x9(Hard)" };

    Vector2 vectorTmp = Vector2.zero;
    private float W = 250f;
    private float H = 300f;
    private float GidW = 1250;
    private float GidH = 1500;


    void Awake()
    {
        init();
    }

    void Start()
    {
        if (GameManager.instance.packName != string.Empty)
        {
            setNumberGid(GameManager.instance.GetTotalLevelsInPack() / 25);
            setDisplayIndex(GameManager.instance.packIndex);
        }

        if (GameManager.instance.playStyle == PlayType.MENU)
        {
            GameManager.instance.packIndex = 1;
            this.transform.parent.gameObject.SetActive(false);
        }
    }

    void init()
    {
        backupDislay = new List<GameObject>();
        for (int i = 0; i < Display.Count; i++)
        {
            backupDislay.Add(Display[i]);
        }

        indexDisplay = Display[indexDis];
        for (int i = 0; i < 3; i++)
        {
            InitializeItemsLevel(btnPack, 25, 195, 195, 20, 5, Display[i], i);
        }
        DisplayTmp = new GameObject[Display.Count];
    }

    public void setNumberGid(int num)
    {
        numberTransformGid = num;
        gridCount = num;
    }

    public void loadallstar()
    {
        for (int i = 0; i < 3; i++)
        {
            loadstar(Display[i], i + 1);
        }
    }

    void Update()
    {
        if (GameManager.instance.stateType != StateType.CHOOSELEVEL)
            return;

#if UNITY_ANDROID || UNITY_IOS
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                moved = false;
                Camera cam = Camera.main;
                Vector3 clickVector3 = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
                delta = clickVector3 - indexDisplay.transform.localPosition;
                DowX = clickVector3.x;
                touchDownX = clickVector3.x;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Stationary || Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Camera cam = Camera.main;
                Vector3 clickVector3 = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
                if (Mathf.Abs(DowX - clickVector3.x) > numFocus && !onehit)
                {
                    if (Mathf.Abs(DowX - clickVector3.x) <= numFocus * 2)
                    {
                        DowX = clickVector3.x;
                        onehit = true;
                    }
                    indexDisplay.transform.localPosition = setVecTorTmp(DowX - delta.x, 0);
                    float tmpd = clickVector3.x - DowX;
                    DowX += numFocus * (tmpd / Mathf.Abs(tmpd));
                    focusIndexObj();
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    if (Mathf.Abs(clickVector3.x - touchDownX) >= 15)
                    {
                        moved = true;
                    }
                    DowX = clickVector3.x;
                    if (indexDisplay.transform.localPosition.x != clickVector3.x - delta.x)
                    {
                        indexDisplay.transform.localPosition = setVecTorTmp(clickVector3.x - delta.x, 0);
                        focusIndexObj();
                    }
                }
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                Camera cam = Camera.main;
                Vector3 clickVector3 = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
                up = true;
                mouseUp(clickVector3);
            }
        }
        else if (up)
        {
            if (Mathf.Abs(DowX - UpX) <= numFocus || changedIndex)
            {
                up = false;
            }
        }
#endif
    }

    void mouseUp(Vector3 p)
    {
        changedIndex = false;
        onehit = false;
        UpX = p.x;
        if (indexDisplay.transform.localPosition.x < -swipeDistan && !indexDisplay.Equals(Display[Display.Count - 1]))
        {

            currentPackIndex++;
            GameManager.instance.packIndex = currentPackIndex;
            changedIndex = true;
#if UNITY_TVOS
		Debug.Log ("mouseUp" + GameManager.instance.packName + "" + GameManager.instance.matrixIndex);
#endif
            switch (GameManager.instance.packName)
            {
                case "Pisa":
                case "Christmas":
                case "Saigon":
                    GameManager.instance.matrixIndex += 1;
                    break;
				case "Da Nang":
	                GameManager.instance.matrixIndex += 1;
	                break;
                case "Tokyo":
                    if (currentPackIndex > 3)
                    {
                        GameManager.instance.matrixIndex = 9;
                    }
                    else
                    {
                        GameManager.instance.matrixIndex = 8;
                    }
                    break;
                case "London":
                case "Paris":
                    GameManager.instance.matrixIndex = (currentPackIndex < 3) ? 8 : (currentPackIndex >= 3 && currentPackIndex < 5) ? 9 : 10;
                    break;
                default:
                    break;
            }

            if (indexDisplay.Equals(Display[0]) || (numberTransformGid == 3))
            {
                changeIndexDislay(indexDis + 1);
                indexDis += 1;
            }

            else
            {
                numberTransformGid -= 1;
                GameObject tmp = Display[0];
                Display.RemoveAt(0);
                Display.Add(tmp);
                changeIndexDislay(indexDis);

                Text textTmp = Display[Display.Count - 1].GetComponentInChildren<Text>();
                textTmp.text = "" + (currentPackIndex + (Display.Count - 1 - indexDis));

				switch (GameManager.instance.packName) {
				case "Da Nang":
					textTmp.text = DaNangLevelHeaders [currentPackIndex + (Display.Count - 2 - indexDis)];
					break;
				case "Saigon":
					textTmp.text = SaigonLevelHeaders[currentPackIndex + (Display.Count - 2 - indexDis)];
					break;
				case "Kid":
					textTmp.text = KidLevelHeaders[currentPackIndex + (Display.Count - 2 - indexDis)];
					break;
				case "Amsterdam":
					textTmp.text = AmsterdamLevelHeaders[currentPackIndex + (Display.Count - 2 - indexDis)];
					break;
				default:
					textTmp.text = "";
					break;
				}
                loadstar(Display[Display.Count - 1], currentPackIndex + (Display.Count - 1 - indexDis));
            }
            delta = p - indexDisplay.transform.localPosition;
        }

        else if (indexDisplay.transform.localPosition.x > swipeDistan && !indexDisplay.Equals(Display[0]))
        {
            currentPackIndex--;
            GameManager.instance.packIndex = currentPackIndex;
            changedIndex = true;
#if UNITY_TVOS
		Debug.Log ("mouseUp" + GameManager.instance.packName + "" + GameManager.instance.matrixIndex);
#endif
            switch (GameManager.instance.packName)
            {
                case "Pisa":
                case "Saigon":
                case "Christmas":
                    GameManager.instance.matrixIndex -= 1;
                    break;
				case "Da Nang":
					GameManager.instance.matrixIndex -= 1;
					break;
                case "Tokyo":
                    if (currentPackIndex > 3)
                    {
                        GameManager.instance.matrixIndex = 9;
                    }
                    else
                    {
                        GameManager.instance.matrixIndex = 8;
                    }
                    break;
                case "London":
                case "Paris":
                    GameManager.instance.matrixIndex = (currentPackIndex < 3) ? 8 : (currentPackIndex >= 3 && currentPackIndex < 5) ? 9 : 10;
                    break;
                default:
                    break;
            }
            if (indexDisplay.Equals(Display[Display.Count - 1]) || (numberTransformGid == gridCount))
            {
                changeIndexDislay(indexDis - 1);
                delta = p - indexDisplay.transform.localPosition;
                indexDis -= 1;
            }

            else
            {
                numberTransformGid += 1;
                DisplayTmp[0] = Display[Display.Count - 1];

                for (int i = 0; i < Display.Count - 1; i++)
                {
                    DisplayTmp[i + 1] = Display[i];
                    Display[i] = DisplayTmp[i];
                }

                Display[Display.Count - 1] = DisplayTmp[DisplayTmp.Length - 1];
                changeIndexDislay(indexDis);

                Text textTmp = Display[0].GetComponentInChildren<Text>();
                textTmp.text = "" + (currentPackIndex - indexDis);

				switch (GameManager.instance.packName) {
				case "Da Nang":
					textTmp.text = DaNangLevelHeaders[currentPackIndex - indexDis - 1];
					break;
				case "Saigon":
					textTmp.text = SaigonLevelHeaders[currentPackIndex - indexDis -1];
					break;
				case "Kid":
					textTmp.text = KidLevelHeaders[currentPackIndex-indexDis-1];
					break;
				case "Amsterdam":
					textTmp.text = AmsterdamLevelHeaders[currentPackIndex-indexDis-1];
					break;
				default:
					textTmp.text = "";
					break;
				}
                loadstar(Display[0], currentPackIndex - indexDis);
            }
        }
        else
        {
            changeIndexDislay(indexDis);
        }
    }

    void changeIndexDislay(int index)
    {
        if (indexDisplay != null)
        {
            btnLevel[] btns = indexDisplay.GetComponentsInChildren<btnLevel>();
            for (int i = 0; i < btns.Length; i++)
            {
                btns[i].interactable = false;
            }
        }

        indexDisplay = Display[index];
        Go.to(indexDisplay.transform, .15f, new GoTweenConfig().localPosition(new Vector2(0, 0)).setEaseType(GoEaseType.Linear)).setOnUpdateHandler(delegate (AbstractGoTween c)
        {
            focusIndexObj();
        });

        if (indexDisplay != null)
        {
            btnLevel[] btns = indexDisplay.GetComponentsInChildren<btnLevel>();
            for (int i = 0; i < btns.Length; i++)
            {
                if (btns[i].transform.GetChild(2).gameObject.activeInHierarchy)
                {
                    btns[i].interactable = false;
                }
                else
                {
                    btns[i].interactable = true;
                }
            }
        }
    }

    Vector2 setVecTorTmp(float x, float y)
    {
        vectorTmp.x = x;
        vectorTmp.y = y;
        return vectorTmp;
    }

    void focusIndexObj()
    {
        Vector2 pos = indexDisplay.transform.localPosition;

        if (indexDisplay.Equals(Display[0]))
        {
            Display[indexDis + 1].transform.localPosition = setVecTorTmp(pos.x + CONST_DISPLAY, 0);
            Display[indexDis + 2].transform.localPosition = setVecTorTmp(pos.x + CONST_DISPLAY * 2, 0);
        }
        else if (indexDisplay.Equals(Display[Display.Count - 1]))
        {
            Display[indexDis - 1].transform.localPosition = setVecTorTmp(pos.x - CONST_DISPLAY, 0);
            Display[indexDis - 2].transform.localPosition = setVecTorTmp(pos.x - CONST_DISPLAY * 2, 0);
        }
        else
        {
            Display[indexDis - 1].transform.localPosition = setVecTorTmp(pos.x - CONST_DISPLAY, 0);
            Display[indexDis + 1].transform.localPosition = setVecTorTmp(pos.x + CONST_DISPLAY, 0);
        }
    }

    public void resetall()
    {
        numberTransformGid = gridCount;
        currentPackIndex = 1;
        indexDis = 0;
        resetParam();

        Display.Clear();
        for (int i = 0; i < backupDislay.Count; i++)
        {
            Display.Add(backupDislay[i]);
            Display[i].transform.localPosition = setVecTorTmp(i * CONST_DISPLAY, 0);

            switch (GameManager.instance.packName)
            {
                case "Saigon":
                    Display[i].GetComponentInChildren<Text>().text = SaigonLevelHeaders[i];
                    break;
				case "Da Nang":
					Display[i].GetComponentInChildren<Text>().text = DaNangLevelHeaders[i];
					break;
				case "Kid":
					Display[i].GetComponentInChildren<Text>().text = KidLevelHeaders[i];
					break;
				case "Amsterdam":
					Display[i].GetComponentInChildren<Text>().text = AmsterdamLevelHeaders[i];
					break;
				default:
					Display[i].GetComponentInChildren<Text>().text = "";
					break;
            }
        }

        changeIndexDislay(indexDis);
    }

    void focusMid(int index)
    {
        numberTransformGid = gridCount - (index - 2);
        currentPackIndex = index;
        indexDis = 1;
        resetParam();

        for (int i = 0; i < Display.Count; i++)
        {
            Display[i].transform.localPosition = setVecTorTmp(i * CONST_DISPLAY - CONST_DISPLAY, 0);
            switch (GameManager.instance.packName)
            {
                case "Saigon":
                    Display[i].GetComponentInChildren<Text>().text = SaigonLevelHeaders[index + i - 2];
                    break;
				case "Da Nang":
					Display[i].GetComponentInChildren<Text>().text = DaNangLevelHeaders[index + i - 2];
					break;
				case "Kid":
					Display[i].GetComponentInChildren<Text>().text = KidLevelHeaders[index + i - 2];
					break;
				case "Amsterdam":
					Display[i].GetComponentInChildren<Text>().text = AmsterdamLevelHeaders[index + i - 2];
					break;
				default:
					Display[i].GetComponentInChildren<Text>().text = "";
					break;
            }

            loadstar(Display[i], index + i - 1);
        }

        changeIndexDislay(indexDis);
    }

    public void focusLast()
    {
        numberTransformGid = 3;
        currentPackIndex = gridCount;
        indexDis = 2;
        resetParam();

        for (int i = Display.Count - 1; i >= 0; i--)
        {
            Display[i].transform.localPosition = setVecTorTmp((i + 1) * CONST_DISPLAY - CONST_DISPLAY * Display.Count, 0);

            switch (GameManager.instance.packName)
            {
                case "Saigon":
                    Display[i].GetComponentInChildren<Text>().text = SaigonLevelHeaders[i + (gridCount - 3)];
                    break;
				case "Da Nang":
					Display[i].GetComponentInChildren<Text>().text = DaNangLevelHeaders[i + (gridCount - 3)];
					break;
				case "Kid":
					Display[i].GetComponentInChildren<Text>().text = KidLevelHeaders[i+(gridCount-3)];
					break;
				case "Amsterdam":
					Display[i].GetComponentInChildren<Text>().text = AmsterdamLevelHeaders[i+(gridCount-3)];
					break;
				default:
					Display[i].GetComponentInChildren<Text>().text = "";
					break;
            }

            loadstar(Display[i], i + (gridCount - 2));
        }

        changeIndexDislay(indexDis);
    }

    public void setDisplayIndex(int index)
    {
        if (index == 1)
        {
            loadstar(indexDisplay, GameManager.instance.packIndex);
            loadallstar();
            resetall();
        }
        else if (index == gridCount)
        {
            focusLast();
        }
        else
        {
            focusMid(index);
        }
    }

    public void resetParam()
    {
        delta = Vector2.zero;
        DowX = UpX = 0;
        onehit = up = false;
        changedIndex = true;
    }

    public void onPackBackClick(GameObject MenuBack)
    {
        SoundManager.instance.SoundButton();

        GameManager.instance.stateType = StateType.MENUPACK;
        resetall();
        ScreenManager.instance.menuIndex.SetActive(false);
        MenuBack.SetActive(true);
        ScreenManager.instance.menuIndex = MenuBack;

        ScreenManager.instance.screenType = ScreenManager.ScreenType.PACKMENU;
        ScreenManager.instance.preScreen.RemoveAt(ScreenManager.instance.preScreen.Count - 1);
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_MenuVsSaigon);
    }

    public void loadstar(GameObject display, int packindex)
    {
        resetStars(display, packindex);

        string maps = PlayerPrefs.GetString(GameManager.instance.packName + "" + packindex, "1-0,");


        string[] arrmaps = maps.Split(',');
        int numlevel = 1;
        int numstar = -1;

        string levelFinished = PlayerPrefs.GetString(GameManager.instance.packName, string.Empty);
        string[] finishedLevels = levelFinished.Split('-');
        Dictionary<int, bool> finishedDic = new Dictionary<int, bool>();
        foreach (string a in finishedLevels)
        {
            if (a != string.Empty)
            {
                finishedDic[int.Parse(a)] = true;
            }
        }
        for (int i = 0; i < arrmaps.Length - 1; i++)
        {
            string[] levelscore = arrmaps[i].Split('-');
            numlevel = int.Parse(levelscore[0]);
            numlevel = (numlevel % 25 == 0) ? 25 : numlevel % 25;
            numstar = int.Parse(levelscore[1]);
            Transform trans = display.transform.GetChild(numlevel);
            Transform s_star = trans.GetChild(1);

            s_star.GetComponent<SpriteRenderer>().sprite = ImageStars[numstar];
            if (numstar == 0 && packindex == 1)
            {
                trans.GetChild(2).gameObject.SetActive(false);
                trans.GetChild(0).gameObject.SetActive(true);
            }
            else if (numstar > 0)
            {
                trans.GetChild(2).gameObject.SetActive(false);
                trans.GetChild(0).gameObject.SetActive(true);
            }
        }
        int levelIndexPrevious = (packindex - 1) * 25;
        if (levelIndexPrevious > 0 && finishedDic.ContainsKey(levelIndexPrevious))
        {
            Transform trans = display.transform.GetChild(1);
            trans.GetChild(2).gameObject.SetActive(false);
            trans.GetChild(0).gameObject.SetActive(true);
        }
        for (int i = 1; i < 25; i++)
        {
            int levelIndex = levelIndexPrevious + i; //one-based index
            int levelIndexNext = levelIndex + 1; //one-based index
            if (finishedDic.ContainsKey(levelIndex))
            {
                levelIndexNext = levelIndexNext - 1;
                levelIndexNext = levelIndexNext % 25;
                levelIndexNext = levelIndexNext + 1;
                Transform trans = display.transform.GetChild(levelIndexNext);
                trans.GetChild(2).gameObject.SetActive(false);
                trans.GetChild(0).gameObject.SetActive(true);
            }
        }
    }
    private int countLevelFinished()
    {
        string levelFinished = PlayerPrefs.GetString(GameManager.instance.packName, string.Empty);
        int count = levelFinished.Split('-').Length; //string.Empty.Split('-') will result in 1 element array
        return count > 0 ? count - 1 : 0;
    }

    public GameObject getDisplayIndex()
    {
        return indexDisplay;
    }

    public int getPackIndex()
    {
        return currentPackIndex;
    }

    void resetStars(GameObject display, int packindex)
    {
        int numitem = 25;
        for (int i = 0; i < numitem; i++)
        {
            Transform trans = display.transform.GetChild(i + 1);
            Transform s_star = trans.GetChild(1);

            int indexColor = (packindex - 1) % GameManager.instance.Lcolor.Count;
            trans.gameObject.name = "" + ((packindex - 1) * numitem + (i + 1));
            trans.GetChild(0).GetComponent<TextMesh>().text = "" + ((packindex - 1) * numitem + (i + 1));
            btnLevel btn = trans.GetComponentInChildren<btnLevel>();
            btn.normalColor = GameManager.instance.Lcolor[indexColor];

			switch (GameManager.instance.packName) {
				case "Pisa":
					s_star.GetComponent<SpriteRenderer>().sprite = ImageStars [0];
					
					trans.GetChild (2).gameObject.SetActive (true);
					trans.GetChild (0).gameObject.SetActive (false);
					break;
				case "Tokyo":
				case "Paris":
				case "London":
				case "HongKong":
					s_star.GetComponent<SpriteRenderer>().sprite = ImageStars[0];

					trans.GetChild(2).gameObject.SetActive(true);
					trans.GetChild(0).gameObject.SetActive(false);

					break;
				case "Saigon":
				case "Da Nang":
				case "Amsterdam":
				case "Kid":
					trans.GetChild(2).gameObject.SetActive(false);
					trans.GetChild(0).gameObject.SetActive(true);
					s_star.GetComponent<SpriteRenderer>().sprite = ImageStars[0];
					break;
				default:
					s_star.GetComponent<SpriteRenderer>().sprite = ImageStars[0];
					trans.GetChild(2).gameObject.SetActive(true);
					trans.GetChild(0).gameObject.SetActive(false);
					break;
			}
        }
    }

    GameObject[] InitializeItemsLevel(GameObject prefab, int numItems, int itemWidth, int itemHeight, int padding, int cols, GameObject containerPack, int packnum)
    {
        string maploaded = PlayerPrefs.GetString("PACK" + GameManager.instance.matrixIndex, "");
        //Array where manually added elements will be stored
        GameObject[] container = new GameObject[numItems];


        int xIndex = 0;
        int yIndex = 0;
        for (int i = 1; i <= numItems; i++)
        {
            GameObject item = InitUIElement(prefab, containerPack.transform);
            item.name = "" + ((packnum) * 25 + i);
            item.GetComponentInChildren<TextMesh>().text = "" + ((packnum) * 25 + i);
            xIndex = (i - 1) % 5;
            yIndex = 4 - (i - 1) / 5;
            item.transform.localPosition = MatrixToPixel(xIndex, yIndex);

            container[i - 1] = item;
            if (maploaded.Contains(("" + i)))
            {
                item.GetComponentsInChildren<Image>()[1].enabled = true;
            }
        }

        return container;
    }

    GameObject InitUIElement(GameObject prefab, Transform parent)
    {
        //create new GameObject to this parent 
        GameObject buttonTmp = Instantiate(prefab);

        //set parent and scale
        buttonTmp.transform.SetParent(parent);
        buttonTmp.transform.localScale = new Vector2(1, 1);

        if (buttonTmp.GetComponent<btnLevel>())
        {
            btnLevel _btnTmp = buttonTmp.GetComponent<btnLevel>();
            _btnTmp.onClick += Clicked;
        }

        return buttonTmp;
    }

    public void Clicked(btnLevel btn)
    {
        if(moved == false)
        {
            SoundManager.instance.SoundButton();

            GameManager.instance.stateType = StateType.LOADGAME;
            resetParam();
            GameManager.instance.levelIndex = int.Parse(btn.name);

            if (!GameManager.instance.isPremiumPack)
            {
                ADSManager.instance.ShowBanner();
            }

            ScreenManager.instance.screenType = ScreenManager.ScreenType.PACKGAME;
            GameObject loadingDialog = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogLoading"));
            loadingDialog.transform.SetParent(this.transform, false);
            Resources.UnloadUnusedAssets();
            SceneManager.LoadScene("InGameScene");
        }
    }

    public Vector2 MatrixToPixel(int x, int y)
    {
        float pixelX = W * x + W / 2;
        float pixelY = H * y + H / 2;
        return setVecTorTmp(pixelX - GidW / 2, pixelY - GidH / 2);
    }
}
