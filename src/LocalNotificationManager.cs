/*
 * Schedules local reminder notifications each time the app goes to the background, and cancels
 * them and resets the badge when it comes back. OpenGameTime marks the last start or resume, and
 * every delay is counted from it. On pause, pack completion stats choose the messages. A nearly
 * unlocked city pack gets nine identical reminders; otherwise a shuffled mix of a multiplayer
 * prompt and per-pack progress messages is sent, one a week from day two.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocalNotificationManager : MonoBehaviour
{
	private DateTime OpenGameTime;

	private void Start()
	{
		this.OpenGameTime = DateTime.Now;
		this.ResetBadgeNumber();
	}

	private void OnApplicationPause(bool paused)
	{
		if (paused) {
			this.ScheduleLocalNotification();
		} else {
			this.OpenGameTime = DateTime.Now;
			this.ResetBadgeNumber();
			// Drops the batch scheduled by the last pause, so the next pause schedules a fresh
			// batch instead of adding to the old one.
			LocalNotification.CancelAllLocalNotifications();
		}
	}

	private bool hasPlayedMulti()
	{
		// A logged-in Parse user with an object id counts as having played multiplayer; nothing
		// else is checked.
		if (Parse.ParseUser.CurrentUser != null && Parse.ParseUser.CurrentUser.ObjectId != null) {
			return true;
		}
		return false;
	}

	private bool isNearlyUnlockSydney(PackStats rioPack)
	{
		// Completed levels from 90 to 99 inclusive count as nearly unlocked; fewer than 90 or 100
		// and more do not.
		return rioPack.TotalCompletedLevels >= 90 && rioPack.TotalCompletedLevels <= 99;
	}

	private bool isNearlyUnlockNewyork(PackStats sydneyPack)
	{
		return sydneyPack.TotalCompletedLevels >= 90 && sydneyPack.TotalCompletedLevels <= 99;
	}

	private bool isSydneyUnlocked(PackStats rioPack)
	{
		return rioPack.TotalCompletedLevels >= Const.UNLOCK_SYDNEY_LEVEL;
	}

	private bool isNewYorkUnlocked(PackStats sydneyPack)
	{
		return sydneyPack.TotalCompletedLevels >= Const.UNLOCK_NEWYORK_LEVEL;
	}

	private void ScheduleLocalNotification()
	{
		// Time since the last start or resume; subtracting it from each delay makes the schedule
		// relative to OpenGameTime. Example: paused after 3 hours, the first notification fires 2
		// days minus 3 hours later.
		TimeSpan totalPlayTime = DateTime.Now.Subtract(this.OpenGameTime);

		// Load completion info
		List<PackStats> statsOfPacks = AchievementManager.CollectPacksStats ();
		Dictionary<string, PackStats> statsByPack = new Dictionary<string, PackStats> ();

		for (int i = 0; i < statsOfPacks.Count; ++i) {
			statsByPack [statsOfPacks [i].PackName] = statsOfPacks [i];
		}

		// Both packs must be in the collected stats, or the dictionary indexer throws
		// KeyNotFoundException and nothing is scheduled.
		PackStats rioPack = statsByPack ["Rio de Janeiro"];
		PackStats sydneyPack = statsByPack ["Sydney"];

		// New York is checked first, so when both packs are in range only its reminder is sent.
		// Either branch schedules ids 1 to 9 at days 2, 9, 16 and on to 58, then returns before
		// other messages are built.
		if (this.isNearlyUnlockNewyork (sydneyPack)) {
			string message = string.Format (Texts.TXT_LOCALNOTIFICATION_SINGLE_ALMOSTUNLOCKED, "New York");
			
			for (int i = 0; i < 9; ++i) {
				LocalNotification.SendNotification (i + 1, new TimeSpan (2 + i * 7, 0, 0, 0) - totalPlayTime, Application.productName, message);
			}
			return;
		} else if (this.isNearlyUnlockSydney (rioPack)) {
			string message = string.Format (Texts.TXT_LOCALNOTIFICATION_SINGLE_ALMOSTUNLOCKED, "Sydney");
			
			for (int i = 0; i < 9; ++i) {
				LocalNotification.SendNotification (i + 1, new TimeSpan (2 + i * 7, 0, 0, 0) - totalPlayTime, Application.productName, message);
			}

			MyDebug.LogI(message);

			return;
		}

		List<string> messages = new List<string>();

		// Judge user hasn't played multi game yet
		if (!this.hasPlayedMulti()) {
			messages.Add (Texts.TXT_LOCALNOTIFICATION_MULTI_NEVERPLAYED);
		}

		List<PackStats> unfinishedUnlockedPacks = new List<PackStats>();
		
		// Sydney and New York count as unlocked by their predecessor's completed levels; every
		// other pack uses its own IsPackUnlocked.
		for (int i = 0; i < statsOfPacks.Count; ++i) {
			if (!statsOfPacks [i].IsCompleted ()) {
				if (statsOfPacks [i].PackName.Equals ("Sydney") && this.isSydneyUnlocked (rioPack)) {
					unfinishedUnlockedPacks.Add (statsOfPacks [i]);
				} else if (statsOfPacks [i].PackName.Equals ("New York") && this.isNewYorkUnlocked (sydneyPack)) {
					unfinishedUnlockedPacks.Add (statsOfPacks [i]);
				} else if (!statsOfPacks [i].PackName.Equals ("Sydney") && !statsOfPacks [i].PackName.Equals ("New York") && statsOfPacks [i].IsPackUnlocked ()) {
					unfinishedUnlockedPacks.Add (statsOfPacks [i]);
				}
			}
		}

		// When no unlocked pack is left unfinished, still-locked premium packs are promoted
		// instead; each premium name must be a key in statsByPack.
		if (unfinishedUnlockedPacks.Count == 0) {
			// If user completes all, notify the premium packs
			for (int i = 0; i < Const.PREMIUM_PACK_NAME.Length; ++i) {
				string premiumPackName = Const.PREMIUM_PACK_NAME [i];
				if (!statsByPack [premiumPackName].IsPackUnlocked ()) {
					unfinishedUnlockedPacks.Add (statsByPack [premiumPackName]);
				}
			}
		}

		// Judge who has uncompleted packs
		if (unfinishedUnlockedPacks.Count > 0) {

			List<PackStats> randomOrderPacks = new List<PackStats>();
			while (unfinishedUnlockedPacks.Count > 0) {
				int randomIndex = UnityEngine.Random.Range (0, unfinishedUnlockedPacks.Count);
				randomOrderPacks.Add (unfinishedUnlockedPacks [randomIndex]);
				unfinishedUnlockedPacks.RemoveAt (randomIndex);
			}

			// Cycles through the shuffled packs until packs plus the multiplayer message total
			// nine. For example, 2 packs and 1 multi message give 8 pack entries. A longer list is
			// not trimmed. shuffledPackCount is nonzero here, so the modulo is defined.
			int shuffledPackCount = randomOrderPacks.Count;
			int copyIndex = 0;
			while (randomOrderPacks.Count < 9 - messages.Count) {
				randomOrderPacks.Add (randomOrderPacks [copyIndex]);
				copyIndex = (copyIndex + 1) % shuffledPackCount;
			}

			for (int i = 0; i < randomOrderPacks.Count; ++i) {
				PackStats packStats = randomOrderPacks [i];
				float completionPercentage = packStats.GetCompletedPercentage ();
				string packMessage = string.Empty;

				// Buckets by completion: 66 up to 100 is almost finished, 33 up to 66 halfway,
				// above 0 up to 33 just started, and about zero promotes the pack.
				if (completionPercentage >= 66 && completionPercentage < 100) {
					packMessage = string.Format (Texts.TXT_LOCALNOTIFICATION_SINGLE_ALMOSTFINISHED, packStats.PackName);
				} else if (completionPercentage >= 33 && completionPercentage < 66) {
					packMessage = string.Format (Texts.TXT_LOCALNOTIFICATION_SINGLE_HALFWAY, packStats.PackName);
				} else if (completionPercentage > 0 && completionPercentage < 33) {
					packMessage = string.Format (Texts.TXT_LOCALNOTIFICATION_SINGLE_JUSTSTARTED, packStats.PackName);
				} else if(completionPercentage <= Mathf.Epsilon){
					packMessage = string.Format (Texts.TXT_LOCALNOTIFICATION_SINGLE_PROMOTEPREMIUM, packStats.PackName);
				}
				
				messages.Add (packMessage);
			}
		}

		int notificationCount = 0;
		// Messages are drawn in random order, so the multiplayer prompt can land in any weekly
		// slot; ids start at 1 and slot n fires 2 + 7n days after OpenGameTime.
		while (messages.Count > 0) {
			int randomIndex = UnityEngine.Random.Range (0, messages.Count);
			string msg = messages [randomIndex];
			messages.RemoveAt (randomIndex);

			TimeSpan timespan = new TimeSpan (2 + notificationCount * 7, 0, 0, 0);
			LocalNotification.SendNotification (notificationCount + 1, timespan - totalPlayTime, Application.productName, msg);
			++notificationCount;

			MyDebug.LogI (msg);
		}

		MyDebug.LogI ("Scheduled " + notificationCount + " notifications");
	}

	private void ResetBadgeNumber()
	{
		AndroidBadger.ResetBadgeNumber();
	}

	private void Update()
	{
	}
}
