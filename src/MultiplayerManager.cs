/*
 * Runs the multiplayer mode as a single long-lived MonoBehaviour that logs the player into a Parse
 * backend, loads the chosen match and round, and passes control to the Multiplayer screens. There
 * are two login paths. Register and Login make a guest account from the device token and a stored
 * random password. CallFBLogin, AuthCallback and ConnectFB either log in an existing
 * Facebook-linked user (LoginWithFB) or link the guest account to Facebook (linkAccFB,
 * FetchFBProfile, SyncData). Parse task continuations run on thread-pool threads, so each step
 * that touches Unity objects or the UI goes through DoOnMainThread.instans.QueueOnMainThread. The
 * classes at the end hold the Parse class and column names these queries use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Facebook.Unity;
using MiniJSON;
using Parse;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/*
* THIS CLASS USING AS INSTANCE CLASS, CONTROL THE MULTIPLAYER GAMEPLAY MODE.
* INCLUDING DATA GET INFORMATION FROM PARSE AND CALL BACK TO MULTIPLAYER CLASS
*/

public class MultiplayerManager : MonoBehaviour
{
    /*
    * USED FOR STORING THE INFORMATION ABOUT USERDATA, RESULT, ENEMY TO USERDATA, NOTIFICATION. 
    * MATCH MAKING TABLE USE LOCAL VARIABLE IN EACH METHOD - PARSE.PARSEOBJECT type
    */
    // DATA USED FOR QUERY DATA IN RESULT TABLE RELATED WITH THE PACK IN PACKINFO LIST
    // IT STORE THE INDEX OF THE PACKINFO
    [HideInInspector]
    public List<int> listIndexPack;
    //THIS LIST USED TO QUERY ALL THE MATCHES THAT THE USER HAVE - MATCHMAKING MODE
    // THE MATCH MUST HAVE STATUS ENUM PLAYING - IT WILL FILTER OUT THE MATCH WITH STATUS COMPLETE
    // AND PLAYING FARTHER BEYOND A CHECK TIME.
    public List<ParseObject> PlayingMacthes;
    // DATA THAT STORE THE STRING OF THE PLAYER DATA - SCOOP, STRING, SKILL ETC.
    // LIST CONTROL OF THE PLAYER AND ENEMY RESPECTIVELY. THE LIST WILL BE SEARCHED BASED ON THE KEYWORD STGED IN THE CODE LAYOUT
    // IT IS A LIST TYPE OF OBJECT
    public IList<object> playerData;
    /// <summary>
    /// PlayRound fills this together with playerData from the round object's opponentData array.
    /// Both are null from Start until a round has been loaded.
    /// </summary>
    public IList<object> enemyData;
    // STORE THE DATA FOR HISTORY ENTRY
    [HideInInspector]
    public List<object> ListHistory;
    /*
    * THESE VARIABLE IS USED TO CONTROL THE GAME PLAY
    */


    //  USED TO CHECK WHETER THE TURN IS A REPLAY TURN OR NEW TURN
    // THIS IS IMPORTANT BECAUSE IT CONTROL THE FLOW OF THE GAME PLAY.
    [HideInInspector]
    public REPLAY rePlay;

    // USED FOR CHECKING THE COMPLETE STATUS OF THE PLAYER AND THE ENEMY
    // IT CONTROL THE STATUS AND DISASBLE THE INTERACTABLE IN THE CARD RELATED TO THE SCORE
    [HideInInspector]
    public COMPLETETURN completeTurn;

    // CHECKING THE GAME IS RUNNING OR NOT
    // IF IT IS RUNNING, A COROUTINE WILL CALL TO SAVE THE GAME IF THE GAME CRASH UNEXPECTED
    [HideInInspector]
    public PLAYINGMULTIPLAYER playingMultiplayer;
    // CHECKING THE DATA OF THE PLAYER AND ENEMY IS SENT TO PARSE
    // THIS USED FOR RANDOM CARD WHEN THE PLAYER DON'T SELECT PACK TO PLAY
    // IT ALSO CHECK FOR THE TABLE RESULT ENTRY
    [HideInInspector]
    public SENDDATASUCCESS sendDataSuccess;


    // STORE OTHER INFORMATION THAT RELATED TO THE CURRENT MATCH
    [HideInInspector]
    public int numCompletePack;
    /// <summary>
    /// Stays -1 until PlayRound parses the match's currentRound string, so "2" becomes 2. refresh
    /// does not reset it.
    /// </summary>
    [HideInInspector]
    public int currentRound = -1;

    // THIS VARIABLE IS USED FOR THE PURPOSE OF TEST ONLY
    public string strTemp = "null";


    //THIS IS IMPORTANT. IF IT IS SET TO -1, THE GAME WILL NOT BE INITIASLISE
    // DELTASCORE USED TO RANDOM THE PACK. DEFAULT SET TO 150
    // NUMBERPACK IS THE NUMBER OF PACK THAT THE PLAYER HAVE
    // SLOT SET THE MATCH THAT THE PLAYER CAN PLAY AT A TIME
    // MAXNUMHISTORY IS THE NUMBER OF HISTORY ENTRY LIMIT IN THE HISTORY MENU
    // LIMITPLAYEDTIME IS THE LIMIT TIME THAT THE TURN TIMER.
    public int playerScore = -1;
    public int deltaScore = 150;
    public int numberPack = 1;
    /// <summary>
    /// Start replaces this with 9999 when the UNLIMITEDSLOT preference is "YES".
    /// </summary>
    public int slot = 3;
    public int maxNumHistory = 20;
    public int numPackWheel = 6;
    public float limitPlayTime = 1800;


    /*
    * USER INFORMATION ASSIGN TO STORE THE INFORMATION-OF THE PLAYER
    */
    public string oldUserId;
    /// <summary>
    /// Set to ParseUser.CurrentUser only after a guest login, a Facebook login or a profile fetch
    /// succeeds. PlayRound reads its userId, and CreateLeaderBoardData reads its displayName and
    /// userId.
    /// </summary>
    public ParseUser player;
    /*
     * ENEMY - USED TO STORE THE ENEMY
     * CURRENTDATA - USED TO STORE THE LOCAL VARIABLE THAT WILL BE USED TO QUERY 
     * THE RESULT TABLE USED FOR THE CURRENT TURN
    */
    public ParseUser enemy;
    /// <summary>
    /// ChooseOne sets this before calling PlayRound. For a completed match it is replaced by the
    /// object that SetMatchHasSeen returns.
    /// </summary>
    public ParseObject currentMatchData;
    /// <summary>
    /// Holds the object returned by the GetCurrentRound cloud function for the round being played.
    /// </summary>
    public ParseObject currentRoundData;
    /*
     * TODAYRANK - CURRENT RANK TO KNOW THE PLAYER RANK
     * DEFAULTAVATAR - THE IMAGE USED IN SHEET FOR THE DEFAULT AVATAR
    */
    public ParseObject curRank;
    public Sprite defaultAvatar;



    // CHECKING IF THE USER IS LOGIN OR NOT 
    // RECEIVED PUSH - USE FOR CHECKING LOGOUT NOTIFY AND CURRETN CHANLLENGER
    // INIT - USE TO CHECKING WHETHER THE MULTIPLAYER MODE IS INIT OR NOT
    // ISHAVE MATCH - CHECKING THE DOWNLOADING DATA CONNECTION
    // NEWMATCH - CHECKING THE DATA SIGNIAL, USED FOR CHECKING WHETHER A NEW 
    // MATCH IS BEEN RECEIVING. THIS USED TO AUTO UPDATE A NEWMATCH IN MULTIPLAYER CLASS
    // FETCHPROCOMP - CHECKING WHETHER THE PROFILE HAVE BEEN YET ENTERED
    // NOTIFY - ONLY SHOW IN THE FIRST TIME LOGIN
    public int hintUsed;
    /// <summary>
    /// Set true only by the successful branches of Login and LoginWithFB; nothing here sets it back
    /// to false.
    /// </summary>
    public bool islogin;
    public bool receivedPush;
    public bool init;
    public bool ishaveMatch;
    public bool isNewMatch;
    /// <summary>
    /// Every successful login path sets this true, and so does FetchProfileCallback.
    /// </summary>
    public bool fetchProComp;
    public bool Notify;

    /// <summary>
    /// The first instance to wake keeps this reference, and later copies destroy themselves in
    /// Awake. Nothing here sets it back to null.
    /// </summary>
    public static MultiplayerManager instance = null;
    void Awake()
    {
        // Singleton code
        if (instance != null)
        {
            // Destroys the whole duplicate GameObject. The return then stops the duplicate from
            // overwriting instance or init.
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
        // END
    
        init = true;
    }
    /// <summary>
    /// Runs only on the surviving instance, after Awake. It gives the match lists fresh empty
    /// instances, clears the cached match and round, and reloads saved history.
    /// </summary>
    void Start()
    {
        // CHEAT CODE FOR UNLIMITED PLAY
        if (PlayerPrefs.GetString("UNLIMITEDSLOT", "NO") == "YES")
        {
            slot = 9999;
        }
        listIndexPack = new List<int>();
        PlayingMacthes = new List<ParseObject>();
        playerData = null;
        enemyData = null;
        currentMatchData = null;
        currentRoundData = null;
        LoadHistory();
    }
    /// <summary>
    /// Uses a one-row Leaderboard query, the top score, only as a reachability probe; the row
    /// itself is discarded. Exactly one of the two callbacks is queued on the main thread.
    /// </summary>
    public void CheckConnectionToParse( Action onSuccess, Action onFail)
    {
        ParseQuery<ParseObject> queryCheck = new ParseQuery<ParseObject>("Leaderboard")
                                                    .OrderByDescending("score")
                                                    .Limit(1);
        queryCheck.FindAsync().ContinueWith(t => {
            // A cancelled query counts as a failure, the same as a faulted one.
            if (t.IsFaulted || t.IsCanceled)
            {
                DoOnMainThread.instans.QueueOnMainThread(onFail);
            }
            else
            {
                DoOnMainThread.instans.QueueOnMainThread(onSuccess);
            }
        });
    }
    /*
    * FUNCTION RELATED TO THE FB LOGIN.
    * INCLUDING getting information from FB
    * PARSE QUERY AND GET INSTALLATION
    */
    public void CallFBLogin()
    {
        // AuthCallback receives the result of this permission request.
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    /// <summary>
    /// Does nothing while a Facebook session exists. Otherwise it starts the login and tells the
    /// leaderboard canvas in the same frame, before AuthCallback has run.
    /// </summary>
    public void FBLog()
    {
        if (FB.IsLoggedIn)
        {
        }
        else
        {
            CallFBLogin();
            // The leading slash makes Find match only a root object named CanvasLeaderBoard. If no
            // such object exists, Find returns null and GetComponent throws.
            var leaderboard = GameObject.Find("/CanvasLeaderBoard").GetComponent<Leaderboard>();
            leaderboard.OnClickFBLogin();
        }
    }
    void AuthCallback(ILoginResult result)
    {
        // Decides on FB.IsLoggedIn rather than on the result fields, so an error and a user cancel
        // both take the OnFBLoginCancel branch.
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            var aToken = AccessToken.CurrentAccessToken;
            // Print current access token's User ID
            MyDebug.LogI(aToken.UserId);
            // Print current access token's granted permissions
            foreach (string perm in aToken.Permissions)
            {
                MyDebug.LogI(perm);
            }
            // ConnectFB chooses between logging into an existing account and linking the current
            // guest account.
            ConnectFB();
        }
        else
        {
            var leaderboard = GameObject.Find("/CanvasLeaderBoard").GetComponent<Leaderboard>();
            leaderboard.OnFBLoginCancel();
            MyDebug.LogI("User cancelled login");
        }
    }
    public void ChooseOne(ParseObject data)
    {
        // Stored before PlayRound so the round-loading callbacks and the Multiplayer screens can
        // read it.
        currentMatchData = data;
        PlayRound(currentMatchData);
    }
    public void ConnectFB()
    {
        // Captures the guest userId before any Facebook step changes it. FetchProfileCallback
        // later passes it to SyncData as the id to rename from.
        oldUserId = PlayerPrefs.GetString("USERID");
        // Counts _User rows whose userId equals the Facebook user id. A count of 1 means an
        // account already exists, so LoginWithFB runs; 0 means the current guest account is linked
        // instead; a failed count cancels the login UI.
        ParseQuery<ParseObject> queryFB = new ParseQuery<ParseObject>("_User").WhereEqualTo("userId", AccessToken.CurrentAccessToken.UserId);
        queryFB.CountAsync().ContinueWith(c =>
        {
            if (c.IsFaulted || c.IsCanceled)
            {
                DoOnMainThread.instans.QueueOnMainThread(() =>
                {
                    GameObject.Find("/CanvasLeaderBoard").GetComponent<Leaderboard>().OnFBLoginCancel();
                });
            }
            else if (c.Result > 0)
            {
                DoOnMainThread.instans.QueueOnMainThread(() =>
                {
                    LoginWithFB();
                });
            }
            else
            {
                DoOnMainThread.instans.QueueOnMainThread(() =>
                {
                    linkAccFB();
                });
            }
        });
    }
    public void linkAccFB()
    {
        // Does nothing when the current user is already linked, and then no callback or UI update
        // follows. It needs a signed-in ParseUser.CurrentUser, such as the guest account from
        // Login.
        if (!ParseFacebookUtils.IsLinked(ParseUser.CurrentUser))
        {
            ParseFacebookUtils.LinkAsync(ParseUser.CurrentUser, AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString, AccessToken.CurrentAccessToken.ExpirationTime).ContinueWith(t =>
            {
                // The whole continuation is queued, so the failure UI, the profile fetch and the
                // installation update all run on the main thread.
                DoOnMainThread.instans.QueueOnMainThread(() =>
                {
                    if (t.IsFaulted || t.IsCanceled)
                    {
                        GameObject.Find("/CanvasLeaderBoard").GetComponent<Leaderboard>().OnFBLoginCancel();
                        return;
                    }
                    // After linking, the profile fetch rewrites the user's name and ids, and the
                    // installation is tagged with the Facebook id.
                    FetchFBProfile();
                    InstallationDevice(AccessToken.CurrentAccessToken.UserId);
                });
            });
        }

    }
    public void LoginWithFB()
    {
        MyDebug.LogI("LoginWithFB");
        // Logs into the Parse user already tied to this Facebook id. On failure the Multiplayer
        // screen shows its time-out.
        ParseFacebookUtils.LogInAsync(AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString, AccessToken.CurrentAccessToken.ExpirationTime)
            .ContinueWith(t =>
            {
                if (t.IsFaulted || t.IsCanceled)
                {
                    Multiplayer multi = Multiplayer.instance;
                    DoOnMainThread.instans.QueueOnMainThread(() =>
                    {
                        multi.TimedOut();
                    });
                }
                else
                {
                    // These fields are assigned on the continuation thread. Only the installation
                    // save and the toggle refresh are queued on the main thread.
                    player = ParseUser.CurrentUser;
                    islogin = true;
                    fetchProComp = true;
                    DoOnMainThread.instans.QueueOnMainThread(() =>
                    {
                        InstallationDevice(AccessToken.CurrentAccessToken.UserId);
                        Multiplayer.instance.RefreshToggle();
                    });
                }
            });
    }
    /// <summary>
    /// Stores userId on this device's installation and resets its badge count to 0. A failed save
    /// is only logged.
    /// </summary>
    private void InstallationDevice(string userID)
    {
        MyDebug.LogI("InstallationDevice " + userID);
        var currentInstallation = ParseInstallation.CurrentInstallation;
        currentInstallation["userId"] = userID;
        currentInstallation.Badge = 0;
        currentInstallation.SaveAsync().ContinueWith(t =>
        {
            if (t.IsFaulted || t.IsCanceled)
            {
                // Logs only the first inner exception, with its Parse error code, and does not
                // retry the save.
                foreach (Exception e in t.Exception.InnerExceptions)
                {
                    Debug.Log(e.Message + ":" + ((ParseException)e).Code);
                    break;
                }
            }
        });
    }
    public void FetchFBProfile()
    {
        // Requests only the name field from the Graph API; FetchProfileCallback handles the reply.
        FB.API("/me?fields=name", HttpMethod.GET, FetchProfileCallback, new Dictionary<string, string>());
    }
    /// <summary>
    /// Moves the current Parse user onto its Facebook identity: username and userId become the
    /// Facebook id and displayName becomes the Facebook name. SyncData then moves records from the
    /// old guest id, so "xyzGUEST" is renamed to the Facebook id "1234".
    /// </summary>
    void FetchProfileCallback(IGraphResult result)
    {
        var dict = result.ResultDictionary as Dictionary<string, object>;
        string name = dict["name"].ToString();
        ParseUser.CurrentUser.Username = AccessToken.CurrentAccessToken.UserId;
        ParseUser.CurrentUser["userId"] = AccessToken.CurrentAccessToken.UserId;
        ParseUser.CurrentUser["displayName"] = name;
        // The save is not awaited, so SyncData and the installation update start while it is still
        // in flight.
        ParseUser.CurrentUser.SaveAsync();
        player = ParseUser.CurrentUser;
        InstallationDevice(AccessToken.CurrentAccessToken.UserId);
        fetchProComp = true;
        SyncData(oldUserId, AccessToken.CurrentAccessToken.UserId, name);
    }

    private void SyncData(string oldId, string newId, string newName)
    {
        // userId carries the old id to match existing records. newUserId and newUsername carry the
        // replacement values.
        IDictionary<string, object> para = new Dictionary<string, object>(){
                {"newUsername", newName },
                {"newUserId", newId },
                {"userId", oldId }
        };
        // Runs the four rename cloud functions at the same time. If any of them fails, the
        // combined task faults and TimedOut is shown, even though the others may already have
        // finished.
        Task.WhenAll(ParseCloud.CallFunctionAsync<string>("modifyData", para),
        ParseCloud.CallFunctionAsync<string>("modifyResult", para),
        ParseCloud.CallFunctionAsync<string>("modifyHistory", para),
        ParseCloud.CallFunctionAsync<string>("modifyLeaderBoard", para)).ContinueWith(con =>
        {
            DoOnMainThread.instans.QueueOnMainThread(() =>
            {
                if (con.IsFaulted || con.IsCanceled)
                {
                    TimedOut();
                    return;
                }
                // Looks up the Facebook button by its full path under the leaderboard canvas and
                // switches it to the logout image.
                ButtonFB buttonFB = GameObject.Find("/CanvasLeaderBoard/Leaderboard/Scroll View/loading/FBLogin").GetComponent<ButtonFB>();
                buttonFB.SetImageFBLogOut();
                Multiplayer.instance.RefreshToggle();
            });
        });
    }
    /*
    * END FUNCTION
    */

    /*
    * Function that used to play round in the current variable
    * IF THE CURRENT MATCH IS COMPLETE, MARK IT AS SEEN IN THE SERVER AND SHOW THE END MATCH RESULT
    * OTHERWISE GET THE CURRENT ROUND AND SHOW THE GAMEPLAY MODE
    */
    private void PlayRound(ParseObject matchData)
    {
        string status = matchData.Get<string>("status");
        // The status string is compared with the Status.COMPLETE enum name. Any other value,
        // including playing, takes the round-loading branch.
        if (status == Status.COMPLETE.ToString())
        {
            MyDebug.LogI("SetHasSeen");
            // The match is identified by its userDataId and the local player by their userId, not
            // by Parse objectIds.
            IDictionary<string, object> paraHasSeen = new Dictionary<string, object>(){
                {"matchId", matchData.Get<string>("userDataId") },
                {"playerId", instance.player.Get<string>("userId")}
            };
            ParseCloud.CallFunctionAsync<ParseObject>("SetMatchHasSeen", paraHasSeen).ContinueWith(t1 =>
            {
                if (!t1.IsFaulted && !t1.IsCanceled)
                {
                    ParseObject res = t1.Result;
                    // The match object returned by the server replaces the cached one before the
                    // end-of-match screen reads it.
                    matchData = res;
                    currentMatchData = matchData;
                    DoOnMainThread.instans.QueueOnMainThread(() =>
                    {
                        Multiplayer.instance.ShowEndMatchResult();
                    });
                }
                else
                {
                    DoOnMainThread.instans.QueueOnMainThread(() =>
                    {
                        TimedOut();
                    });
                }
            });
        }
        else
        {
            MyDebug.LogI("Play round");
            // The local player's userId is later used to work out which side of the match is the
            // opponent.
            string userId = instance.player.Get<string>("userId");
            // Player and opponent ids come from the match's own playerID and enemyID, whoever the
            // local user is; currentRound is sent as its stored string.
            IDictionary<string, object> para = new Dictionary<string, object>(){
                {"matchId", matchData.Get<string>("userDataId") },
                {"currentRound", matchData.Get<string>("currentRound")},
                {"playerId",matchData.Get<string>("playerID")},
                {"opponentId", matchData.Get<string>("enemyID") }
            };
            ParseCloud.CallFunctionAsync<ParseObject>("GetCurrentRound", para).ContinueWith(t1 =>
            {
                if (!t1.IsFaulted && !t1.IsCanceled)
                {
                    ParseObject res = t1.Result;
                    currentRoundData = res;
                    // currentRound is stored as a string and parsed here, so "3" becomes 3.
                    currentRound = int.Parse(matchData.Get<string>("currentRound"));
                    playerData = res.Get<List<object>>("playerData");
                    enemyData = res.Get<List<object>>("opponentData");
                    string packName;
                    // A round without a packName has no pack chosen yet, so the local player spins
                    // the wheel.
                    bool hasPack = res.TryGetValue("packName", out packName);
                    // If the local user is the match's enemyID, the opponent is on the player side
                    // and playerData is checked; otherwise enemyData is checked. For example, with
                    // playerID "A", enemyID "B" and local user "B", five entries in playerData
                    // give true.
                    bool opponentHasPlayed=matchData.Get<string>("enemyID") == userId ? playerData.Count > 0:enemyData.Count>0;
                    // Branch order matters. A missing pack wins first; a pack the opponent has
                    // already played shows the wheel with that pack; a pack the opponent has not
                    // played yet is a replay.
                    if (!hasPack)
                    {
                        DoOnMainThread.instans.QueueOnMainThread(() =>
                        {
                            Multiplayer.instance.ShowWheelForPlayerToSpin();
                        });
                    }
                    else if (opponentHasPlayed)
                    {
                        DoOnMainThread.instans.QueueOnMainThread(() =>
                        {
                            Multiplayer.instance.ShowWheelScreenAndDisplayLastPack();
                        });
                    }
                    else
                    {
                        // Set before the screen call is queued, so ReplayRound sees rePlay as YES.
                        rePlay = REPLAY.YES;
                        DoOnMainThread.instans.QueueOnMainThread(() =>
                        {
                            Multiplayer.instance.ReplayRound();
                        });
                    }
                }
                else
                {
                    DoOnMainThread.instans.QueueOnMainThread(() =>
                    {
                        TimedOut();
                    });
                }
            });
        }
    }
    /*END FUNCTION*/
    /*
    * FUNCTION RELATED TO USER LOGIN 
    */

    private void TimedOut()
    {
        // Builds the error dialog from the Dialog/UIDialogOK resource.
        GameObject dialog = (GameObject)Instantiate(Resources.Load("Dialog/UIDialogOK"));
        // Passing false keeps the prefab's local position and scale under this object, instead of
        // preserving its world position.
        dialog.transform.SetParent(transform, false);
        dialog.GetComponent<UIDialogOK>().text.text ="Connection error! Please try again later.";
        // The dialog's action returns the game to the menu play style and calls
        // Multiplayer.BackKey.
        dialog.GetComponent<UIDialogOK>().Act = () => {
            GameManager.instance.playStyle = PlayType.MENU;
            Multiplayer.instance.BackKey();
        };
    }
    /// <summary>
    /// Creates a guest account whose username is the installation's device token and whose password
    /// is stored in PlayerPrefs. The sign-up task is returned to the caller, with the loading
    /// dialog shown before it starts.
    /// </summary>
    public Task Register(string name)
    {
        MyDebug.LogI("Register");
        ParseInstallation installation = ParseInstallation.CurrentInstallation;
        // Generated once, as 32 hex digits without hyphens, and kept so that Login can reuse the
        // same password on later runs.
        if (!PlayerPrefs.HasKey("PASSWORD")) PlayerPrefs.SetString("PASSWORD", Guid.NewGuid().ToString("N"));
        ParseUser user = new ParseUser() { Username = installation.DeviceToken, Password = PlayerPrefs.GetString("PASSWORD") };
        // The string "null" is a marker. Login replaces it with a guest id the first time it
        // succeeds.
        user["userId"] = "null";
        user["displayName"] = name;
        Multiplayer.instance.ShowDialogLoading();
        return user.SignUpAsync();
    }
    public void Login()
    {
        MyDebug.LogI("Login");
        // Logs in with the same device token and stored password that Register used.
        ParseUser.LogInAsync(ParseInstallation.CurrentInstallation.DeviceToken, PlayerPrefs.GetString("PASSWORD")).ContinueWith(t =>
        {
            if (t.IsFaulted || t.IsCanceled)
            {
                DoOnMainThread.instans.QueueOnMainThread(() =>
                {
                    // USERNAME is cleared only if no login has ever succeeded on this device. Once
                    // REGISTERSUCCESS is "TRUE", a failed login leaves it alone.
                    if (PlayerPrefs.GetString("REGISTERSUCCESS", string.Empty) != "TRUE")
                    {
                        PlayerPrefs.SetString("USERNAME", string.Empty);
                    }
                    MyDebug.LogI("Login Failed");
                });
            }
            else
            {
                DoOnMainThread.instans.QueueOnMainThread(() =>
                {
                    PlayerPrefs.SetString("REGISTERSUCCESS", "TRUE");
                    // displayName is overwritten from the USERNAME preference on every successful
                    // login.
                    ParseUser.CurrentUser["displayName"] = PlayerPrefs.GetString("USERNAME");
                    if (ParseUser.CurrentUser.Get<string>("userId") == "null")
                    {
                        // The guest id is the Parse objectId plus "GUEST", so "k3J9aB" becomes
                        // "k3J9aBGUEST". It is saved both locally and on the user.
                        string guestId = ParseUser.CurrentUser.ObjectId + "GUEST";
                        PlayerPrefs.SetString("USERID", guestId);
                        ParseUser.CurrentUser["userId"] = guestId;
                    }
                    // Reads the USERID preference, which the branch above has just set on a first
                    // guest login.
                    CreateLeaderBoardData(PlayerPrefs.GetString("USERID"));
                    InstallationDevice(ParseUser.CurrentUser.Get<string>("userId"));
                    // The user save is not awaited, so player and the login flags are set straight
                    // away.
                    ParseUser.CurrentUser.SaveAsync();
                    player = ParseUser.CurrentUser;
                    fetchProComp = true;
                    islogin = true;
                    // Calls Multiplayer.Refresh, which is separate from this class's lower-case
                    // refresh.
                    Multiplayer.instance.Refresh();
                    MyDebug.LogI("Login Success");
                });
            }
      });
    }
    private void CreateLeaderBoardData(string Id)
    {
        // Counts Leaderboard rows for this userId, so a row is created only when none exists.
        ParseQuery<ParseObject> checkExist = ParseObject.GetQuery("Leaderboard").WhereEqualTo("userId",Id);
        checkExist.CountAsync().ContinueWith(t =>
        {
            if(t.Result == 0)
            {
                // The new entry starts at score 0. It takes username and userId from player, not
                // from Id.
                IDictionary<string, object> joinLeader = new Dictionary<string, object>(){
                    {"score", 0},
                    {"username", player["displayName"].ToString()},
                    {"userId", player["userId"].ToString() }
                };
                ParseCloud.CallFunctionAsync<string>("LDBCreateUser", joinLeader);
            }    
        });
    }
    /*
    * THIS FUNCTION USED TO SAVE THE GAME BECAUSE THE GAME IS CRASH
    * TO MORE INFORMATION, CONFIG PARSE TO DO AS THE CASE
    */
    private void UserDataToJsonData(ParseObject PO)
    {
        // Writes a snapshot of a match row as JSON under the JSONDATA preference, using the same
        // keys as the UserData columns. LoadTempData reads it back.
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("userDataId", PO.Get<string>("userDataId"));
        dict.Add("playerID", PO.Get<string>("playerID"));
        dict.Add("playerName", PO.Get<string>("playerName"));
        dict.Add("enemyID", PO.Get<string>("enemyID"));
        dict.Add("enemyName", PO.Get<string>("enemyName"));
        dict.Add("status", PO.Get<string>("status"));
        dict.Add("playTurn", PO.Get<string>("playTurn"));
        dict.Add("currentRound", PO.Get<string>("currentRound"));
        dict.Add("playerWinNum", PO.Get<int>("playerWinNum"));
        dict.Add("enemyWinNum", PO.Get<int>("enemyWinNum"));
        dict.Add("winner", PO.Get<string>("winner"));
        string jsonData = Json.Serialize(dict);
        PlayerPrefs.SetString("JSONDATA", jsonData);
    }
    /// <summary>
    /// Writes a snapshot of a result row as JSON under the JSONREC preference, in the same way as
    /// the match snapshot.
    /// </summary>
    private void ResultsToJsonResult(ParseObject PO)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("FK_userDataId", PO.Get<string>("FK_userDataId"));
        dict.Add("packName", PO.Get<string>("packName"));
        dict.Add("Turn", PO.Get<string>("Turn"));
        dict.Add("player", PO.Get<string>("player"));
        dict.Add("opponent", PO.Get<string>("opponent"));
        dict.Add("playerData", PO.Get<IList<object>>("playerData"));
        dict.Add("opponentData", PO.Get<IList<object>>("opponentData"));
        dict.Add("timeCompPlayer", PO.Get<float>("timeCompPlayer"));
        dict.Add("timeCompOpponent", PO.Get<float>("timeCompOpponent"));
        dict.Add("status", PO.Get<string>("status"));
        dict.Add("dataTimePause", PO.Get<string>("dataTimePause"));
        dict.Add("winner", PO.Get<string>("winner"));
        dict.Add("hasBanHint", PO.Get<bool>("hasBanHint"));
        dict.Add("hasAdd1Hint", PO.Get<bool>("hasAdd1Hint"));
        string jsonData = Json.Serialize(dict);
        PlayerPrefs.SetString("JSONREC", jsonData);
    }
    /// <summary>
    /// Uploads both snapshots as upserts. Each must hold a JSON object with the expected keys.
    /// </summary>
    private void LoadTempData()
    {
        // READ LAST TEMP DATA TO UPDATE IN PARSE WHEN IS ONLINE
        Dictionary<string, object> userData = Json.Deserialize(PlayerPrefs.GetString("JSONDATA")) as Dictionary<string, object>;
        // Matches on userDataId. One or more rows means update the first; zero means create a new
        // row.
        ParseQuery<ParseObject> queryData = new ParseQuery<ParseObject>("UserData").WhereEqualTo("userDataId",userData["userDataId"]);
        queryData.CountAsync().ContinueWith(t =>
        {
            if (t.Result > 0)
            {
                queryData.FirstAsync()
                         .ContinueWith(d =>
                         {
                             // An update writes back only the enemy, status and playTurn fields.
                             // currentRound, the win counts and winner stay as they are on the
                             // server.
                             d.Result["enemyID"] = userData["enemyID"];
                             d.Result["enemyName"] = userData["enemyName"];
                             d.Result["status"] = userData["status"];
                             d.Result["playTurn"] = userData["playTurn"];
                             d.Result.SaveAsync();
                         });
            }
            else
            {
                // A new row gets every field that was saved in the snapshot.
                ParseObject newUser = new ParseObject("UserData");
                newUser["userDataId"] = userData["userDataId"];
                newUser["playerID"] = userData["playerID"];
                newUser["playerName"] = userData["playerName"];
                newUser["enemyID"] = userData["enemyID"];
                newUser["enemyName"] = userData["enemyName"];
                newUser["status"] = userData["status"];
                newUser["playTurn"] = userData["playTurn"];
                newUser["currentRound"] = userData["currentRound"];
                newUser["playerWinNum"] = userData["playerWinNum"];
                newUser["enemyWinNum"] = userData["enemyWinNum"];
                newUser["winner"] = userData["winner"];
                newUser.SaveAsync();
            }
            // The preference is cleared as soon as a branch starts, without waiting for the save
            // to finish.
            PlayerPrefs.SetString("JSONDATA", string.Empty);
        });

        Dictionary<string, object> resData = Json.Deserialize(PlayerPrefs.GetString("JSONREC")) as Dictionary<string, object>;
        // A result row is matched on both the match id and the Turn value, so each turn has its
        // own row.
        ParseQuery<ParseObject> queryRes = new ParseQuery<ParseObject>("Result").WhereEqualTo("FK_userDataId", resData["FK_userDataId"])
                                                                                .WhereEqualTo("Turn", resData["Turn"]);
        // Runs alongside the match upload above; neither waits for the other.
        queryRes.CountAsync().ContinueWith(c =>
        {
            if (c.Result > 0)
            {
                queryRes.FirstAsync().ContinueWith(r =>
                {
                    // An update leaves packName, player, winner and hasAdd1Hint unchanged on the
                    // server.
                    r.Result["opponent"] = resData["opponent"];
                    r.Result["playerData"] = resData["playerData"];
                    r.Result["opponentData"] = resData["opponentData"];
                    r.Result["timeCompPlayer"] = resData["timeCompPlayer"];
                    r.Result["timeCompOpponent"] = resData["timeCompOpponent"];
                    r.Result["status"] = resData["status"];
                    r.Result["dataTimePause"] = resData["dataTimePause"];
                    r.Result["hasBanHint"] = resData["hasBanHint"];
                    r.Result.SaveAsync();
                });
            }
            else
            {
                // A new result row is created without winner or hasAdd1Hint, even though the
                // snapshot holds them.
                ParseObject newRes = new ParseObject("Result");
                newRes["FK_userDataId"] = resData["FK_userDataId"];
                newRes["packName"] = resData["packName"];
                newRes["Turn"] = resData["Turn"];
                newRes["player"] = resData["player"];
                newRes["playerData"] = resData["playerData"];
                newRes["opponentData"] = resData["opponentData"];
                newRes["opponent"] = resData["opponent"];
                newRes["timeCompPlayer"] = resData["timeCompPlayer"];
                newRes["timeCompOpponent"] = resData["timeCompOpponent"];
                newRes["status"] = resData["status"];
                newRes["dataTimePause"] = resData["dataTimePause"];
                newRes["hasBanHint"] = resData["hasBanHint"];
                newRes.SaveAsync();
            }
            // Cleared while the save may still be in flight, just like JSONDATA.
            PlayerPrefs.SetString("JSONREC", string.Empty);
        });

    }

    // REFRESH FUNCTION TO USED FOR RESET THE GAMEPLAY MODE.
    public void refresh()
    {
        // Resets only the per-match flags, counters and lists. currentRound, playerData,
        // enemyData, currentMatchData and the login state are kept.
        rePlay = REPLAY.NO;
        completeTurn = COMPLETETURN.NO;
        playerScore =  -1;
        numCompletePack = 0;
        // Clear requires the lists to exist, and Start creates them.
        listIndexPack.Clear();
        PlayingMacthes.Clear();
        isNewMatch = false;
    }

    // GENERATE NEW ID FOR MULTIPLAYER ID
    public string GenerateId(bool isfull = true)
    {
        // Builds an id from the local time in day, month, year, hour, minute, second order. Day,
        // month and the time fields are padded to two digits and the hour runs 0 to 23, so 9:07:03
        // adds "090703". With isfull the user's userId comes first, and two calls in the same
        // second give the same id.
        string data = string.Empty;
        DateTime now = DateTime.Now;
        if (isfull)
        {
            data = ParseUser.CurrentUser.Get<string>("userId");
            data += now.Day.ToString("00") + now.Month.ToString("00") + now.Year.ToString();
            data += now.Hour.ToString("00") + now.Minute.ToString("00") + now.Second.ToString("00");
        }
        else
        {
            data = now.Day.ToString("00") + now.Month.ToString("00") + now.Year.ToString();
            data += now.Hour.ToString("00") + now.Minute.ToString("00") + now.Second.ToString("00");
        }
        return data;
    }
    //LOAD HISTORY CARD IN PLAYER PREFS IN THE DEVICE
    public void LoadHistory()
    {
        // A missing or empty HISTORY preference gives an empty list. Stored JSON that is not an
        // array makes the as-cast give null.
        if (PlayerPrefs.GetString("HISTORY", string.Empty) != string.Empty)
        {
            ListHistory = Json.Deserialize(PlayerPrefs.GetString("HISTORY")) as List<object>;
        }
        else
        {
            ListHistory = new List<object>();
        }
    }
}
    /*
     * CLASS USED TO SETUP THE DATA COLLUM FROM THE PARSE
     * CURRENT CLASS USED:
     * MATCHDATA, RESULT  ,HISTORY, NOTIFY, LEADERBOARD
     * WHAT ARE BELOW?
     * USERDATA USED FOR STORE THE USER INFORMATION, LOGIN USER TO THE PARSE
    */
public class MatchData
{
    /// <summary>
    /// Parse class name for match rows. The other constants are its columns and match the keys
    /// UserDataToJsonData writes.
    /// </summary>
    public const string DATANAME = "UserData";
    public const string DATAID = "userDataId";
    public const string PLAYERID = "playerID";
    public const string PLAYERNAME = "playerName";
    public const string ENEMYID = "enemyID";
    public const string ENEMYNAME = "enemyName";
    public const string PLAYTURN = "playTurn";
    public const string STATUS = "status";
    public const string PLAYERWINNUM = "playerWinNum";
    public const string ENEMYWINNUM = "enemyWinNum";
    public const string CURRENTROUND = "currentRound";
    public const string WINNER = "winner";
    public const string CREATEDAT = "createdAt";
    public const string PLAYERSCORE = "playerScore";
    public const string ENEMYSCORE = "enemyScore";
    public const string ROUNDSRESULT = "RoundsResult";
    public const string HASSEENRESULT = "hasSeenResult";
}
public class Result
{
    /// <summary>
    /// Parse class name for per-turn results. The stored column for pause time is spelled
    /// dataTimePause, and ResultsToJsonResult and LoadTempData use the same spelling.
    /// </summary>
    public const string DATANAME = "Result";
    public const string USERDATAID = "FK_userDataId";
    public const string PACKNAME = "packName";
    public const string TURN = "Turn";
    public const string PLAYER = "player";
    public const string PLAYERDATA = "playerData";
    public const string TIME_COMP_PLA = "timeCompPlayer";
    public const string OPPONENT = "opponent";
    public const string OPPONENTDATA = "opponentData";
    public const string TIME_COMP_OPP = "timeCompOpponent";
    public const string PLAYERSCORE = "playerScore";
    public const string OPPONENTSCORE = "opponentScore";
    public const string WINNER = "winner";
    public const string STATUS = "status";
    public const string DATETIMEPAUSE = "dataTimePause";
    public const string HASBANHINT = "hasBanHint";
    public const string HASADD1HINT = "hasAdd1Hint";
}
public class Notification
{
    /// <summary>
    /// Parse class name and columns for notification rows.
    /// </summary>
    public const string DATANAME = "Notification";
    public const string USERID = "userId";
    public const string WINNNER = "winner";
    public const string OPPONENTNAME = "opponentName";
    public const string NUMTURN = "numTurn";
    public const string NUMPACKWIN = "numPackWin";
    public const string NUMPACKLOSE = "numPackLose";
    public const string SCORE = "score";
    public const string TYPE = "type";
    public const string MATCHID = "matchId";
}
public class LeaderBoardData
{
    /// <summary>
    /// Parse class name and columns for leaderboard rows. CheckConnectionToParse orders this class
    /// by score, and LDBCreateUser is given score, username and userId.
    /// </summary>
    public const string DATANAME = "Leaderboard";
    public const string USERID = "userId";
    public const string USERNAME = "username";
    public const string SCORE = "score";
    public const string DELTA = "delta";
    public const string OLDRANK = "oldrank";
    public const string RANK = "rank";
}
public class UserData
{
    /// <summary>
    /// Columns on the built-in _User class; it has no DATANAME. Register, Login and
    /// FetchProfileCallback write userId and displayName.
    /// </summary>
    public const string USERID = "userId";
    public const string DISPLAYNAME = "displayName";
    public const string FACEBOOKID = "FacebookID";
}
public class History
{
    /// <summary>
    /// Parse class name and columns for match history rows.
    /// </summary>
    public const string DATANAME = "History";
    public const string PLAYERID = "playerId";
    public const string OPPONENTID = "opponentId";
    public const string OPPONENTNAME = "opponentName";
    public const string WINNER = "winner";
    public const string NUMWON = "numWon";
    public const string NUMLOST = "numLost";
    public const string ROUND = "round";
    public const string STATUS = "status";
}
