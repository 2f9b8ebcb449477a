/*
 * Controls Heyzap banner, interstitial and rewarded-video ads, using a removal marker and a points
 * counter that are both kept in PlayerPrefs. Start fetches a rewarded video, and also fetches an
 * interstitial unless the REMOVE_ADS key holds ADScode. UpdateAdsPoints adds a per-board score
 * after each level and raises m_canShowInterstitial once the total reaches 240. The banner and
 * interstitial show methods return early once RemoveADS equals ADScode, but rewarded video is not
 * gated. The interstitial and rewarded listeners pause background sound while an ad plays audio
 * and resume it afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Heyzap;

public class ADSManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. hasRemoveAds reads ADScode through it, so it must be set before that
    /// call.
    /// </summary>
    public static ADSManager instance = null;
    /// <summary>
    /// Loaded from the REMOVE_ADS key in Start. Ads count as removed only when it equals ADScode,
    /// so 0 or any other stored value keeps ads on.
    /// </summary>
    [HideInInspector] public int RemoveADS;

    /// <summary>
    /// Points needed before an interstitial is allowed. At 60 points per level on the default
    /// board, that is 4 completions.
    /// </summary>
    const int ADSPOINTS_INTERSTITIAL = 240;

    public int ADScode = 145376;

    public int m_AdsPoints = 0;
    /// <summary>
    /// UpdateAdsPoints sets this to true when the points threshold is reached, and never clears it.
    /// </summary>
    public bool m_canShowInterstitial = false;

    static HZInterstitialAd.AdDisplayListener interstitialCallback;

    /// <summary>
    /// Returns 13 fixed level numbers, from 14 to 125, each mapped to true.
    /// </summary>
    Dictionary<int, bool> InitSaigonDictionary()
    {
        Dictionary<int, bool> result = new Dictionary<int, bool>();

        result.Add(14, true);
        result.Add(25, true);
        result.Add(33, true);

        result.Add(43, true);
        result.Add(53, true);
        result.Add(63, true);
        result.Add(73, true);
        result.Add(83, true);
        result.Add(93, true);
        result.Add(103, true);
        result.Add(115, true);
        result.Add(121, true);
        result.Add(125, true);
        return result;
    }

    /// <summary>
    /// Returns 13 keys, every tenth number from 10 to 120 plus 125, each mapped to true.
    /// </summary>
    Dictionary<int, bool> InitDanangDictionary()
    {
        Dictionary<int, bool> result = new Dictionary<int, bool>();
        result.Add(10, true);
        result.Add(20, true);
        result.Add(30, true);
        result.Add(40, true);
        result.Add(50, true);
        result.Add(60, true);
        result.Add(70, true);
        result.Add(80, true);
        result.Add(90, true);
        result.Add(100, true);
        result.Add(110, true);
        result.Add(120, true);
        result.Add(125, true);
        return result;
    }

    /// <summary>
    /// Returns the 15 multiples of ten from 10 to 150, each mapped to true.
    /// </summary>
    Dictionary<int, bool> InitHaNoiRioDictionary()
    {
        Dictionary<int, bool> result = new Dictionary<int, bool>();

        for (int i = 10; i <= 150; i += 10)
        {
            result.Add(i, true);
        }
       
        return result;
    }

    /// <summary>
    /// Returns the 30 multiples of five from 5 to 150, each mapped to true.
    /// </summary>
    Dictionary<int, bool> InitSydneyNewyorkDictionary()
    {
        Dictionary<int, bool> result = new Dictionary<int, bool>();
        for (int i = 5; i <= 150; i += 5)
        {
            result.Add(i, true);
        }
        return result;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID",HeyzapAds.FLAG_NO_OPTIONS);
        // The rewarded video is fetched even when ads were removed, because
        // ShowIncentivizedAdWithCallback does not check removal. The interstitial is fetched only
        // for players without the removal marker.
        FetchIncentivizedAd();
        RemoveADS = PlayerPrefs.GetInt("REMOVE_ADS", 0);
        if (RemoveADS != ADScode)
        {
            HZInterstitialAd.Fetch();
        }
    }

    public void UpdateAdsPoints()
    {
        // Players with the premium pack or with ads removed earn no points, so the stored total
        // stays frozen.
        if (GameManager.instance.isPremiumPack || RemoveADS == ADScode)
            return;

        int point = PlayerPrefs.GetInt("ADSPOINTS", 0);

        int completeScore;

        // The score per completed level depends on the board size. Integer arithmetic gives 24, 27
        // and 30 for matrix 5, 6 and 7, so a matrix-5 board needs 10 completions to reach 240.
        switch (GameManager.instance.matrixIndex)
        {
            case 5:
                completeScore = 40 * 3 / 5;
                break;
            case 6:
                completeScore = 45 * 3 / 5;
                break;
            case 7:
                completeScore = 50 * 3 / 5;
                break;
            case 8:
                completeScore = 40;
                break;
            case 9:
                completeScore = 48;
                break;
            default:
                completeScore = 60;
                break;
        }

        point += completeScore;

        // Resetting to 0 throws away any excess over 240. For example, 228 + 24 = 252 restarts the
        // count at 0, not at 12.
        if (point >= ADSPOINTS_INTERSTITIAL)
        {
            m_canShowInterstitial = true;
            point = 0;
        }

        // Saved on every call, so progress toward the next interstitial survives a restart.
        PlayerPrefs.SetInt("ADSPOINTS", point);
        PlayerPrefs.Save();
    }

    public void ShowBanner()
    {
        if (RemoveADS == ADScode)
            return;

        HZBannerShowOptions bannerOptions = new HZBannerShowOptions();
        bannerOptions.Position = "bottom";
        HZBannerAd.ShowWithOptions(bannerOptions);
        MyDebug.LogI("ShowBanner");
    }

    public void HideBanner()
    {
        HZBannerAd.Hide();
        MyDebug.LogI("HideBanner");
    }

    public void ShowInterstitiaAd()
    {
        if (RemoveADS == ADScode)
            return;

        // The listener is installed again on each call, before Show, so background sound pauses
        // while the ad plays audio and resumes afterwards.
        HZInterstitialAd.SetDisplayListener((string adState, string adTag) =>
        {
            if (adState.Equals("audio_starting"))
            {
                SoundManager.instance.SoundBackGroundPause();
            }
            else if (adState.Equals("audio_finished"))
            {
                SoundManager.instance.SoundBackGroundResume();
            }
        });

        HZInterstitialAd.Show();
        MyDebug.LogI("ShowInterstitiaAd");
    }

    public void FetchIncentivizedAd()
    {
        HZIncentivizedAd.Fetch();
    }

    public bool AvailableIncentivizedAd()
    {
        return HZIncentivizedAd.IsAvailable();
    }

    public void ShowIncentivizedAdWithCallback(System.Action callback)
    {
        // The listener is replaced on every call, so only the most recently passed callback is
        // rewarded.
        HZIncentivizedAd.SetDisplayListener((string adState, string adTag) =>
        {
            // The reward callback runs only for a completed view. The next rewarded video is then
            // fetched so one is ready for the next request.
            if (adState.Equals("incentivized_result_complete"))
            {
                // Reward the user for watching the ad to completion.
                if (callback != null)
                {
                    callback();
                }
                FetchIncentivizedAd();
            }
            else if (adState.Equals("audio_starting"))
            {
                SoundManager.instance.SoundBackGroundPause();
            }
            else if (adState.Equals("audio_finished"))
            {
                SoundManager.instance.SoundBackGroundResume();
            }
        });

        // If no video is loaded, nothing is shown and the callback never fires, although the
        // listener has already been installed.
        if (AvailableIncentivizedAd())
        {
            HZIncentivizedAd.Show();
        }
    }

    public void ShowTest()
    {
        HeyzapAds.ShowMediationTestSuite();
        MyDebug.LogI("ShowTest");
    }

    public void removeads()
    {
        HideBanner();

        // Setting the field as well as the key makes the removal take effect at once, without
        // waiting for Start to reload it.
        RemoveADS = ADScode;
        PlayerPrefs.SetInt("REMOVE_ADS", ADScode);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same as removeads, but leaves any visible banner on screen.
    /// </summary>
    public void removeadsForBatch()
    {
        RemoveADS = ADScode;
        PlayerPrefs.SetInt("REMOVE_ADS", ADScode);
        PlayerPrefs.Save();
    }

    public bool hasRemoveAds()
    {
        // Reads the stored key rather than RemoveADS, and needs instance to be set.
        return PlayerPrefs.GetInt("REMOVE_ADS", 0) == instance.ADScode;
    }
}
