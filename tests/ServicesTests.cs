/*
 * Drives the game through `Play` scripts and `Engine.Run` calls, then checks the text log and
 * saved `PlayerPrefs` for the ads, native-ad, analytics, achievement, notification, push, offer
 * and server-message services. Helpers seed state the way the game writes it. `Progress` fills
 * per-chapter star strings, `Offer` builds feature offers fed through `BatchPlugin`'s unlock hook,
 * and `PlayAmsterdam20` scripts a full level. Each test builds a new `Play`, except where
 * `freshFiles: false` keeps saved state to test once-per-user behaviour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Batch;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServicesTests {
	/// <summary>
	/// Missing keys read as 0, so asserting 0 also covers a key that was never written.
	/// </summary>
	static int Pref(string key) { return PlayerPrefs.GetInt(key, 0); }

	// Marks the first n levels of a pack done with the given stars, as the level grid saves them.
	static void Progress(string pack, int n, int stars) {
		// Writes 25 levels per chapter under keys pack1, pack2, and so on. For example, n=95 gives
		// chapters 0 to 3, and the last one holds min(25, 95-75)=20 entries (levels 76 to 95).
		// When n is 0, nothing is written.
		for (int chapter = 0; chapter * 25 < n; chapter++)
			PlayerPrefs.SetString(pack + (chapter + 1), string.Join(",", Enumerable.Range(chapter * 25 + 1, System.Math.Min(25, n - chapter * 25)).Select(l => l + "-" + stars)));
	}

	// Opens Amsterdam level 20 from the menu and draws its solution.
	static string[] PlayAmsterdam20() => new[] { "call UImanager.onSinglePlayClick /Canvas/menuMiddle", "call PackManager.onAmsterdamClick",
		"call LevelSelection.Clicked /Canvas/MenuLast/LevelGrid/Page0/20", "seconds 0.5" }.Concat(Play.Draw(Play.Amsterdam20)).Append("seconds 4").ToArray();

	/// <summary>
	/// A null message leaves out reward_message entirely. With no features, the offer only carries
	/// the message.
	/// </summary>
	static Offer Offer(string message, params string[] features) {
		var offer = new Offer();
		foreach (string f in features) offer.Features.Add(new Feature { Reference = f });
		if (message != null) offer.AdditionalParameters["reward_message"] = message;
		return offer;
	}

	[Fact]
	public void AdsStartFetchAndShowTheBanner() {
		var play = new Play();
		// The first frame starts Heyzap and prefetches the rewarded video before the interstitial,
		// in that order.
		string o = play.Run("frames 1", "call ADSManager.ShowBanner", "call ADSManager.HideBanner");
		Assert.Contains("heyzap: started\nheyzap: rewarded video fetched\nheyzap: interstitial fetched\n", o);
		Assert.Contains("heyzap: banner shown at bottom\n", o);
		Assert.Contains("heyzap: banner hidden\n", o);
	}

	[Fact]
	public void AFinishedFreeLevelAddsAdPointsAndAt240TheNextLevelShowsAnInterstitial() {
		var play = new Play();
		play.Run("seconds 1");
		PlayerPrefs.SetInt("TUTORIAL", 1);
		// Starting at 216 puts the counter just under the 240 threshold, so finishing this level
		// crosses it.
		PlayerPrefs.SetInt("ADSPOINTS", 216);
		string o = play.Run(PlayAmsterdam20());
		// Crossing the threshold resets the points to 0, but the interstitial is held back until
		// the next level is opened.
		Assert.Equal(0, Pref("ADSPOINTS"));
		Assert.DoesNotContain("interstitial shown", o);
		Assert.Contains("heyzap: interstitial shown", play.Run("call UIGameManager.onCompleteNextClick"));
		Assert.False(ADSManager.instance.m_canShowInterstitial);
	}

	[Fact]
	public void AdPointsFollowTheBoardSizeTableAndNoneOnPremiumPacks() {
		var play = new Play();
		play.Run("frames 1");
		// Board sizes map to points per finished level, with size 4 at 60.
		var expected = new Dictionary<int, int> { { 5, 24 }, { 6, 27 }, { 7, 30 }, { 8, 40 }, { 9, 48 }, { 4, 60 } };
		foreach (var kv in expected) {
			// The counter is reset before each size so every value is read on its own.
			PlayerPrefs.SetInt("ADSPOINTS", 0);
			GameManager.instance.matrixIndex = kv.Key;
			play.Run("call ADSManager.UpdateAdsPoints");
			Assert.Equal(kv.Value, Pref("ADSPOINTS"));
		}
		// No single award in the table reached the interstitial threshold.
		Assert.False(ADSManager.instance.m_canShowInterstitial);
		GameManager.instance.isPremiumPack = true;
		play.Run("call ADSManager.UpdateAdsPoints");
		Assert.Equal(60, Pref("ADSPOINTS"));   // unchanged
	}

	[Fact]
	public void RemovedAdsBlockBannerInterstitialAndPointsButNotTheRewardedVideo() {
		var play = new Play();
		play.Run("frames 1");
		// Delivering NO_ADS switches off the paid ad paths before any ad call is made.
		Engine.Run(() => BatchPlugin.instance.Unlock.DeliverOfferForTest(Offer("No ads", "NO_ADS")));
		GameManager.instance.matrixIndex = 5;
		string o = play.Run("call ADSManager.ShowBanner", "call ADSManager.ShowInterstitiaAd", "call ADSManager.UpdateAdsPoints");
		Assert.DoesNotContain("heyzap:", o);
		Assert.Equal(0, Pref("ADSPOINTS"));
		int rewarded = 0;
		// The rewarded video still plays and calls back once, then fetches the next video.
		Engine.Run(() => ADSManager.instance.ShowIncentivizedAdWithCallback(() => rewarded++));
		Assert.Equal(1, rewarded);
		Assert.Contains("heyzap: rewarded video shown\nheyzap: rewarded video fetched\n", play.Out.ToString());
	}

	[Fact]
	public void TheMainMenuShowsTheLargerPortraitBannerOfferedAtBootAndATapReportsIt() {
		var play = new Play();
		// Waiting 0.8 seconds lets the boot-time offer load its creative under the main menu's
		// NativeAd node.
		string o = play.Run("seconds 0.8", "tree /Canvas/MenuFirst");
		Assert.Contains("  NativeAd\n    Creative\n", o);
		Assert.Contains("tapdaq: impression Medium\n", o);
		o = play.Run("call TapDaqManager.onTapDaqClick");
		Assert.Contains("tapdaq: click Medium\n", o);
		// A tap reports a click without logging a second impression.
		Assert.DoesNotContain("impression", o);
	}

	[Fact]
	public void AnalyticsSendEachEventWithItsParametersAndTimeBand() {
		var play = new Play();
		play.Run("frames 1");
		GameManager.instance.packName = "Saigon";
		GameManager.instance.levelIndex = 7;
		GameManager.instance.matrixIndex = 6;
		GameManager.instance.bridgeCount = 1;
		// The 30, 30.5 and 121 second completions land in the short, medium and long bands. Of the
		// give-ups at 60 and 61, only one is logged.
		string o = play.Run("call AnalyticsManager.LevelCompleted 30", "call AnalyticsManager.LevelCompleted 30.5",
			"call AnalyticsManager.LevelCompleted 121", "call AnalyticsManager.GiveUp 60", "call AnalyticsManager.GiveUp 61",
			"call AnalyticsManager.UseHint", "call AnalyticsManager.Share", "call AnalyticsManager.WatchVideoAds",
			"call AnalyticsManager.BonusHintMulti true", "call AnalyticsManager.UseHintMulti");
		// LevelName comes from the pack and levelIndex 7, and BoardType comes from matrixIndex 6
		// and bridgeCount 1.
		const string level = " {BoardType=M6B1, LevelName=SG007, PackName=Saigon}\n";
		Assert.Contains("analytics: Short Time Complete" + level, o);
		Assert.Contains("analytics: Medium Time Complete" + level, o);
		Assert.Contains("analytics: Long Time Complete" + level, o);
		Assert.Single(o.Split('\n'), l => l.StartsWith("analytics: Give Up"));
		Assert.Contains("analytics: Use Hints[Single]" + level, o);
		Assert.Contains("analytics: Share {LevelName=SG007, PackName=Saigon}\n", o);
		Assert.Contains("analytics: Watch Video Ads {LevelName=SG007, PackName=Saigon}\n", o);
		Assert.Contains("analytics: Bonus Hint [Multi] {WatchVideo=True}\n", o);
		// UseHintMulti logs nothing while there is no multiplayer round data.
		Assert.DoesNotContain("Use Hints [Multi]", o);
		var round = new ParseObject("Result");
		// Round is read from Turn, and HintBlocked from hasBanHint.
		round["Turn"] = "2"; round["hasBanHint"] = true; round["status"] = "PLAYING";
		MultiplayerManager.instance.currentRoundData = round;
		o = play.Run("call AnalyticsManager.UseHintMulti", "call AnalyticsManager.GiveUpMulti");
		Assert.Contains("analytics: Use Hints [Multi] {BoardType=M6B1, Round=2}\n", o);
		Assert.Contains("analytics: Give Up [Multi] {BoardType=M6B1, HintBlocked=True, Round=2}\n", o);
	}

	[Fact]
	public void AchievementsSyncOncePerUserThenFollowEvents() {
		var play = new Play();
		// Saigon gets 125 three-star levels across five chapters. Hanoi gets 5 one-star levels in
		// one chapter.
		Progress("Saigon", 125, 3);
		Progress("Hanoi", 5, 1);
		PlayerPrefs.SetInt("TOTAL_WONGAME_MULTI", 3);
		PlayerPrefs.SetInt("CACHED_TOTAL_COMPLETE_LEVELS", 4); // finished signed out: already in the stars
		play.Run("frames 1");
		string o = play.Out.ToString();
		Assert.Contains("play games: activated\n", o);
		// The first sync after sign-in reports from saved progress. Super mind counts 130 (125
		// Saigon plus 5 Hanoi), its perfection counts only Saigon's 125 three-star levels, and
		// novice is reported at 10 steps.
		Assert.Contains($"social: local user signed in\nachievement: {AchievementIDs.achievement_saigon_explorer}: 100% (completed)\n", o);
		Assert.Contains($"achievement: {AchievementIDs.achievement_saigon_explorer__perfection}: 100% (completed)\n", o);
		Assert.Contains($"achievement: {AchievementIDs.achievement_novice}: 10 steps\n", o);
		Assert.Contains($"achievement: {AchievementIDs.achievement_super_mind}: 130 steps\n", o);
		Assert.Contains($"achievement: {AchievementIDs.achievement_super_mind__perfection}: 125 steps\n", o);
		Assert.Contains($"achievement: {AchievementIDs.achievement_semipro_player}: 3 steps\n", o);
		Assert.DoesNotContain(AchievementIDs.achievement_hanoi_explorer, o);
		// A per-user flag marks the sync as done, and the signed-out level cache is cleared
		// because those levels are already counted in the stars.
		Assert.Equal(1, Pref("REPORT_ACHIEVEMENTlocal"));
		Assert.Equal(0, Pref("CACHED_TOTAL_COMPLETE_LEVELS"));
		// Keeping saved files keeps the flag, so the second boot reports nothing.
		play = new Play(freshFiles: false);
		Assert.DoesNotContain("achievement:", play.Run("frames 1"));
		// Nine completions are only cached, and the tenth flushes them as a full report and resets
		// the cache.
		for (int i = 0; i < 9; i++) Engine.Run(() => AchievementManager.instance.RegisterEvent(AchievementType.TOTAL_COMPLETE_LEVELS));
		Assert.Equal(9, Pref("CACHED_TOTAL_COMPLETE_LEVELS"));
		Assert.DoesNotContain(AchievementIDs.achievement_novice, play.Out.ToString());
		Engine.Run(() => AchievementManager.instance.RegisterEvent(AchievementType.TOTAL_COMPLETE_LEVELS));
		// A won round on a size-7 board bumps its own counter, TOTAL_WONROUND_7, and the amateur
		// 7x7 step.
		Engine.Run(() => AchievementManager.instance.RegisterEvent(AchievementType.TOTAL_WON_ROUNDS, 7));
		o = play.Out.ToString();
		Assert.Contains($"achievement: {AchievementIDs.achievement_novice}: 10 steps\n", o);
		Assert.Contains($"achievement: {AchievementIDs.achievement_saigon_explorer}: 100% (completed)\n", o);
		Assert.Contains($"achievement: {AchievementIDs.achievement_amateur__7x7}: 1 steps\n", o);
		Assert.Equal(0, Pref("CACHED_TOTAL_COMPLETE_LEVELS"));
		Assert.Equal(1, Pref("TOTAL_WONROUND_7"));
		o = play.Run("call AchievementManager.ShowAchievementsUI");
		Assert.Contains($"  {AchievementIDs.achievement_amateur__7x7}: 1 steps\n", o);
	}

	[Fact]
	public void PauseSchedulesRemindersFromProgressAndResumeCancelsThem() {
		var play = new Play();
		string o = play.Run("frames 1", "pause");
		// Pausing schedules nine reminders with ids 1 to 9, only one of them about multiplayer
		// never being played.
		Assert.Equal(9, LocalNotification.Scheduled.Count);
		Assert.Equal(Enumerable.Range(1, 9), LocalNotification.Scheduled.Select(n => n.id));
		Assert.Single(LocalNotification.Scheduled, n => n.message == Texts.TXT_LOCALNOTIFICATION_MULTI_NEVERPLAYED);
		Assert.Contains("notification: scheduled #1 in 48.0h: ", o);
		o = play.Run("resume");
		Assert.Empty(LocalNotification.Scheduled);
		// Resuming resets the Android badge through Parse's helper before cancelling every
		// notification.
		Assert.Contains("jni: com.parse.ParsePushUnityHelper.ResetBadgeNumber()\nnotification: cancel all\n", o);
		// 95 two-star Rio levels change which message the reminders carry, and all nine then use
		// the same text.
		Progress("Rio de Janeiro", 95, 2);
		play.Run("pause");
		Assert.All(LocalNotification.Scheduled, n => Assert.Equal("Sydney city is almost unlocked. Keep going!", n.message));
		Assert.Equal(9, LocalNotification.Scheduled.Count);
	}

	[Fact]
	public void StartSavesTheInstallationAndAPushMarksTheLobbyForRefresh() {
		var play = new Play();
		var user = new ParseUser { Username = "device1", Password = "123" };
		user["userId"] = "fb42";
		// The signed-up user's userId must be copied onto the installation saved at start.
		user.SignUpAsync().Wait();
		play.Run("frames 1", "seconds 3");
		var saved = new ParseQuery<ParseObject>("_Installation").FirstAsync().Result;
		Assert.Equal("fb42", saved.Get<string>("userId"));
		Assert.True(saved.ContainsKey("timeZone"));
		// A plain alert only marks the lobby for refresh, while a notify payload is also forwarded
		// to the Android helper.
		string o = play.Run("push {\"alert\":\"hi\"}");
		Assert.True(MultiplayerManager.instance.receivedPush);
		Assert.DoesNotContain("jni:", o);
		// The flag is cleared so the second push has to set it again.
		MultiplayerManager.instance.receivedPush = false;
		o = play.Run("push {\"notify\":\"true\"}");
		Assert.True(MultiplayerManager.instance.receivedPush);
		Assert.Contains("handleParsePushNotificationReceived(com.unity3d.player.UnityPlayer.currentActivity, {\"notify\":\"true\"})", o);
	}

	[Fact]
	public void OfferFeaturesEachApplyAndRefreshTheMenuPresent() {
		var play = new Play();
		play.Run("seconds 0.8", "call UImanager.onSinglePlayClick /Canvas/menuMiddle");
		Transform[] packs = UnityEngine.Object.FindObjectOfType<UIPack>().packs;
		// A pack counts as locked while its fifth child, the lock overlay, is active.
		bool Locked(string pack) { return packs.First(p => p.name == pack).GetChild(4).gameObject.activeSelf; }
		// One feature unlocks one pack and stores its reward message as the server message.
		Engine.Run(() => BatchPlugin.instance.Unlock.DeliverOfferForTest(Offer("Merry!", "XMAS_PREMIUM_PACK")));
		Assert.Equal(1, Pref("ChristmasLOCK"));
		Assert.Equal("Merry!", GameManager.instance.serverMessage);
		Assert.True(GameManager.instance.serverHasMessage);
		Assert.False(Locked("Christmas"));
		Assert.True(Locked("Tokyo"));
		// An offer can carry several features, and each one applies. Packs it leaves out, such as
		// Pisa, stay locked.
		Engine.Run(() => BatchPlugin.instance.Unlock.DeliverOfferForTest(Offer("Gift", "NO_ADS", "TOKYO_PREMIUM_PACK", "PARIS_PREMIUM_PACK", "LONDON_PREMIUM_PACK")));
		foreach (string pack in new[] { "Tokyo", "Paris", "London" }) {
			Assert.Equal(1, Pref(pack + "LOCK"));
			Assert.False(Locked(pack));
		}
		Assert.True(Locked("Pisa"));
		// Removing ads stores the same value in the pref and on ADSManager.
		Assert.Equal(145376, Pref("REMOVE_ADS"));
		Assert.Equal(145376, ADSManager.instance.RemoveADS);
		Assert.Equal("Gift", GameManager.instance.serverMessage);
		// Applying the features and refreshing the menu must not throw inside the engine.
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ServerMessageComesFromTheAdminObjectElseIsKept() {
		var play = new Play();
		var admin = new ParseObject("admin");
		admin["message"] = "Free today"; admin["showappgratis"] = true;
		admin.SaveAsync().Wait();
		// Three frames give the admin query time to return and overwrite the server message.
		play.Run("frames 3");
		Assert.Equal("Free today", GameManager.instance.serverMessage);
		Assert.True(GameManager.instance.serverHasMessage);
		// A fresh Play has no admin object, so the query fails and the message from the offer is
		// kept.
		play = new Play();
		play.Run("frames 1");
		Engine.Run(() => BatchPlugin.instance.Unlock.DeliverOfferForTest(Offer("Kept")));
		Assert.Contains("can't get query", play.Run("frames 1"));
		Assert.Equal("Kept", GameManager.instance.serverMessage);
		Assert.True(GameManager.instance.serverHasMessage);
	}
}
