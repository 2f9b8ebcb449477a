/*
 * Runs the pack-selection screen as horizontally sliding pages: Display holds the pages, and the
 * current page tweens to x = 0 while its neighbour is kept 1700 units to the side on every tween
 * update. In single-play it fills each pack entry with a "finished / total" level count from
 * PlayerPrefs and hides lock overlays on progress-gated and purchased packs. Back and More step
 * between pages, and Back on the first page returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIPack : MonoBehaviour
{

    /// <summary>
    /// Horizontal distance between adjacent pages in local units.
    /// </summary>
    private const int CONST_DISPLAY = 1700;
    public Transform[] packs;
    public bool moved;
    private int indexDis;
    public List<GameObject> Display;
    public GameObject btnBack;
    public GameObject btnMore;
    public GameObject btnUnlockPacks;

    private GameObject indexDisplay;
    private float animationDuration = 0.35f;
    private GoTweenConfig tweenConfigDefault;
    Vector2 vectorTmp = Vector2.zero;

    void Awake()
    {
        // Shared tween config that eases a page's local position to (0, 0), which is what moving
        // it into view means here.
        tweenConfigDefault = new GoTweenConfig()
            .setEaseType(GoEaseType.QuartInOut)
            .localPosition(new Vector2(0, 0));
    }
    // Use this for initialization
    void Start()
    {
        indexDisplay = Display[0];
        var viewport = Display[0].transform.GetChild(0);
        var rectview = viewport.gameObject.GetComponent<RectTransform>();
        if (GameManager.instance.playMode == PlayMode.SINGLEPLAY)
        {
            loadCountMapFinish(Const.NOMAL_PACK_NAME);

        }
        // Each pack row is given 360 units of height, so 7 rows make the content 2520 tall.
        int numRow = viewport.childCount;
        rectview.sizeDelta = new Vector2(1500, 360 * numRow);
        OpenPremiumPacks();

        // When a premium pack is the current one, the screen opens directly on the last page.
        if (GameManager.instance.isPremiumPack)
        {
            focusLast();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    private bool ObjectContentVector(Vector2 vec, params GameObject[] objects)
    {
        for (var i = 0; i < objects.Length; i++)
        {
            //get witdh and height of object
            var rect = objects[i].GetComponent<RectTransform>();
            var objectWidth = rect.rect.width;
            var objectHeight = rect.rect.height;
            //get position of object
            var posObject = (Vector2)objects[i].transform.position;
            //calculator distance of vector and object
            var distance = vec - posObject;
            // The test compares the full width and height, not half of them, against the distance
            // from the object's centre.
            if (Mathf.Abs(distance.x) < objectWidth && Mathf.Abs(distance.y) < objectHeight)
                return true;
        }
        return false;
    }

    public void onBackClick(GameObject MenuBack)
    {

        SoundManager.instance.SoundButton();
        // Back first steps to the previous page. Only on page 0 does it leave the screen: it
        // resets game state, switches menuIndex to MenuBack and pops the top preScreen entry.
        if (indexDis > 0)
        {
            indexDisplay = Display[indexDis - 1];
            indexDis--;

            if (indexDis < Display.Count - 1)
            {
                btnMore.SetActive(true);
                if (PlayerPrefs.GetInt("UNLOCKED_ALL_PACKS", 0) == 0)
                {
                    btnUnlockPacks.SetActive(false);
                }
            }
            // The neighbour page is repositioned on every tween frame, so both pages slide
            // together.
            Go.to(indexDisplay.transform, animationDuration, tweenConfigDefault)
                .setOnUpdateHandler(c =>
                {
                    focusIndexObj();
                });
        }
        else if (indexDis == 0)
        {
            GameManager.instance.stateType = StateType.UNLOAD;
            GameManager.instance.resetParam();
            ScreenManager.instance.menuIndex.SetActive(false);
            MenuBack.SetActive(true);
            ScreenManager.instance.menuIndex = MenuBack;
            ScreenManager.instance.screenType = ScreenManager.ScreenType.MAINMENU;
            ScreenManager.instance.preScreen.RemoveAt(ScreenManager.instance.preScreen.Count - 1);
        }
    }

    public void onMoreClick()
    {
        SoundManager.instance.SoundButton();
        if (indexDis < Display.Count - 1)
        {
            indexDisplay = Display[indexDis + 1];
            indexDis++;
            // Reaching page 1 hides More and, unless all packs are already unlocked, shows the
            // unlock-all button.
            if (indexDis == 1)
            {
                btnMore.SetActive(false);
                if (PlayerPrefs.GetInt("UNLOCKED_ALL_PACKS", 0) == 0)
                {
                    btnUnlockPacks.SetActive(true);
                }
            }
            Go.to(indexDisplay.transform, animationDuration, tweenConfigDefault)
                .setOnUpdateHandler(c =>
                {
                    focusIndexObj();
                });
        }
        // This check runs on every More click, whether or not the page changed.
        if (PlayerPrefs.GetInt("UNLOCKED_ALL_PACKS", 0) == 1)
        {
            InAppManager.instance.OnUnlockAllPacks();
        }

    }

    public void onUnlockAllPacks()
    {
        SoundManager.instance.SoundButton();
        InAppManager.instance.OnClickBuyUnlockAllPacks();
    }

    /// <summary>
    /// Reuses one field to avoid new allocations; Vector2 is a struct, so callers receive a copy.
    /// </summary>
    Vector2 setVectorTmp(float x, float y)
    {
        vectorTmp.x = x;
        vectorTmp.y = y;
        return vectorTmp;
    }
    void focusLast(){
		indexDisplay=Display[Display.Count-1];
		indexDis=Display.Count-1;
		indexDisplay.transform.localPosition=Vector2.zero;
        if (indexDis == 1)
            btnMore.SetActive(false);
		focusIndexObj();
    }
    /// <summary>
    /// Only handles pages 0 and 1: when page 0 is current, page 1 is placed to its right, and
    /// otherwise page 0 is placed to the left of the current page.
    /// </summary>
    void focusIndexObj()
    {
        var posObject = (Vector2)indexDisplay.transform.localPosition;

        if (indexDisplay.Equals(Display[0]))
            Display[1].transform.localPosition = setVectorTmp(posObject.x + CONST_DISPLAY, 0);
        else
            Display[0].transform.localPosition = setVectorTmp(posObject.x - CONST_DISPLAY, 0);

    }

    /// <summary>
    /// Lays the pages out side by side at i × 1700, with page 0 in view.
    /// </summary>
    public void resetall()
    {
        indexDis = 0;
        for (int i = 0; i < Display.Count; i++)
        {
            Display[i].transform.localPosition = setVectorTmp(i * CONST_DISPLAY, 0);
        }

        indexDisplay = Display[0];
    }
    /// <param name="packname">Packs name</param>
    void loadCountMapFinish(string[] packname)
    {
        int numNommalPack = 7;
        // The argument is replaced by this fixed list, so its order decides the page and slot each
        // pack's count is written to.
        packname = new string[] { "Saigon", "Da Nang", "Amsterdam", "Hanoi", "Rio de Janeiro", "Sydney", "New York", "Kid", "Tokyo", "London", "Paris", "Christmas", "Pisa", "Moscow" };
        for (int i = 0; i < packname.Length; i++)
        {
            string levels = PlayerPrefs.GetString(packname[i], string.Empty);
            int map_count = levels.Split(new char[] { '-' }).Length;
            map_count = map_count > 0 ? map_count - 1 : 0;

            // The first 7 packs go on page 0 and the rest on page 1, each at slot i % 7: London (i
            // = 9) lands in slot 2 of page 1. Child 3 of each slot is the count label.
            Transform row = i < numNommalPack ? Display[0].transform.GetChild(0) : Display[1].transform.GetChild(0);
            row.transform.GetChild(i % numNommalPack).transform.GetChild(3).GetComponent<Text>().text =
                        map_count + " / " + GameManager.instance.dataLevel[packname[i]].Count;

            if (packname[i].Equals("Rio de Janeiro") && (map_count >= Const.UNLOCK_SYDNEY_LEVEL))
            {
                // packs[0] and packs[1] are the Sydney and New York entries; child 4 is the lock
                // overlay, hidden here once the progress gate is met.
                packs[0].GetChild(4).gameObject.SetActive(false);
            }
            if (packname[i].Equals("Sydney") && (map_count >= Const.UNLOCK_NEWYORK_LEVEL))
            {
                packs[1].GetChild(4).gameObject.SetActive(false);
            }
        }
    }
    public void OpenPremiumPacks()
    {
        // Starts at 2 because the first two entries are unlocked by progress, not purchase; each
        // remaining entry's key is its GameObject name plus "LOCK".
        for (int i = 2; i < packs.Length; i++)
        {
            if (PlayerPrefs.GetInt(packs[i].name + "LOCK", 0) == 1)
            {
                packs[i].GetChild(4).gameObject.SetActive(false);
            }
        }
    }

    #region DIALOG

    public void ShowDialogSuggest(string content)
    {
        SoundManager.instance.SoundButton();
        // Uses the DialogUnlockPack prefab, but it still needs a UIDialogOK component.
        GameObject dialog = (GameObject)Instantiate(Resources.Load("Dialog/DialogUnlockPack"));
        dialog.transform.SetParent(transform.parent, false);
        dialog.GetComponent<UIDialogOK>().ShowDialog(content);
        ScreenManager.instance.preScreen.Add(dialog);
        ScreenManager.instance.screenType = ScreenManager.ScreenType.DIALOGSCREEN;
    }

    public void ShowDialog()
    {
        SoundManager.instance.SoundButton();
        GameObject dialog = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogOK"));
        dialog.transform.SetParent(transform.parent, false);
        dialog.GetComponent<UIDialogOK>().ShowDialog();
        ScreenManager.instance.preScreen.Add(dialog);
        ScreenManager.instance.screenType = ScreenManager.ScreenType.DIALOGSCREEN;
    }
    #endregion
}
