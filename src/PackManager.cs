/*
 * Handles the pack-selection menu: each pack button writes the chosen pack's name, title colour,
 * grid setting and premium flag into GameManager, swaps the city banner, and then asks UImanager
 * to load the next menu. Sydney and New York open only after enough levels are finished in the
 * previous pack. Premium packs open only when their "<Name>LOCK" PlayerPrefs flag is 1; otherwise
 * the InAppManager purchase flow starts instead. A small store popup pauses the game while it is
 * open and restores the earlier state when it closes.
 */
using UnityEngine;
using UnityEngine.UI;
public class PackManager : MonoBehaviour
{
    public UIPack nomalPack;
    public UImanager UImain;
    public Text titlepack;
    public GameObject imageCity;
    /// <summary>
    /// Banner sprites, indexed by the number each click handler passes to ChangeImageCity; Start
    /// uses the pack's position in Const.NOMAL_PACK_NAME as the index.
    /// </summary>
    public Sprite[] ImageCities;
    private Color titleColor;
    public GameObject MenuNext;
    /// <summary>
    /// Set by buyHint and read back by onbackstore, so the store must be opened through buyHint
    /// before storeBackClick runs.
    /// </summary>
    StateType stateBeforeStore;

    void Start()
    {
        // Looks up the current pack in the normal-pack list to pick its banner; a pack not in that
        // list keeps whatever sprite the banner already had.
        for (int i = 0; i < Const.NOMAL_PACK_NAME.Length; i++)
        {
            if (GameManager.instance.packName == Const.NOMAL_PACK_NAME[i])
            {
                ChangeImageCity(i);
                break;
            }
        }
        titlepack.text = GameManager.instance.packName;
        titlepack.color = GameManager.instance.packTitleColor;
    }

    /// <summary>
    /// Builds an OK dialog from Resources under /Canvas/SettingsScreen and pushes it onto
    /// preScreen, so the screen manager's back handling can close it later.
    /// </summary>
    void showDialog(string text)
    {
        // The cast fails if the resource is missing, because Instantiate receives null.
        GameObject dialog = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogOK"));
        Transform parent = GameObject.Find("/Canvas/SettingsScreen").transform;
        dialog.transform.SetParent(parent, false);
        dialog.GetComponent<UIDialogOK>().SetText(text);
        dialog.GetComponent<UIDialogOK>().ShowDialog();
        ScreenManager.instance.preScreen.Add(dialog);
    }

	public void onBackClick(Animator ani)
    {
        ani.SetBool("IsDisplayed", false);
    }

    #region BuyHint
    /// <summary>
    /// Pauses the game and grows the store's first child from scale 0 to 1 over 0.3 s; the state
    /// saved here is the one restored when the store closes.
    /// </summary>
    public void buyHint(GameObject store)
    {
        stateBeforeStore = GameManager.instance.stateType;
        GameManager.instance.stateType = StateType.PAUSE;
        store.SetActive(true);
        Transform scaleStore = store.transform.GetChild(0);
        scaleStore.localScale = Vector2.zero;
        Go.to(scaleStore, 0.3f, new GoTweenConfig()
          .scale(1));
    }
    public void storeBackClick(GameObject store)
    {
        Transform scaleStore = store.transform.GetChild(0);
        // The store is deactivated and the state restored only after the shrink tween completes,
        // so the close animation stays visible.
        Go.to(scaleStore, 0.3f, new GoTweenConfig()
        .scale(0)).setOnCompleteHandler(c =>
        {
            onbackstore(store);
        });
    }

    void onbackstore(GameObject store)
    {
        GameManager.instance.stateType = stateBeforeStore;
        store.SetActive(false);
    }
    #endregion

    #region OnClick
    /// <summary>
    /// Every pack handler follows the same order: set all GameManager fields and the title first,
    /// then call onPackLoad last, so the next menu reads the new values.
    /// </summary>
    public void onSaigonClick()
    {
        SoundManager.instance.SoundButton();
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_MenuVsSaigon);
        GameManager.instance.packName = "Saigon";
        titlepack.text = "SaiGon";
        // Colour channels are bytes divided by 255, so 52/255 gives about 0.204 for red.
        titlepack.color = new Color(52f / 255f, 162f / 255, 140f / 255f);
        GameManager.instance.packTitleColor = titlepack.color;
        ChangeImageCity(0);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 5;
        GameManager.instance.isPremiumPack = false;
        UImain.onPackLoad(MenuNext);
    }

    public void onDaNangClick()
    {
        SoundManager.instance.SoundButton();
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_DaNang);
        GameManager.instance.packName = "Da Nang";
        titlepack.text = "Da Nang";
        titlepack.color = new Color(0f, 156f/255f, 180f/255f);
        GameManager.instance.packTitleColor = titlepack.color;
        ChangeImageCity(1);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 6;
        GameManager.instance.isPremiumPack = false;
        UImain.onPackLoad(MenuNext);
    }

    public void onHanoiClick()
    {
        SoundManager.instance.SoundButton();
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_Hanoi);
        GameManager.instance.packName = "Hanoi";
        titlepack.text = "Ha Noi";
        titlepack.color = new Color(147f / 255f, 123f / 255, 163f / 255f);
        GameManager.instance.packTitleColor = titlepack.color;
        ChangeImageCity(2);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 7;
        GameManager.instance.isPremiumPack = false;
        UImain.onPackLoad(MenuNext);
    }

    public void onRioClick()
    {
        SoundManager.instance.SoundButton();
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_Rio);
        GameManager.instance.packName = "Rio de Janeiro";
        titlepack.text = "Rio De Janeiro";
        titlepack.color = new Color(128f / 255f, 138f / 255, 216f / 255f);
        GameManager.instance.packTitleColor = titlepack.color;
        ChangeImageCity(3);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 8;
        GameManager.instance.isPremiumPack = false;
        UImain.onPackLoad(MenuNext);
    }

    public void onSydneyClick()
    {
        SoundManager.instance.SoundButton();
        // Sydney stays locked until Rio de Janeiro has at least Const.UNLOCK_SYDNEY_LEVEL finished
        // levels; the dialog explains the condition, and the music and pack state are left
        // unchanged.
        if (!CheckUnlock("Rio de Janeiro", Const.UNLOCK_SYDNEY_LEVEL))
        {
            nomalPack.ShowDialogSuggest(Texts.TXT_DIALOG_UNLOCK_SYDNEY_CONDITIONS);
            return;
        }
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_Sydney);
        GameManager.instance.packName = "Sydney";
        titlepack.text = "Sydney";
        titlepack.color = new Color(176f / 255, 81f / 255, 74f / 255);
        GameManager.instance.packTitleColor = titlepack.color;
        ChangeImageCity(4);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 9;
        GameManager.instance.isPremiumPack = false;
        UImain.onPackLoad(MenuNext);
    }

    public void onNewYorkClick()
    {
        SoundManager.instance.SoundButton();
        // Same gate as Sydney, one step further: New York needs Const.UNLOCK_NEWYORK_LEVEL
        // finished levels in Sydney.
        if (!CheckUnlock("Sydney", Const.UNLOCK_NEWYORK_LEVEL))
        {
            nomalPack.ShowDialogSuggest(Texts.TXT_DIALOG_UNLOCK_NEWYORK_CONDITIONS);
            return;
        }
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_NewYork);
        GameManager.instance.packName = "New York";
        titlepack.text = "New York";
        titlepack.color = new Color(115f / 255, 171f / 255, 150f / 255);
        GameManager.instance.packTitleColor = titlepack.color;
        ChangeImageCity(5);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 10;
        GameManager.instance.isPremiumPack = false;
        UImain.onPackLoad(MenuNext);
    }

    public void onAmsterdamClick()
    {
        SoundManager.instance.SoundButton();
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_Amsterdam);
        GameManager.instance.packName = "Amsterdam";
        titlepack.text = "Amsterdam";
        titlepack.color = new Color(115f / 255, 171f / 255, 150f / 255);
        GameManager.instance.packTitleColor = titlepack.color;
        // Amsterdam uses banner index 11 even though it is set up like a normal pack.
        ChangeImageCity(11);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 10;
        GameManager.instance.isPremiumPack = false;
        UImain.onPackLoad(MenuNext);

    }

    public void onTokyoClick()
    {
        SoundManager.instance.SoundButton();
        // A purchased premium pack has "TokyoLOCK" set to 1; 0 or a missing key sends the player
        // to the purchase flow and returns without changing any pack state.
        if (PlayerPrefs.GetInt("TokyoLOCK", 0) == 0)
        {
            InAppManager.instance.OnClickBuyTokyoPack();
            return;
        }
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_Tokyo);
        GameManager.instance.packName = "Tokyo";
        titlepack.text = "Tokyo";
        titlepack.color = new Color(147f / 255f, 123f / 255, 163f / 255f);
        GameManager.instance.packTitleColor = titlepack.color;

        ChangeImageCity(6);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 8;
        GameManager.instance.isPremiumPack = true;
        UImain.onPackLoad(MenuNext);
    }
    public void onLondonClick()
    {
        SoundManager.instance.SoundButton();
        if (PlayerPrefs.GetInt("LondonLOCK", 0) == 0)
        {
            InAppManager.instance.OnClickBuyLondonPack();
            return;
        }
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_London);
        GameManager.instance.packName = "London";
        titlepack.text = "London";
        titlepack.color = new Color(147f / 255f, 123f / 255, 163f / 255f);
        GameManager.instance.packTitleColor = titlepack.color;

        ChangeImageCity(7);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 8;
        GameManager.instance.isPremiumPack = true;
  

        UImain.onPackLoad(MenuNext);
    }

    public void onParisClick()
    {
        SoundManager.instance.SoundButton();
        if (PlayerPrefs.GetInt("ParisLOCK", 0) == 0)
        {
            InAppManager.instance.OnClickBuyParisPack();
            return;
        }
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_Paris);
        GameManager.instance.packName = "Paris";
        titlepack.text = "Paris";
        titlepack.color = new Color(147f / 255f, 123f / 255, 163f / 255f);
        GameManager.instance.packTitleColor = titlepack.color;
        // Here the premium flag is set before the banner and grid values; as in the other
        // handlers, everything is set before onPackLoad.
        GameManager.instance.isPremiumPack = true;
        ChangeImageCity(8);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 8;
        UImain.onPackLoad(MenuNext);
    }
    public void onChristmasClick()
    {
        SoundManager.instance.SoundButton();
        if (PlayerPrefs.GetInt("ChristmasLOCK", 0) == 0)
        {
            InAppManager.instance.OnClickBuyChristmasPack();
            return;
        }
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_xmas);
        GameManager.instance.packName = "Christmas";
        titlepack.text = "Christmas";
        titlepack.color = new Color(147f / 255f, 123f / 255, 163f / 255f);
        GameManager.instance.packTitleColor = titlepack.color;
        ChangeImageCity(9);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 5;
        GameManager.instance.isPremiumPack = true;

        UImain.onPackLoad(MenuNext);
    }

    public void onPisaClick()
    {
        SoundManager.instance.SoundButton();
        if (PlayerPrefs.GetInt("PisaLOCK", 0) == 0)
        {
            InAppManager.instance.OnClickBuyPisaPack();
            return;
        }
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_Pisa);
        GameManager.instance.packName = "Pisa";
        titlepack.text = "Pisa";
        titlepack.color = new Color(128f / 255f, 138f / 255, 216f / 255f);
        GameManager.instance.packTitleColor = titlepack.color;
        ChangeImageCity(10);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 5;
        GameManager.instance.isPremiumPack = true;
  
        UImain.onPackLoad(MenuNext);
    }
    public void onKidPackClick()
    {
        SoundManager.instance.SoundButton();
        // The premium key is "KidLOCK", and it matches the stored pack name "Kid", not the "Kid
        // Pack" title shown.
        if (PlayerPrefs.GetInt("KidLOCK", 0) == 0)
        {
            InAppManager.instance.OnClickBuyKidPack();
            return;
        }
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_Kid);
        GameManager.instance.packName = "Kid";
        titlepack.text = "Kid Pack";
        titlepack.color = new Color(115f / 255, 171f / 255, 150f / 255);
        GameManager.instance.packTitleColor = titlepack.color;
        ChangeImageCity(12);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 10;
        GameManager.instance.isPremiumPack = true;

        UImain.onPackLoad(MenuNext); 
    }
    public void onMoscowClick()
    {
        SoundManager.instance.SoundButton();
        if (PlayerPrefs.GetInt("MoscowLOCK", 0) == 0)
        {
            InAppManager.instance.OnClickBuyMoscowPack();
            return;
        }
        SoundManager.instance.PlayBGMusic(SoundManager.instance.bgm_Moscow);
        GameManager.instance.packName = "Moscow";
        titlepack.text = "Moscow";
        titlepack.color = new Color(115f / 255, 171f / 255, 150f / 255);
        GameManager.instance.packTitleColor = titlepack.color;
        ChangeImageCity(13);
        GameManager.instance.playStyle = PlayType.NORMAL;
        GameManager.instance.matrixIndex = 10;
        GameManager.instance.isPremiumPack = true;

        UImain.onPackLoad(MenuNext); 
    }


    #endregion
    #region METHOD
    /// <summary>
    /// Counts finished levels as the number of '-' separators in the pack's saved string. A missing
    /// key gives an empty string, which splits into one part and so counts as 0. A string with
    /// three '-' splits into four parts and counts as 3.
    /// </summary>
    private bool CheckUnlock(string packname, int numLevels)
    {
        string packname_storage = PlayerPrefs.GetString(packname, string.Empty);
        int amount_scores = packname_storage.Split(new char[] { '-' }).Length;
        if (amount_scores - 1 < numLevels)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Out-of-range indexes are ignored, so the banner keeps its current sprite.
    /// </summary>
    void ChangeImageCity(int index)
    {
        if (index >= ImageCities.Length)
            return;
        // Converts the sprite bounds from world units back to pixels by multiplying by
        // pixelsPerUnit, which gives the source image's aspect ratio.
        float imageHeight = ImageCities[index].bounds.size.y * ImageCities[index].pixelsPerUnit;
        float imageWidth = ImageCities[index].bounds.size.x * ImageCities[index].pixelsPerUnit;
        // Fixes the width at 1536 and scales the height to keep the aspect ratio: a 1024×512
        // sprite becomes 1536×768.
        Vector2 sizeImage = new Vector2(1536f, 1536f * imageHeight / imageWidth);
        imageCity.GetComponent<Image>().sprite = ImageCities[index];
        imageCity.GetComponent<RectTransform>().sizeDelta = sizeImage;
    }

    /// <summary>
    /// Get count all maps is finished.
    /// </summary>
    /// <returns>Number map is finished</returns>
    public static int CountMapFinished()
    {
        // Uses the same separator counting as CheckUnlock, summed over the normal packs only.
        int count = 0;
        for (int i = 0; i < Const.NOMAL_PACK_NAME.Length; i++)
        {
            string levels = PlayerPrefs.GetString(Const.NOMAL_PACK_NAME[i], string.Empty);
            int map_count = levels.Split(new char[] { '-' }).Length;
            // Split always returns at least one element, so an empty saved string adds 0.
            map_count = map_count > 0 ? map_count - 1 : 0;
            count += map_count;
        }
        return count;
    }
    #endregion
}
