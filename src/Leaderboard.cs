/*
 * Shows an online leaderboard stored in Parse. When the panel opens and the player is logged in
 * with Facebook, it fetches the top 50 scores, the total player count and the player's own rank,
 * then lays rows out in a scroll content view. Parse calls finish on task continuations, so each
 * one hands its UI work to DoOnMainThread before touching Unity objects. Rows are pooled:
 * removePrefabUser hides and collects them, getPrefabUser reuses them, and the first three
 * children of the content view are fixed top-three slots. LparseObj holds the fetched entries in
 * display order and loadedUser counts how many are drawn, which seeMore extends page by page.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Parse;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using MiniJSON;

public class Leaderboard : MonoBehaviour {
	/// <summary>
	/// Height given to the content view after the first page; seeMore grows it from there by ALINGE
	/// per added row.
	/// </summary>
	private const float ContantHeigh = 1431;
	/// <summary>
	/// Guards InitLeaderboard: LOADING blocks a second load until GenericUser sets LOADED or a
	/// failed fetch sets UNLOAD.
	/// </summary>
	private LDSTATE ldstate;
	public Text playerCount;
	private int playersNum;
	public GameObject user;
	public Transform contanView;
	public GameObject myInfo;
	public Sprite[] downUpIcon;
	public Sprite[] top123;
	public Text loadingtxt;
	public Text loadingMyinfotxt;
	public Image imgLeaderBoardTmp;
	public Button btnFb;
	private float XUSER = 0;
	/// <summary>
	/// Row layout: a row at index i sits at y = top3pos - i * ALINGE, so row 5 lands at -70 - 5*132
	/// = -730.
	/// </summary>
	private float ALINGE = 132;
	private float top3pos = -70;
	/// <summary>
	/// Fetched entries in the order they are drawn; an entry's index here is its shown rank minus
	/// one.
	/// </summary>
	List<ParseObject> LparseObj = new List<ParseObject> ();
	/// <summary>
	/// Pool of hidden row objects, filled by removePrefabUser and handed out by getPrefabUser.
	/// </summary>
	List<GameObject> Lus = new List<GameObject> ();
	public GameObject seeMoreBtn;
	/// <summary>
	/// Number of rows drawn so far; GenericUser sets it to 10 and seeMore adds to it.
	/// </summary>
	private int loadedUser;
	private IEnumerable<ParseObject> results;
	/// <summary>
	/// Y position of the last placed row, used to put the see-more button one slot below it.
	/// </summary>
	private float lastAnchorUser;
	private int myrank;
	private ParseObject Myresults;
	/// <summary>
	/// Set in Awake so other code can reach the live panel; a later instance replaces an earlier
	/// one.
	/// </summary>
	public static Leaderboard instance = null;

	void  Awake (){
		instance = this;
	}

	void Start(){
		ldstate = LDSTATE.UNLOAD;
	}

	/// <summary>
	/// Loads only when the panel's first child is showing, so a login finishing while the
	/// leaderboard is hidden starts no queries.
	/// </summary>
	private void AutoLoadWhenFBlogIn(){
		if (transform.GetChild(0).gameObject.activeInHierarchy) {
			InitLeaderboard();
		}
	}

	/// <summary>
	/// Not logged in: shows the login prompt and button. Logged in: marks the state LOADING and
	/// starts the fetch.
	/// </summary>
	private void checkLogin(){
		if (!Facebook.Unity.FB.IsLoggedIn) {
			loadingtxt.text = "Log in with Facebook \nto see and join the Leaderboard";
			loadingMyinfotxt.enabled = false;
			imgLeaderBoardTmp.enabled = true;
			btnFb.gameObject.SetActive(true);
		} else {
			ldstate = LDSTATE.LOADING;
			loadingtxt.color = Color.white;
			loadingMyinfotxt.enabled = true;
			loadingtxt.text = "LOADING...";
			imgLeaderBoardTmp.enabled = false;
			btnFb.gameObject.SetActive(false);
			init ();
		}
	}

	public void OnClickFBLogin(){
		loadingtxt.color = Color.white;
		loadingMyinfotxt.enabled = true;
		loadingtxt.text = "LOADING...";
		imgLeaderBoardTmp.enabled = false;
		btnFb.gameObject.SetActive(false);
	}

	public void OnFBLoginCancel(){
		loadingtxt.text = "Log in with Facebook \nto see and join the Leaderboard";
		loadingMyinfotxt.enabled = false;
		imgLeaderBoardTmp.enabled = true;
		btnFb.gameObject.SetActive(true);
	}

	public void FBLogin(){
		MultiplayerManager.instance.CallFBLogin ();
	}


	/// <summary>
	/// Re-entry is ignored while a load is in flight; the player count query runs before the login
	/// check, so it runs whether or not the player is logged in.
	/// </summary>
	public void InitLeaderboard(){
		if (ldstate == LDSTATE.LOADING) {
			return;
		}
		getPlayerNum ();
		checkLogin ();
	}

	/// <summary>
	/// removePrefabUser must run first: it clears LparseObj and pools old rows, otherwise new
	/// results would be appended after the previous list.
	/// </summary>
	private void init(){
		removePrefabUser ();
		getLeaderboard ();
	}

	public void getLeaderboard(){
		// Top 50 by score; getMyScore runs alongside it because the player may rank below these.
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("Leaderboard").OrderByDescending("score").Limit(50);
		query.FindAsync().ContinueWith(t => {
			if (t.IsFaulted || t.IsCanceled) {
				MyDebug.LogI("Error get leaderboard");
				// Back to UNLOAD so the next InitLeaderboard can retry.
				ldstate = LDSTATE.UNLOAD;
			} else {
			    results = t.Result;
					DoOnMainThread.instans.QueueOnMainThread(() => {
						loadingtxt.enabled = false;
						GenericUser (results);
					});
			}
		});
		getMyScore ();
	}

	private void getPlayerNum(){
		playersNum = 0;
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("Leaderboard").OrderByDescending("score");
		query.CountAsync().ContinueWith(t2 => {
			if (t2.IsFaulted || t2.IsCanceled) {
				// -1 marks a failed count and is shown as is.
				playersNum = -1;
			} else {
				playersNum = t2.Result;
			}
			DoOnMainThread.instans.QueueOnMainThread(() => {
				setCoutPlayers(playersNum);
			});
		});
	}

	private void setCoutPlayers(int count){
		playerCount.text = count + " PLAYERS";
	}

	/// <summary>
	/// Merges results into LparseObj, then draws at most the first pageSize entries. Rows 0–2 reuse
	/// the fixed top-three children; later rows come from the pool and are positioned by index.
	/// Child order in a row is avatar, background, rank, name, score.
	/// </summary>
	public void GenericUser(IEnumerable<ParseObject> results){
		int i = 0;
		int pageSize = 10;
		loadedUser = pageSize;
		addResultToListLparseObj (results);
		foreach (ParseObject result in LparseObj) {
			GameObject us = null;
			if (i < 3) {
				us = contanView.GetChild(i).gameObject;
				us.SetActive(true);
			} else {
				us = getPrefabUser();
				us.transform.SetParent(contanView, false);  
				us.transform.localScale  = new Vector3(1f, 1f, 1f);
				RectTransform rs = us.GetComponent<RectTransform>();
				lastAnchorUser = top3pos - i * ALINGE;
				rs.anchoredPosition = new Vector3(XUSER, lastAnchorUser, 0f);
			}
			if (i < pageSize) {
				us.transform.GetChild(2).GetComponent<Text>().text = (i + 1).ToString();

				StartCoroutine(DownloadAvatar(result.Get<string>("userId"), us.transform.GetChild(0)));

				us.transform.GetChild(3).GetComponent<Text>().text = MyUtils.CutText(result.Get<string>("username"), Const.PLAYERNAME_CHARACTERS_LIMIT);
				us.transform.GetChild(4).GetComponent<Text>().text = result.Get<int>("score").ToString();
				// Tints every other row from index 4 (4, 6, 8) so lines alternate; the top three
				// keep their own styling.
				if (i % 2 == 0 && i > 2) {
					us.transform.GetChild(1).GetComponent<Image>().color = Color.white;
				}
			}
			i++;
			if (i >= pageSize) break;
		}
		MyDebug.LogI (i + "-" + pageSize + " - " + loadedUser + "-" + LparseObj.Count);
		// The button appears only when all ten slots were filled and more entries remain, placed
		// at the next slot: -70 - 10*132 = -1390.
		if (i == pageSize && loadedUser < LparseObj.Count) {
			MyDebug.LogI ("playersNum " + playersNum);
				seeMoreBtn.gameObject.SetActive(true);
				lastAnchorUser = top3pos - i * ALINGE;
				seeMoreBtn.GetComponent<RectTransform>().anchoredPosition = new Vector3(XUSER, lastAnchorUser, 0f);
		} else {
			seeMoreBtn.gameObject.SetActive(false);
		}

		RectTransform rt = contanView.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, ContantHeigh);
		
		ldstate = LDSTATE.LOADED;
	}

	/// <summary>
	/// Appends new entries, skipping ones already held, then moves the player's own entry after
	/// every other entry with the same score. Example: scores [100, 90 me, 90, 90, 80]; scanning
	/// from the end, the last 90 is at index 3, so the player's entry swaps with it and shows
	/// fourth. This matches getMyScore, which counts all others with an equal or higher score.
	/// </summary>
	private void addResultToListLparseObj(IEnumerable<ParseObject> results){
		ParseObject myScore = null;
		foreach (ParseObject item in results) {
			if (!LparseObj.Contains(item)) LparseObj.Add (item);
			if (item.Get<string> ("userId") == MultiplayerManager.instance.player.Get<string> ("userId")){
				myScore = item;
			}
		}
		if (myScore != null){
			for (int i = LparseObj.Count - 1; i >= 0; i--){
				if (LparseObj[i].Get<int> ("score") == myScore.Get<int> ("score")){
					// When the last tied entry is the end of the list, the player's entry is moved
					// to the end instead of swapped.
					if (i == LparseObj.Count - 1){
						LparseObj.Remove(myScore);
						LparseObj.Add (myScore);
					} else {
						int index = LparseObj.IndexOf(myScore);
						LparseObj[index] = LparseObj[i];
						LparseObj[i] = myScore;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Draws up to "more" further rows starting at loadedUser, clamped to what LparseObj holds.
	/// Example: with loadedUser 10, 14 entries and more 10, more becomes 4; rows 10–13 are added
	/// and the content height grows by 4*132 = 528.
	/// </summary>
	public void seeMore(int more){
		if (loadedUser + more > LparseObj.Count) {
			more = LparseObj.Count - loadedUser;
		}
		for (int i = loadedUser; i < loadedUser + more; i++) {
			if (i > LparseObj.Count){
				more = i;
				break;
			}
			GameObject us = getPrefabUser();
			us.transform.SetParent(contanView, false); 
			us.transform.localScale  = new Vector3(1f, 1f, 1f);
			RectTransform rs = us.GetComponent<RectTransform>();
			lastAnchorUser = top3pos - i * ALINGE;
			rs.anchoredPosition = new Vector3(XUSER, lastAnchorUser, 1f);
			if (i < loadedUser + more) {
				us.transform.GetChild(2).GetComponent<Text>().text = (i + 1).ToString();

				StartCoroutine(DownloadAvatar(LparseObj[i].Get<string>("userId"), us.transform.GetChild(0)));

				us.transform.GetChild(3).GetComponent<Text>().text = MyUtils.CutText(LparseObj[i].Get<string>("username"), Const.PLAYERNAME_CHARACTERS_LIMIT);
				us.transform.GetChild(4).GetComponent<Text>().text = LparseObj[i].Get<int>("score").ToString();
				// Here the tint applies to every even index, continuing the pattern GenericUser
				// started at 4.
				if (i % 2 == 0) {
					us.transform.GetChild(1).GetComponent<Image>().color = Color.white;
				}
			}
		}
		RectTransform rt = contanView.GetComponent<RectTransform>();
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.rect.height + more * ALINGE);
		
		loadedUser += more;
		// The button moves one slot below the last drawn row while entries remain.
		if (loadedUser < LparseObj.Count) {
			seeMoreBtn.SetActive(true);
			lastAnchorUser = lastAnchorUser - ALINGE;
			seeMoreBtn.GetComponent<RectTransform>().anchoredPosition = new Vector3(XUSER, lastAnchorUser, 1f);
		} else {
			seeMoreBtn.SetActive(false);
		}
	}

	/// <summary>
	/// Fetches entries at or below the last held score, excluding that entry's user, and merges
	/// them; on success every new entry is drawn and the button hidden. On failure it only draws up
	/// to ten more from what is already held.
	/// </summary>
	private void getSeeMore(){
		int score = LparseObj [LparseObj.Count - 1].Get<int> ("score");
		string userId = LparseObj [LparseObj.Count - 1].Get<string> ("userId");
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("Leaderboard").OrderByDescending("score");
		query.WhereLessThanOrEqualTo ("score", score);
		query.WhereNotEqualTo ("userId", userId);
		query.FindAsync ().ContinueWith (t => {
			if (t.IsFaulted || t.IsCanceled) {
				MyDebug.LogI("Error get see more");
				DoOnMainThread.instans.QueueOnMainThread(() => {
					seeMore(10);
				});
			} else {
				addResultToListLparseObj (t.Result);
				DoOnMainThread.instans.QueueOnMainThread(() => {
					seeMore (LparseObj.Count - loadedUser);
					seeMoreBtn.SetActive (false);
				});
			}
		});
	}

	/// <summary>
	/// Pulls the first pooled row and reactivates it, or instantiates a new one from the user
	/// prefab when the pool is empty.
	/// </summary>
	private GameObject getPrefabUser(){
		if (Lus.Count == 0) {
			return Instantiate (user);
		} else {
			GameObject pref = Lus [0];
			Lus.RemoveAt(0);
			pref.SetActive (true);
			return pref;
		}
	}

	/// <summary>
	/// Hides the top-three slots and moves every other child except the see-more button into the
	/// pool; the Contains check stops a row from being pooled twice across repeated calls. Also
	/// empties LparseObj and hides the player's own panel.
	/// </summary>
	private void removePrefabUser(){
		loadingtxt.enabled = true;
		loadingMyinfotxt.enabled = true;
		myInfo.SetActive(false);
		LparseObj.Clear ();
		for (int i = 0; i < contanView.childCount; i++) {
			if (i < 3) {
				contanView.GetChild(i).gameObject.SetActive(false);
			} else if (contanView.GetChild(i).gameObject != seeMoreBtn && !Lus.Contains(contanView.GetChild(i).gameObject)){
				Lus.Add (contanView.GetChild(i).gameObject);
				contanView.GetChild(i).gameObject.SetActive(false);
			}
		}
	}
	private void createUserPrefab(){
		for (int i = 0; i < 10; i ++) {
			GameObject user1 = Instantiate (user);
			user1.SetActive (false);
			Lus.Add (user1);
		}
	}

	/// <summary>
	/// Two chained queries: first the player's own row, then the count of other users scoring at
	/// least as much. Rank is that count plus one, so 3 such users give rank 4. The fetched score
	/// is written back to MultiplayerManager.playerScore before showMyScore reads it.
	/// </summary>
	private void getMyScore(){
		string userId = string.Empty;
		userId = MultiplayerManager.instance.player.Get<string> ("userId");
		int score = MultiplayerManager.instance.playerScore;
		ParseQuery<ParseObject> query = new ParseQuery<ParseObject>("Leaderboard")
			.WhereEqualTo("userId", userId);
		query.FirstAsync().ContinueWith(t1 => {
			if (t1.IsFaulted || t1.IsCanceled) {
				MyDebug.LogI ("Error get leaderboard");
				DoOnMainThread.instans.QueueOnMainThread(() => {
					loadingMyinfotxt.text = "play and get your score!";
				});
			} else {
				score = t1.Result.Get<int>("score");
				MultiplayerManager.instance.playerScore = score;
				ParseQuery<ParseObject> queryRank = new ParseQuery<ParseObject>("Leaderboard")
					.WhereNotEqualTo("userId", userId)
						.WhereGreaterThanOrEqualTo("score", score);
				queryRank.CountAsync().ContinueWith(t => {
					if (t.IsFaulted || t.IsCanceled) {
						MyDebug.LogI("Error get leaderboard");
						myrank = -1;
						DoOnMainThread.instans.QueueOnMainThread(() => {
							loadingMyinfotxt.text = "play and get your score!";
							myrank = 0;
						});
					} else {
						myrank = t.Result + 1;
						DoOnMainThread.instans.QueueOnMainThread(() => {
							showMyScore(myrank, MultiplayerManager.instance.player.Get <string>("userId"));
						});
					}
				});
			}
		});
	}

	/// <summary>
	/// The medal child is shown only for ranks 1–3, picking top123[rank - 1]; rank 0 or less hides
	/// it.
	/// </summary>
	private void showMyScore(int rank, string userId){
		loadingMyinfotxt.enabled = false;
		myInfo.SetActive(true);
		myInfo.transform.GetChild(2).GetComponent<Text>().text = rank.ToString();

		StartCoroutine(DownloadAvatar(userId, myInfo.transform.GetChild(0)));

		myInfo.transform.GetChild(3).GetComponent<Text>().text = MultiplayerManager.instance.player.Get<string> ("displayName");
		myInfo.transform.GetChild(4).GetComponent<Text>().text = MultiplayerManager.instance.playerScore.ToString();
		if (rank <= 3 && rank > 0) {
			myInfo.transform.GetChild(5).gameObject.SetActive(true);
			myInfo.transform.GetChild(5).GetComponent<Image>().sprite = top123[rank - 1];
		} else {
			myInfo.transform.GetChild(5).gameObject.SetActive(false);
		}
		myrank = 0;
	}

	/// <summary>
	/// Sends the typed score with the player's name and id to the updateScore cloud function;
	/// int.Parse throws if the field is not a whole number.
	/// </summary>
	public void postScore(InputField Inputscore){
		IDictionary<string, System.Object> dict = new Dictionary<string, System.Object>
		{
			{ "score", int.Parse(Inputscore.text) },
			{ "username", MultiplayerManager.instance.player["username"].ToString() },
			{ "userId", MultiplayerManager.instance.player["userId"].ToString() }
		};
		ParseCloud.CallFunctionAsync<string>("updateScore", dict);

		ParseObject scoreld = new ParseObject ("Leaderboard");
		scoreld ["username"] = string.Empty;
		scoreld ["score"] = string.Empty;
		scoreld ["userId"] = string.Empty;
		scoreld.SaveAsync ();
	}

	private IEnumerator postUser(){
		int i = 94;
		while (i < 150) {
			yield return null;
			ParseObject scoreld = new ParseObject ("Leaderboard");
			scoreld ["username"] = "MyName" + i;
			scoreld ["score"] = i;
			scoreld ["userId"] = "12345" + i;
			scoreld.SaveAsync ();
			i++;
		}
	}
	
	/// <summary>
	/// Ids containing GUEST, or equal to the text null, get the default avatar. Otherwise the image
	/// is cached as the id plus -Avatar.png in persistentDataPath. A cached file is loaded
	/// directly; if there is none, the Graph picture endpoint returns JSON whose data.url is
	/// downloaded, written to the cache and shown.
	/// </summary>
	public IEnumerator DownloadAvatar (string fbID, Transform img){
		if (!fbID.Contains("GUEST") && fbID != "null") {
			string destination = System.IO.Path.Combine (Application.persistentDataPath, fbID + "-Avatar.png");
			// An id that would make the file resolve anywhere but directly inside
			// persistentDataPath gets the default avatar, and nothing is read or written.
			if (!IsDirectlyInFolder(destination, Application.persistentDataPath)) {
				img.GetComponent<Image>().sprite = MultiplayerManager.instance.defaultAvatar;
				yield break;
			}
			Texture2D avatar;
			if (System.IO.File.Exists(destination)) {
				byte[] dataread = System.IO.File.ReadAllBytes(destination);
				Texture2D tture = new Texture2D (175, 175, TextureFormat.RGB24, true);				
				tture.LoadImage (dataread);
				avatar = tture;
				Sprite sp1 = Sprite.Create (avatar, new Rect (0, 0, avatar.width, avatar.height), new Vector2(0.5f, 0.5f), 1.0f);
				img.GetComponent<Image>().sprite = sp1;
			}else {
				string avatarUrl = "https://graph.facebook.com/" + fbID + "/picture?type=large&redirect=false";
				
				MyDebug.LogI("Downloading avatar: " + avatarUrl);
				WWW www = new WWW(avatarUrl);
				yield return www;
				
				if (!string.IsNullOrEmpty(www.error)) {
					MyDebug.LogE("Failed to download avatar, reason: " + www.error);
					img.GetComponent<Image>().sprite = MultiplayerManager.instance.defaultAvatar;
				} else {
					// With redirect=false the response is JSON rather than the image, so the
					// picture address is read from data.url before a second request.
					var dict = Json.Deserialize(www.text) as Dictionary<string, object>;
					var dataDict = dict["data"] as Dictionary<string, object>;
					string picUrl =  (string) dataDict["url"];
					WWW url = new WWW(picUrl);
					yield return url;
					avatar = url.texture;
					
					//texture -> byte
					byte[] dataToSave = avatar.EncodeToJPG();
					
					//save to local
					System.IO.File.WriteAllBytes (destination, dataToSave);
					
					Sprite sp = Sprite.Create (avatar, new Rect (0, 0, avatar.width, avatar.height), new Vector2(0.5f, 0.5f), 1.0f);
					img.GetComponent<Image>().sprite = sp;
				}
			}
		} else {
			img.GetComponent<Image>().sprite = MultiplayerManager.instance.defaultAvatar;
		}
	}



	/// <summary>
	/// Compares the fully resolved parent directory of path with the resolved folder, both without
	/// trailing separators, using ordinal comparison. Example: folder /data and path /data/a.png
	/// give parent /data, so true; /data/sub/a.png gives /data/sub, so false. A path with no
	/// parent, such as a root, returns false.
	/// </summary>
	private static bool IsDirectlyInFolder(string path, string folder){
		string baseFull = System.IO.Path.GetFullPath (string.IsNullOrEmpty(folder) ? "." : folder)
			.TrimEnd (System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
		string parent = System.IO.Path.GetDirectoryName (System.IO.Path.GetFullPath (path));
		if (parent == null) {
			return false;
		}
		parent = parent.TrimEnd (System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
		return string.Equals (parent, baseFull, StringComparison.Ordinal);
	}

	/// <summary>
	/// Pools rows and clears entries before hiding the panel, so reopening starts from an empty
	/// list.
	/// </summary>
	public void OnBackClick(GameObject leaderboard){
		removePrefabUser ();
		leaderboard.SetActive (false);
	}
}
