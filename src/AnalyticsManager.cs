/*
 * Sends Unity Analytics custom events for level completions, give-ups, hint use, sharing, video
 * ads, purchases and multiplayer rounds, filled from GameManager's current pack, level, matrix and
 * bridge count. Single-player events share a level label made of a short pack symbol plus a
 * three-digit level index, and a board label of the form M{matrix}B{bridge}. Multiplayer events
 * read the round's Parse object from MultiplayerManager, and when it is null they only log an
 * error. Start must run first, because it sets instance and builds the pack symbol table that
 * every level label depends on.
 */
using UnityEngine;
using Parse;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class AnalyticsManager : MonoBehaviour
{

    /// <summary>
    /// Built in Start, so GetPackNameSymbol cannot be used before Start has run.
    /// </summary>
    Dictionary<string, string> PackNameMapper;

    string GetPackNameSymbol(string packname)
    {
        // An unknown pack falls back to its full name, so a new pack still produces a usable, if
        // longer, label.
        return (PackNameMapper.ContainsKey(packname)) ? PackNameMapper[packname] : packname;
    }

    public static AnalyticsManager instance = null;

    // Use this for initialization
    void Start()
    {
        // Assigned in Start rather than Awake, so callers that run before this point see null.
        instance = this;
        PackNameMapper = new Dictionary<string, string>()
        {
            {"Da Nang", "DN"},
            {"Saigon", "SG"},
            {"Hanoi", "HN"},
            {"Rio de Janeiro", "Rio"},
            {"Sydney", "Syd"},
            {"New York", "NY"},
            {"Tokyo", "Tokyo"},
            {"London", "London"},
            {"Paris", "Paris"},
            {"Christmas", "Xmas"},
            {"Pisa", "Pisa"},
            {"Kid", "Kid"},
            {"Amsterdam", "AMS"},
            {"Moscow", "MSW"}
        };
    }

    /** GENERAL **/
    public void LevelCompleted(float playTime)
    {
        string packName = GameManager.instance.packName;
        int levelIndex = GameManager.instance.levelIndex;
        int matrix = GameManager.instance.matrixIndex;
        int bridge = GameManager.instance.bridgeCount;
        // For pack Da Nang and level 7 this gives DN007. A matrix of 7 with 3 bridges gives the
        // board label M7B3.
        string levelName = GetPackNameSymbol(packName) + levelIndex.ToString("000");
        string boardType = $"M{ matrix }B{bridge}";
        string eventName = "Short Time Complete";

        // The thresholds are inclusive: 30 s counts as short, 30.5 s as medium, 120 s as medium
        // and 121 s as long.
        if (playTime <= 30)
            eventName = "Short Time Complete";
        else if (playTime <= 120)
            eventName = "Medium Time Complete";
        else
            eventName = "Long Time Complete";

        Analytics.CustomEvent(eventName, new Dictionary<string, object>
        {
            { "LevelName", levelName },
            { "PackName", packName },
            { "BoardType", boardType }
        });
        MyDebug.LogI(eventName);
    }

    public void GiveUp(float playTime)
    {
        // Give-ups within the first minute, including exactly 60 s, are not reported.
        if (playTime <= 60f)
            return;
        string packName = GameManager.instance.packName;
        int levelIndex = GameManager.instance.levelIndex;
        int matrix = GameManager.instance.matrixIndex;
        int bridge = GameManager.instance.bridgeCount;
        string levelName = GetPackNameSymbol(packName) + levelIndex.ToString("000");
        string boardType = $"M{ matrix }B{bridge}";
        string eventName = "Give Up [Single]";

        Analytics.CustomEvent(eventName, new Dictionary<string, object>
        {
            { "LevelName", levelName },
            { "PackName", packName },
            { "BoardType", boardType }
        });
        MyDebug.LogI(eventName);
    }

    public void UseHint()
    {
        string packName = GameManager.instance.packName;
        int levelIndex = GameManager.instance.levelIndex;
        int matrix = GameManager.instance.matrixIndex;
        int bridge = GameManager.instance.bridgeCount;
        string levelName = GetPackNameSymbol(packName) + levelIndex.ToString("000");
        string boardType = $"M{ matrix }B{bridge}";
        string eventName = "Use Hints[Single]";

        // Unlike the other single-player events, this one writes no debug log.
        Analytics.CustomEvent(eventName, new Dictionary<string, object>
        {
            { "LevelName", levelName },
            { "PackName", packName },
            { "BoardType", boardType }
        });
    }

    public void Share()
    {
        string packName = GameManager.instance.packName;
        int levelIndex = GameManager.instance.levelIndex;
        string levelName = GetPackNameSymbol(packName) + levelIndex.ToString("000");
        string eventName = "Share";

        // Share and video-ad events send no board type, only the level and pack.
        Analytics.CustomEvent(eventName, new Dictionary<string, object>
        {
            { "LevelName", levelName },
            { "PackName", packName }
        });
        MyDebug.LogI(eventName);
    }

    public void WatchVideoAds()
    {
        string packName = GameManager.instance.packName;
        int levelIndex = GameManager.instance.levelIndex;
        string levelName = GetPackNameSymbol(packName) + levelIndex.ToString("000");
        string eventName = "Watch Video Ads";

        Analytics.CustomEvent(eventName, new Dictionary<string, object>
        {
            { "LevelName", levelName },
            { "PackName", packName }
        });
        MyDebug.LogI(eventName);
    }

    public void BonusHintMulti(bool hasWatchedVideo)
    {
        string eventName = "Bonus Hint [Multi]";
        Analytics.CustomEvent(eventName, new Dictionary<string, object>
        {
            { "WatchVideo", hasWatchedVideo },
        });
        MyDebug.LogI(eventName + ":" + hasWatchedVideo);
    }

    public void GiveUpMulti()
    {
        string eventName = "Give Up [Multi]";
        int matrix = GameManager.instance.matrixIndex;
        int bridge = GameManager.instance.bridgeCount;
        ParseObject currentRound = MultiplayerManager.instance.currentRoundData;
        if (currentRound != null)
        {
            // HintBlocked is true only when hints were banned and the round's status is not the
            // name of Status.NEW. A banned round whose status is still NEW reports false.
            bool banHint = currentRound.Get<bool>("hasBanHint");
            banHint = banHint && (currentRound.Get<string>("status") != Status.NEW.ToString());
            string boardType = $"M{ matrix }B{bridge}";
            // Round carries the round's Turn field as a string.
            Analytics.CustomEvent(eventName, new Dictionary<string, object>
            {
                { "BoardType", boardType},
                { "Round", currentRound.Get<string>("Turn") },
                { "HintBlocked", banHint }
            });
            MyDebug.LogI($"{eventName} : {currentRound.Get<string>("Turn")} : {banHint}");
        }
        else
        {
            // When the round is missing, the event is dropped and only the error log remains.
            MyDebug.LogE($"Current round is null");
        }
    }
    
    public void UseHintMulti()
    {
        string eventName = "Use Hints [Multi]";
        int matrix = GameManager.instance.matrixIndex;
        int bridge = GameManager.instance.bridgeCount;
        ParseObject currentRound = MultiplayerManager.instance.currentRoundData;
        if (currentRound != null)
        {
            string boardType = $"M{ matrix }B{bridge}";
            Analytics.CustomEvent(eventName, new Dictionary<string, object>
            {
                { "BoardType", boardType},
                { "Round", currentRound.Get<string>("Turn") }
            });
            MyDebug.LogI($"{eventName} : {currentRound.Get<string>("Turn")}");
        }
        else
        {
            MyDebug.LogE($"Current round is null");
        }
    }

    public void PurchasedItem(string ItemName)
    {
        string eventName = "Purchase Item";
        // The item name is passed through unchanged, and nothing is logged.
        Analytics.CustomEvent(eventName, new Dictionary<string, object>
        {
            { "ItemName", ItemName }
        });
    }
}
