/*
 * Tracks game progress for Google Play Games achievements through Unity's Social API. Awake builds
 * the achievement objects into groups by kind and into one lookup by service id, then activates
 * the Play Games platform so that Start can sign in. On a successful sign-in, progress is rebuilt
 * from the star ratings and win counters in PlayerPrefs. Once per signed-in user id, that progress
 * is sent to the service as unlocks or step increments. After that, RegisterEvent takes each
 * finished level, won round or won game; events while signed out are only counted in PlayerPrefs
 * and folded into later reports. The persistent counters live in PlayerPrefs keys that the sign-in
 * sync and the event path share.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

using System.Collections.Generic;

public class AchievementManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake; null until a component has run Awake.
	/// </summary>
	public static AchievementManager instance = null;
	
	/// <summary>
	/// Pack-completion achievements, one step each, unlocked outright with a 100 percent report.
	/// Their ids must be unique across every achievement field here, because Awake adds all of them
	/// to one dictionary by id and Dictionary.Add throws on a duplicate key.
	/// </summary>
	private MyAchievement ACHIEVEMENTS_SAIGONEXPLORER = new MyAchievement(AchievementIDs.achievement_saigon_explorer,
		"Saigon Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_HANOIEXPLORER = new MyAchievement(AchievementIDs.achievement_hanoi_explorer,
		"Hanoi Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_DANANGEXPLORER = new MyAchievement(AchievementIDs.achievement_da_nang_explorer,
		"Da Nang Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_RIOEXPLORER = new MyAchievement(AchievementIDs.achievement_rio_de_janeiro_explorer,
		"Rio de Janeiro Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_SYDNEYEXPLORER = new MyAchievement(AchievementIDs.achievement_sydney_explorer,
		"Sydney Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_NEWYORKEXPLORER = new MyAchievement(AchievementIDs.achievement_new_york_explorer,
		"New York Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_TOKYOEXPLORER = new MyAchievement(AchievementIDs.achievement_tokyo_explorer,
		"Tokyo Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_PARISEXPLORER = new MyAchievement(AchievementIDs.achievement_paris_explorer,
		"Paris Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_XMASEXPLORER = new MyAchievement(AchievementIDs.achievement_merry_christmas,
		"Merry Christmas", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_LONDONEXPLORER = new MyAchievement(AchievementIDs.achievement_london_explorer,
		"London Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_PISAEXPLORER = new MyAchievement(AchievementIDs.achievement_pisa_explorer,
		"Pisa Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MOSCOWEXPLORER = new MyAchievement(AchievementIDs.achievement_moscow_explorer,
		"Moscow Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_AMSTERDAMEXPLORER = new MyAchievement(AchievementIDs.achievement_amsterdam_explorer,
		"Amsterdam Explorer", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_SMARTYKID = new MyAchievement(AchievementIDs.achievement_smarty_kid,
		"Smarty Kid", 1, AchievementType.COMPLETE_PACK, string.Empty
	);
	
	/// <summary>
	/// Perfect-pack counterparts, also one step each and unlocked outright; Awake files each under
	/// the same pack-name key as its completion twin.
	/// </summary>
	private MyAchievement ACHIEVEMENTS_SAIGONEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_saigon_explorer__perfection,
		"Saigon Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_HANOIEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_hanoi_explorer__perfection,
		"Hanoi Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_DANANGEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_da_nang_explorer__perfection,
		"Da Nang Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_RIOEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_rio_de_janeiro_explorer__perfection,
		"Rio de Janeiro Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_SYDNEYEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_sydney_explorer__perfection,
		"Sydney Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_NEWYORKEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_new_york_explorer__perfection,
		"New York Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_TOKYOEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_tokyo_explorer__perfection,
		"Tokyo Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_PARISEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_paris_explorer__perfection,
		"Paris Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_XMASEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_merry_christmas__perfection,
		"Merry Christmas - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_LONDONEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_london_explorer__perfection,
		"London Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_PISAEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_pisa_explorer__perfection,
		"Pisa Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MOSCOWEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_moscow_explorer__perfection,
		"Moscow Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_AMSTERDAMEXPLORER_PERFECT = new MyAchievement(AchievementIDs.achievement_amsterdam_explorer__perfection,
		"Amsterdam Explorer - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_SMARTYKID_PERFECT = new MyAchievement(AchievementIDs.achievement_smarty_kid__perfection,
		"Smarty Kid - Perfection!", 1, AchievementType.COMPLETE_PACK_PERFECT, string.Empty
	);
	
	/// <summary>
	/// Ladder for the total of completed levels. The third argument grows 10, 25, 50, 100, 250,
	/// 500, 1000, and every rung receives the same total or increment, so the rungs fill in
	/// together.
	/// </summary>
	private MyAchievement ACHIEVEMENTS_NOVICE = new MyAchievement(AchievementIDs.achievement_novice,
		"Novice", 10, AchievementType.TOTAL_COMPLETE_LEVELS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_APPRENTICE = new MyAchievement(AchievementIDs.achievement_apprentice,
		"Apprentice", 25, AchievementType.TOTAL_COMPLETE_LEVELS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_ADEPT = new MyAchievement(AchievementIDs.achievement_adept,
		"Adept", 50, AchievementType.TOTAL_COMPLETE_LEVELS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_EXPERT = new MyAchievement(AchievementIDs.achievement_expert,
		"Expert", 100, AchievementType.TOTAL_COMPLETE_LEVELS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MASTER = new MyAchievement(AchievementIDs.achievement_master,
		"Master", 250, AchievementType.TOTAL_COMPLETE_LEVELS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_GENIUS = new MyAchievement(AchievementIDs.achievement_genius,
		"Genius", 500, AchievementType.TOTAL_COMPLETE_LEVELS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_SUPERMIND = new MyAchievement(AchievementIDs.achievement_super_mind,
		"Super Mind", 1000, AchievementType.TOTAL_COMPLETE_LEVELS, string.Empty
	);
    
	
	/// <summary>
	/// Same ladder for levels finished with three stars, fed from the perfect-level count instead.
	/// </summary>
	private MyAchievement ACHIEVEMENTS_NOVICE_PERFECT = new MyAchievement(AchievementIDs.achievement_novice__perfection,
		"Novice - Perfection!", 10, AchievementType.TOTAL_COMPLETED_LEVELS_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_APPRENTICE_PERFECT = new MyAchievement(AchievementIDs.achievement_apprentice__perfection,
		"Apprentice - Perfection!", 25, AchievementType.TOTAL_COMPLETED_LEVELS_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_ADEPT_PERFECT = new MyAchievement(AchievementIDs.achievement_adept__perfection,
		"Adept - Perfection!", 50, AchievementType.TOTAL_COMPLETED_LEVELS_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_EXPERT_PERFECT = new MyAchievement(AchievementIDs.achievement_expert__perfection,
		"Expert - Perfection!", 100, AchievementType.TOTAL_COMPLETED_LEVELS_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MASTER_PERFECT = new MyAchievement(AchievementIDs.achievement_master__perfection,
		"Master - Perfection!", 250, AchievementType.TOTAL_COMPLETED_LEVELS_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_GENIUS_PERFECT = new MyAchievement(AchievementIDs.achievement_genius__perfection,
		"Genius - Perfection!", 500, AchievementType.TOTAL_COMPLETED_LEVELS_PERFECT, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_SUPERMIND_PERFECT = new MyAchievement(AchievementIDs.achievement_super_mind__perfection,
		"Super Mind - Perfection!", 1000, AchievementType.TOTAL_COMPLETED_LEVELS_PERFECT, string.Empty
	);
	
	/// <summary>
	/// Ladder for won multiplayer games, from 1 to 500, fed from TOTAL_WONGAME_MULTI and its cache
	/// key.
	/// </summary>
	private MyAchievement ACHIEVEMENTS_MULTI_AMATEUR = new MyAchievement(AchievementIDs.achievement_amateur_player,
		"Amateur Player", 1, AchievementType.TOTAL_WON_MULTIPLAYERS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_SEMIPRO = new MyAchievement(AchievementIDs.achievement_semipro_player,
		"Semi-Pro Player", 5, AchievementType.TOTAL_WON_MULTIPLAYERS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_PROFESSIONAL = new MyAchievement(AchievementIDs.achievement_professional_player,
		"Professional Player", 10, AchievementType.TOTAL_WON_MULTIPLAYERS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_WORLDCLASS = new MyAchievement(AchievementIDs.achievement_worldclass_player,
		"World-Class Player", 50, AchievementType.TOTAL_WON_MULTIPLAYERS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_LEGENDARY = new MyAchievement(AchievementIDs.achievement_legendary_player,
		"Legendary Player", 100, AchievementType.TOTAL_WON_MULTIPLAYERS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_CHAMPION = new MyAchievement(AchievementIDs.achievement_champion,
		"Champion", 500, AchievementType.TOTAL_WON_MULTIPLAYERS, string.Empty
	);
	
	/// <summary>
	/// Won-round ladders: one set of six per board size from 6 to 9, each running from 5 to 1000.
	/// All four sets share the type TOTAL_WON_ROUNDS, so the board size passed to RegisterEvent
	/// chooses the set.
	/// </summary>
	private MyAchievement ACHIEVEMENTS_MULTI_AMATEUR6x6 = new MyAchievement(AchievementIDs.achievement_amateur__6x6,
		"Amateur - 6x6", 5, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_SEMIPRO6x6 = new MyAchievement(AchievementIDs.achievement_semipro__6x6,
		"Semi-Pro - 6x6", 10, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_PROFESSIONAL6x6 = new MyAchievement(AchievementIDs.achievement_professional__6x6,
		"Professional - 6x6", 50, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_WORLDCLASS6x6 = new MyAchievement(AchievementIDs.achievement_worldclass__6x6,
		"World-Class - 6x6", 100, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_LEGENDARY6x6 = new MyAchievement(AchievementIDs.achievement_legendary__6x6,
		"Legendary - 6x6", 500, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_CHAMPION6x6 = new MyAchievement(AchievementIDs.achievement_champion__6x6,
		"Champion - 6x6", 1000, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	
	private MyAchievement ACHIEVEMENTS_MULTI_AMATEUR7x7 = new MyAchievement(AchievementIDs.achievement_amateur__7x7,
		"Amateur - 7x7", 5, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_SEMIPRO7x7 = new MyAchievement(AchievementIDs.achievement_semipro__7x7,
		"Semi-Pro - 7x7", 10, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_PROFESSIONAL7x7 = new MyAchievement(AchievementIDs.achievement_professional__7x7,
		"Professional - 7x7", 50, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_WORLDCLASS7x7 = new MyAchievement(AchievementIDs.achievement_worldclass__7x7,
		"World-Class - 7x7", 100, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_LEGENDARY7x7 = new MyAchievement(AchievementIDs.achievement_legendary__7x7,
		"Legendary - 7x7", 500, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_CHAMPION7x7 = new MyAchievement(AchievementIDs.achievement_champion__7x7,
		"Champion - 7x7", 1000, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	
	private MyAchievement ACHIEVEMENTS_MULTI_AMATEUR8x8 = new MyAchievement(AchievementIDs.achievement_amateur__8x8,
		"Amateur - 8x8", 5, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_SEMIPRO8x8 = new MyAchievement(AchievementIDs.achievement_semipro__8x8,
		"Semi-Pro - 8x8", 10, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_PROFESSIONAL8x8 = new MyAchievement(AchievementIDs.achievement_professional__8x8,
		"Professional - 8x8", 50, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_WORLDCLASS8x8 = new MyAchievement(AchievementIDs.achievement_worldclass__8x8,
		"World-Class - 8x8", 100, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_LEGENDARY8x8 = new MyAchievement(AchievementIDs.achievement_legendary__8x8,
		"Legendary - 8x8", 500, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_CHAMPION8x8 = new MyAchievement(AchievementIDs.achievement_champion__8x8,
		"Champion - 8x8", 1000, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	
	private MyAchievement ACHIEVEMENTS_MULTI_AMATEUR9x9 = new MyAchievement(AchievementIDs.achievement_amateur__9x9,
		"Amateur - 9x9", 5, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_SEMIPRO9x9 = new MyAchievement(AchievementIDs.achievement_semipro__9x9,
		"Semi-Pro - 9x9", 10, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_PROFESSIONAL9x9 = new MyAchievement(AchievementIDs.achievement_professional__9x9,
		"Professional - 9x9", 50, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_WORLDCLASS9x9 = new MyAchievement(AchievementIDs.achievement_worldclass__9x9,
		"World-Class - 9x9", 100, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_LEGENDARY9x9 = new MyAchievement(AchievementIDs.achievement_legendary__9x9,
		"Legendary - 9x9", 500, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	private MyAchievement ACHIEVEMENTS_MULTI_CHAMPION9x9 = new MyAchievement(AchievementIDs.achievement_champion__9x9,
		"Champion - 9x9", 1000, AchievementType.TOTAL_WON_ROUNDS, string.Empty
	);
	
	/// <summary>
	/// PlayerPrefs key for the count of won multiplayer games already reported while signed in; the
	/// first sync reads it as its total.
	/// </summary>
	private string TOTAL_WONGAME_MULTI = "TOTAL_WONGAME_MULTI";
	
	/// <summary>
	/// Keys for reported won rounds per board size. RegisterEvent writes them through a string
	/// built as "TOTAL_WONROUND_" plus the size, which gives these same keys for sizes 6 to 9.
	/// </summary>
	private string TOTAL_WONROUND_6 = "TOTAL_WONROUND_6";
	private string TOTAL_WONROUND_7 = "TOTAL_WONROUND_7";
	private string TOTAL_WONROUND_8 = "TOTAL_WONROUND_8";
	private string TOTAL_WONROUND_9 = "TOTAL_WONROUND_9";
	
	/// <summary>
	/// Keys for events that were counted but not yet sent. The won-rounds key ends in an underscore
	/// because the board size is appended, e.g. "CACHED_TOTAL_WON_ROUNDS_7".
	/// </summary>
	private string CACHED_TOTAL_COMPLETE_LEVELS = "CACHED_TOTAL_COMPLETE_LEVELS";
	private string CACHED_TOTAL_COMPLETED_LEVELS_PERFECT = "CACHED_TOTAL_COMPLETED_LEVELS_PERFECT";
	private string CACHED_TOTAL_WON_ROUNDS = "CACHED_TOTAL_WON_ROUNDS_";
	private string CACHED_TOTAL_WON_MULTIPLAYERS = "CACHED_TOTAL_WON_MULTIPLAYERS";
	
	/// <summary>
	/// Level events are batched: the cached count is sent only once it reaches this value. For
	/// example, nine cached levels plus one more send a step of 10 to every rung.
	/// </summary>
	private int REPORT_PROGRESS_EVERY = 10;
	
	/// <summary>
	/// Every achievement by service id; LoggedInCallback uses it to attach the service's
	/// IAchievement objects to the local ones.
	/// </summary>
	public Dictionary<string, MyAchievement> AchievementsKeeper;
	
	/// <summary>
	/// Keyed by pack name, which must match PackStats.PackName for every pack that can be completed
	/// or perfected. Lookups use the indexer, which throws KeyNotFoundException on a missing name.
	/// </summary>
	private Dictionary<string, MyAchievement> completePackAchievements;
	private Dictionary<string, MyAchievement> perfectPackAchievements;
	
	/// <summary>
	/// Level ladders; the order only sets iteration order, since each rung gets the same total or
	/// step.
	/// </summary>
	private List<MyAchievement> completeLevelsAchievements;
	private List<MyAchievement> perfectLevelsAchievements;
	
	
	private List<MyAchievement> wonGameMultiAchievements;
	/// <summary>
	/// Maps board size 6 to 9 to that size's won-round ladder.
	/// </summary>
	private Dictionary<int, List<MyAchievement>> wonRoundMultiAchievements;
	
	/// <summary>
	/// Set to true only by a successful LoggedInCallback and never cleared afterwards in this
	/// class.
	/// </summary>
	private bool isLoggedIn;
	
	/// <summary>
	/// Filters the stats to packs whose IsCompleted is true and logs each name. The input list is
	/// left as it is, and an empty input gives an empty list.
	/// </summary>
	public static List<PackStats> getCompletedPacks (List<PackStats> packstats) {
		List<PackStats> completed_packs = new List<PackStats>();
		for (int i = 0; i < packstats.Count; i++) {
			if (packstats[i].IsCompleted()) {
				completed_packs.Add(packstats[i]);
			}
		}
		for(int i = 0; i < completed_packs.Count; i++)
		{
			MyDebug.LogI("Completed: " + completed_packs[i].PackName);
		}
		return completed_packs;
	}
	/// <summary>
	/// Same filter, using IsPerfect. The callers here pass the completed list, so a pack must be
	/// both completed and perfect to be returned.
	/// </summary>
	public static List<PackStats> getPerfectPacks (List<PackStats> packstats) {
		List<PackStats> perfect_packs = new List<PackStats>();
		for (int i = 0; i < packstats.Count; i++) {
			if (packstats[i].IsPerfect()) {
				perfect_packs.Add(packstats[i]);
			}
		}
		for(int i = 0; i < perfect_packs.Count; i++)
		{
			MyDebug.LogI("Perfect: " + perfect_packs[i].PackName);
		}
		return perfect_packs;
	}
	/// <summary>
	/// Sums TotalCompletedLevels over every pack; an empty list gives 0.
	/// </summary>
	public static int getTotalCompletedLevels (List<PackStats> packstats) {
		int total = 0;
		for (int i = 0; i < packstats.Count; i++) {
			total += packstats[i].TotalCompletedLevels;
		}
		MyDebug.LogI("Total completed levels: " + total);
		return total;
	}
   
	/// <summary>
	/// Sums TotalPerfectLevels over every pack; an empty list gives 0.
	/// </summary>
	public static int getTotalPerfectLevels (List<PackStats> packstats) {
		int total = 0;
		for (int i = 0; i < packstats.Count; i++) {
			total += packstats[i].TotalPerfectLevels;
		}
		MyDebug.LogI("Total perfect levels: " + total);
		return total;   
	}
	
	/// <summary>
	/// Rebuilds per-pack stats from the star ratings saved in PlayerPrefs, one string per chapter
	/// of 25 levels, for every pack named in Const.NOMAL_PACK_NAME. It reads GameManager.instance,
	/// so that object must exist whenever this runs.
	/// </summary>
	public static List<PackStats> CollectPacksStats() {
		List<PackStats> packstats = new List<PackStats>();
		for(int i = 0; i < Const.NOMAL_PACK_NAME.Length; i++)
		{
			string packname = Const.NOMAL_PACK_NAME[i];
			int total_levels = GameManager.instance.GetTotalLevelsInPack(packname);
			PackStats packstat = new PackStats(packname, total_levels);
			// Integer division: 75 levels gives chapters 1 to 3, read from keys made of the pack
			// name followed by the chapter number.
			int total_chapter = total_levels / 25;
			for(int j = 1; j <= total_chapter; j++) // chapter value start from 1
			{
				// A missing key returns an empty string, which splits to one empty entry with no
				// dash and so adds nothing.
				string pref_value = PlayerPrefs.GetString(packname + j);
				string[] level_value = pref_value.Split(',');
				for(int k = 0; k < level_value.Length; k++)
				{
					// Trace "1-3,2-0,3-2": the first entry counts as perfect and completed, the
					// second as neither, and the third as completed only, giving 1 perfect and 2
					// completed. Entries without a dash are skipped.
					string[] star = level_value[k].Split('-');
					if(star.Length > 1)
					{
						// for example 1-1 (level - star)
						if (star[1] == "3")
						{
							packstat.TotalPerfectLevels++;
						}
						if (star[1] != "0")
						{
							packstat.TotalCompletedLevels++;
						}
					}
				}
			}
			packstats.Add(packstat);
		}
		return packstats;
	}	
	
	/// <summary>
	/// Count of won multiplayer games already reported; 0 if the key was never stored.
	/// </summary>
	private int getTotalWonGamesMulti() {
		return PlayerPrefs.GetInt(TOTAL_WONGAME_MULTI, 0);
	}
	
	/// <summary>
	/// Reported won rounds for one board size; any size other than 6 to 9 gives 0.
	/// </summary>
	private int getTotalWonRound(int boardSize) {
		switch (boardSize) {
			case 6:
				return PlayerPrefs.GetInt(TOTAL_WONROUND_6, 0);
			case 7:
				return PlayerPrefs.GetInt(TOTAL_WONROUND_7, 0);
			case 8:
				return PlayerPrefs.GetInt(TOTAL_WONROUND_8, 0);
			case 9:
				return PlayerPrefs.GetInt(TOTAL_WONROUND_9, 0);
		}
		return 0;
	}
	
	/// <summary>
	/// Builds the groups, flattens them into AchievementsKeeper and activates Play Games. Activate
	/// makes PlayGamesPlatform the Social.Active platform, so the Social calls in this class go to
	/// Google Play Games. Unity runs Start after Awake, so sign-in follows this setup.
	/// </summary>
	private void Awake() {
		instance = this;	
		
		isLoggedIn = false;
		
		// The pack-name keys here match the names that CollectPacksStats takes from
		// Const.NOMAL_PACK_NAME.
		completePackAchievements = new Dictionary<string, MyAchievement>();
		
		completePackAchievements.Add("Saigon", ACHIEVEMENTS_SAIGONEXPLORER);
		completePackAchievements.Add("Da Nang", ACHIEVEMENTS_DANANGEXPLORER);
		completePackAchievements.Add("Hanoi", ACHIEVEMENTS_HANOIEXPLORER);
		completePackAchievements.Add("Sydney", ACHIEVEMENTS_SYDNEYEXPLORER);
		completePackAchievements.Add("Rio de Janeiro", ACHIEVEMENTS_RIOEXPLORER);
		completePackAchievements.Add("New York", ACHIEVEMENTS_NEWYORKEXPLORER);
		completePackAchievements.Add("Christmas", ACHIEVEMENTS_XMASEXPLORER);
		completePackAchievements.Add("Paris", ACHIEVEMENTS_PARISEXPLORER);
		completePackAchievements.Add("Tokyo", ACHIEVEMENTS_TOKYOEXPLORER);
		completePackAchievements.Add("London", ACHIEVEMENTS_LONDONEXPLORER);
		completePackAchievements.Add("Pisa", ACHIEVEMENTS_PISAEXPLORER);
		completePackAchievements.Add("Kid", ACHIEVEMENTS_SMARTYKID);
		completePackAchievements.Add("Moscow", ACHIEVEMENTS_MOSCOWEXPLORER);
		completePackAchievements.Add("Amsterdam", ACHIEVEMENTS_AMSTERDAMEXPLORER);
		
		perfectPackAchievements = new Dictionary<string, MyAchievement>();
		
		perfectPackAchievements.Add("Saigon", ACHIEVEMENTS_SAIGONEXPLORER_PERFECT);
		perfectPackAchievements.Add("Da Nang", ACHIEVEMENTS_DANANGEXPLORER_PERFECT);
		perfectPackAchievements.Add("Hanoi", ACHIEVEMENTS_HANOIEXPLORER_PERFECT);
		perfectPackAchievements.Add("Sydney", ACHIEVEMENTS_SYDNEYEXPLORER_PERFECT);
		perfectPackAchievements.Add("Rio de Janeiro", ACHIEVEMENTS_RIOEXPLORER_PERFECT);
		perfectPackAchievements.Add("New York", ACHIEVEMENTS_NEWYORKEXPLORER_PERFECT);
		perfectPackAchievements.Add("Christmas", ACHIEVEMENTS_XMASEXPLORER_PERFECT);
		perfectPackAchievements.Add("Paris", ACHIEVEMENTS_PARISEXPLORER_PERFECT);
		perfectPackAchievements.Add("Tokyo", ACHIEVEMENTS_TOKYOEXPLORER_PERFECT);
		perfectPackAchievements.Add("London", ACHIEVEMENTS_LONDONEXPLORER_PERFECT);
		perfectPackAchievements.Add("Pisa", ACHIEVEMENTS_PISAEXPLORER_PERFECT);
		perfectPackAchievements.Add("Kid", ACHIEVEMENTS_SMARTYKID_PERFECT);
		perfectPackAchievements.Add("Moscow", ACHIEVEMENTS_MOSCOWEXPLORER_PERFECT);
		perfectPackAchievements.Add("Amsterdam", ACHIEVEMENTS_AMSTERDAMEXPLORER_PERFECT);
		
		completeLevelsAchievements = new List<MyAchievement>() {
			ACHIEVEMENTS_NOVICE, ACHIEVEMENTS_APPRENTICE, ACHIEVEMENTS_ADEPT, ACHIEVEMENTS_EXPERT, ACHIEVEMENTS_MASTER, ACHIEVEMENTS_GENIUS, ACHIEVEMENTS_SUPERMIND
		};
		
		perfectLevelsAchievements = new List<MyAchievement>() {
			ACHIEVEMENTS_NOVICE_PERFECT, ACHIEVEMENTS_APPRENTICE_PERFECT, ACHIEVEMENTS_ADEPT_PERFECT, ACHIEVEMENTS_EXPERT_PERFECT, ACHIEVEMENTS_MASTER_PERFECT, ACHIEVEMENTS_GENIUS_PERFECT, ACHIEVEMENTS_SUPERMIND_PERFECT
		};
		
		wonGameMultiAchievements = new List<MyAchievement>() {
			ACHIEVEMENTS_MULTI_AMATEUR, ACHIEVEMENTS_MULTI_SEMIPRO, ACHIEVEMENTS_MULTI_PROFESSIONAL, ACHIEVEMENTS_MULTI_WORLDCLASS, ACHIEVEMENTS_MULTI_LEGENDARY, ACHIEVEMENTS_MULTI_CHAMPION
		};
		
		// Board sizes 6 to 9 are the only keys; RegisterEvent and LoggedInCallback index this
		// dictionary by size.
		wonRoundMultiAchievements = new Dictionary<int, List<MyAchievement>>();
		wonRoundMultiAchievements.Add(6, new List<MyAchievement>() {
					ACHIEVEMENTS_MULTI_AMATEUR6x6, ACHIEVEMENTS_MULTI_SEMIPRO6x6, ACHIEVEMENTS_MULTI_PROFESSIONAL6x6, ACHIEVEMENTS_MULTI_WORLDCLASS6x6, ACHIEVEMENTS_MULTI_LEGENDARY6x6, ACHIEVEMENTS_MULTI_CHAMPION6x6
		});
		wonRoundMultiAchievements.Add(7, new List<MyAchievement>() {
					ACHIEVEMENTS_MULTI_AMATEUR7x7, ACHIEVEMENTS_MULTI_SEMIPRO7x7, ACHIEVEMENTS_MULTI_PROFESSIONAL7x7, ACHIEVEMENTS_MULTI_WORLDCLASS7x7, ACHIEVEMENTS_MULTI_LEGENDARY7x7, ACHIEVEMENTS_MULTI_CHAMPION7x7
		});
		wonRoundMultiAchievements.Add(8, new List<MyAchievement>() {
					ACHIEVEMENTS_MULTI_AMATEUR8x8, ACHIEVEMENTS_MULTI_SEMIPRO8x8, ACHIEVEMENTS_MULTI_PROFESSIONAL8x8, ACHIEVEMENTS_MULTI_WORLDCLASS8x8, ACHIEVEMENTS_MULTI_LEGENDARY8x8, ACHIEVEMENTS_MULTI_CHAMPION8x8
		});
		wonRoundMultiAchievements.Add(9, new List<MyAchievement>() {
					ACHIEVEMENTS_MULTI_AMATEUR9x9, ACHIEVEMENTS_MULTI_SEMIPRO9x9, ACHIEVEMENTS_MULTI_PROFESSIONAL9x9, ACHIEVEMENTS_MULTI_WORLDCLASS9x9, ACHIEVEMENTS_MULTI_LEGENDARY9x9, ACHIEVEMENTS_MULTI_CHAMPION9x9
		});
		
		// Each loop below uses Add, so an id repeated across groups throws here and stops the rest
		// of Awake, including the platform activation.
		AchievementsKeeper = new Dictionary<string, MyAchievement>();
		
		foreach (KeyValuePair<string, MyAchievement> kvp in completePackAchievements) 
		{
			AchievementsKeeper.Add(kvp.Value.Id, kvp.Value);
		}
		
		foreach (KeyValuePair<string, MyAchievement> kvp in perfectPackAchievements) 
		{
			AchievementsKeeper.Add(kvp.Value.Id, kvp.Value);
		}
		
		foreach (MyAchievement ach in completeLevelsAchievements) {
			AchievementsKeeper.Add(ach.Id, ach);
		}
		foreach (MyAchievement ach in perfectLevelsAchievements) {
			AchievementsKeeper.Add(ach.Id, ach);
		}
		
		foreach (MyAchievement ach in wonGameMultiAchievements) {
			AchievementsKeeper.Add(ach.Id, ach);
		}
		
		foreach (KeyValuePair<int, List<MyAchievement>> kvp in wonRoundMultiAchievements) 
		{
			foreach (MyAchievement ach in kvp.Value) {
				AchievementsKeeper.Add(ach.Id, ach);
			}	
		}
		
		// Default configuration, built with no extra options.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = false;
		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();
	}
	
	/// <summary>
	/// Requests sign-in as soon as the component starts.
	/// </summary>
	void Start () {
		Login();
	}
	
	/// <summary>
	/// Skips the request once a sign-in has succeeded; the result of a request arrives later in
	/// LoggedInCallback.
	/// </summary>
	public void Login () {
		if (!IsLoggedIn())
		{
            MyDebug.LogI("Login to Google Play Game");
			Social.localUser.Authenticate(LoggedInCallback);
		}
    }
	
	/// <summary>
	/// On success, marks the session signed in and rebuilds every counter from PlayerPrefs.
	/// Achievements are sorted into a list to unlock and a list of partial progress, and both lists
	/// are sent only if this user id has not been synced on this device. On failure it only logs,
	/// leaving isLoggedIn false so that RegisterEvent keeps caching.
	/// </summary>
	private void LoggedInCallback (bool success) {
		if (success) {
			
			// Each id the service returns must be a key of AchievementsKeeper, because the indexer
			// throws on an unknown id.
			Social.LoadAchievements ((IAchievement[] achievements) => {
				if (achievements.Length > 0) {
					MyDebug.LogI ("Got " + achievements.Length + " achievement instances");
					foreach (IAchievement achievement in achievements) {
						AchievementsKeeper[achievement.id].NativeAchievement = achievement;
					}
				}
				else {
					MyDebug.LogI ("No achievements returned");
				}
			});
			
			MyDebug.LogI ("Login to Google Play Game SUCCESS");
			// Set before the stats are sent, so events registered from here on go to the service
			// instead of the cache.
			isLoggedIn = true;

			List<PackStats> packstats = CollectPacksStats();
			List<MyAchievement> successAchievements = new List<MyAchievement>();
			List<MyAchievement> progressAchievements = new List<MyAchievement>();
			
			List<PackStats> completedPacks = getCompletedPacks(packstats);
			for (int i = 0; i < completedPacks .Count; i++) {
				MyAchievement achievement = completePackAchievements[completedPacks[i].PackName];
				successAchievements.Add(achievement);
			}
			// Passing completedPacks means only packs that are both completed and perfect are
			// considered.
			List<PackStats> perfectPacks = getPerfectPacks(completedPacks);
			for (int i = 0; i < perfectPacks.Count; i++) {
				MyAchievement achievement = perfectPackAchievements[perfectPacks[i].PackName];
				successAchievements.Add(achievement);
			}
			
			int totalCompleteLevels = getTotalCompletedLevels(packstats);
			// Every rung gets the same total, e.g. a total of 30 sets CurrentStep to 30 on all
			// seven rungs. A rung that IsUnlocked reports as unlocked goes to the unlock list.
			// Otherwise a nonzero total puts it on the progress list, and a total of 0 sends
			// nothing.
			for (int i = 0; i < completeLevelsAchievements.Count; i++) {
				MyAchievement achievement = completeLevelsAchievements[i];
				achievement.CurrentStep = totalCompleteLevels;
				if (achievement.IsUnlocked()) {
					successAchievements.Add(achievement);	
				}
				else if (achievement.CurrentStep > 0) {
					progressAchievements.Add(achievement);			
				}
				
			}
			
			int totalPerfectLevels = getTotalPerfectLevels(packstats);
			// Same sorting for the perfect-level ladder, using the three-star total.
			for (int i = 0; i < perfectLevelsAchievements.Count; i++) {
				MyAchievement achievement = perfectLevelsAchievements[i];
				achievement.CurrentStep = totalPerfectLevels;
				if (achievement.IsUnlocked()) {
					successAchievements.Add(achievement);	
				}
				else if (achievement.CurrentStep > 0) {
					progressAchievements.Add(achievement);
				}
			}
			
			// Won games come only from the reported counter; wins cached while signed out stay in
			// their cache key until the next won-game event.
			int totalWonGamesMulti = getTotalWonGamesMulti();
			for (int i = 0; i < wonGameMultiAchievements.Count; i++) {
				MyAchievement achievement = wonGameMultiAchievements[i];
				achievement.CurrentStep = totalWonGamesMulti;
				if (achievement.IsUnlocked()) {
					successAchievements.Add(achievement);	
				}
				else if (achievement.CurrentStep > 0) {
					progressAchievements.Add(achievement);
				}
			}
			
			// Sizes 6 to 9 match the keys of wonRoundMultiAchievements exactly, so every lookup
			// here finds a list.
			for (int i = 6; i <= 9; i++) {
				int totalWonRounds = getTotalWonRound(i);
				List<MyAchievement> achievementsBySize = wonRoundMultiAchievements[i];
				for (int j = 0; j < achievementsBySize.Count; j++) {
					MyAchievement achievement = achievementsBySize[j];
					achievement.CurrentStep = totalWonRounds;
					if (achievement.IsUnlocked()) {
						successAchievements.Add(achievement);	
					}
					else if (achievement.CurrentStep > 0) {
						progressAchievements.Add(achievement);
					}
				}
			}
			
			// The flag is keyed by the signed-in user id, so a second account on the same device
			// gets its own first sync.
			bool has_synced = (PlayerPrefs.GetInt("REPORT_ACHIEVEMENT" + Social.localUser.id, 0) == 1);
			if (!has_synced ) {
				for (int i = 0; i < successAchievements.Count; i++) {
					MyAchievement ach = successAchievements[i];
					// Pack achievements are unlocked with a 100 percent report; every other type
					// is unlocked by incrementing it.
					bool isIncremental = ach.Type == AchievementType.COMPLETE_PACK || ach.Type == AchievementType.COMPLETE_PACK_PERFECT ? false : true;
					UnlockAchievement(ach, isIncremental);
				}
				// Partial progress is sent as an increment equal to CurrentStep.
				// IncrementAchievement adds to the service's count rather than setting it, so the
				// flag stored below keeps these totals from being added again at later sign-ins.
				for (int i = 0; i < progressAchievements.Count; i++) {
					ReportProgress(progressAchievements[i]);
				}
				// The level totals above come from the saved stars, which already hold the cached
				// level counts, so those are cleared rather than sent again.
				PlayerPrefs.SetInt(CACHED_TOTAL_COMPLETE_LEVELS, 0);
				PlayerPrefs.SetInt(CACHED_TOTAL_COMPLETED_LEVELS_PERFECT, 0);
				// Marks this user id as synced and saves, so the block above runs once per user id
				// on this device while PlayerPrefs keeps the flag.
				PlayerPrefs.SetInt("REPORT_ACHIEVEMENT" + Social.localUser.id, 1);
				PlayerPrefs.Save();
			}
		}
		else {
			MyDebug.LogI ("Fail to connect to game service");
		}
	}
	
	/// <summary>
	/// Sends a full unlock unless the achievement already reports itself unlocked. The callbacks
	/// ignore the result, so the outcome is not checked here.
	/// </summary>
	private void UnlockAchievement(MyAchievement ach, bool isIncremental) 
	{
		// The check reads the service's record of the achievement, not the local CurrentStep.
		if (ach.IsUnlocked()) {
			return;
		}
		
		// Social.ReportProgress with 100.0 marks a standard achievement as unlocked; the
		// incremental branch adds ach.StepToUnlock steps through the Play Games API directly.
		if (!isIncremental) 
		{
			Social.ReportProgress(ach.Id, 100.0f, (bool success) => { 
			});
		}
		else {
			GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(ach.Id, ach.StepToUnlock, (bool success) => { 
			});	
		}
	}
	
	/// <summary>
	/// Adds the step to the local counter first and then the same number on the service, so the two
	/// counts move together. Achievements already reported as unlocked are left alone on both
	/// sides.
	/// </summary>
	private void IncreaseProgress(MyAchievement ach, int step) {
		if (ach.IsUnlocked()) {
			return;
		}
			
		ach.IncreaseStep(step);
		
		GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(ach.Id, step, (bool success) => { 
		});
	}
	
	/// <summary>
	/// Sends the whole local CurrentStep as one increment and logs the outcome with
	/// ProgressPercentage. Within this class, only the first sync in LoggedInCallback calls it.
	/// </summary>
	private void ReportProgress(MyAchievement ach) {
		GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(ach.Id, ach.CurrentStep, (bool success) => { 
			if (success) {
				MyDebug.LogI("[Success]" + ach.Name + ": " + ach.ProgressPercentage);
			}
			else {
				MyDebug.LogI("[Failed]" + ach.Name + ": " + ach.ProgressPercentage);
			}
		});
	}
	
	/// <summary>
	/// Returns the flag set by a successful LoggedInCallback during this component's life.
	/// </summary>
	public bool IsLoggedIn () {
		return isLoggedIn;
	}
	
	/// <summary>
	/// Adds one to the PlayerPrefs counter for this event type and saves at once. Won rounds use a
	/// key per board size, e.g. size 8 gives "CACHED_TOTAL_WON_ROUNDS_8". The two pack types map to
	/// no key.
	/// </summary>
	private void CacheProgress (AchievementType type, int boardSize) {
		string key = string.Empty;
		if (type == AchievementType.TOTAL_COMPLETE_LEVELS) {
			key = CACHED_TOTAL_COMPLETE_LEVELS;
		}
		else if (type == AchievementType.TOTAL_COMPLETED_LEVELS_PERFECT) {
			key = CACHED_TOTAL_COMPLETED_LEVELS_PERFECT;
		}
		else if (type == AchievementType.TOTAL_WON_ROUNDS) {
			key = CACHED_TOTAL_WON_ROUNDS + boardSize;
		}
		else if (type == AchievementType.TOTAL_WON_MULTIPLAYERS) {
			key = CACHED_TOTAL_WON_MULTIPLAYERS;
		}
		// An empty key means the type has no cache counter, so nothing is stored.
		if (key != string.Empty) {
			int value = PlayerPrefs.GetInt(key, 0);
			value++;
			PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();	
		}
	}
	
	/// <summary>
	/// Takes one game event. Level events are sent in batches of REPORT_PROGRESS_EVERY, while won
	/// rounds and won games are sent at once together with anything cached for them. boardSize
	/// matters only for won rounds, and the pack types do nothing whether or not the user is signed
	/// in.
	/// </summary>
	public void RegisterEvent(AchievementType type, int boardSize = 0) {
		// While signed out, every event type is only counted locally. The counts are added to the
		// next report of the same type after sign-in; a first sync's level totals already hold the
		// level counts and clear them.
		if (!IsLoggedIn()) {
			CacheProgress(type, boardSize);
			return;
		}
		if (type == AchievementType.TOTAL_COMPLETE_LEVELS) {
			// The level event is counted in the cache even while signed in, so the batch check
			// below sees it. With 9 already cached this makes 10: every rung is increased by 10
			// and the counter goes back to 0.
			CacheProgress(type, boardSize);
			int total = PlayerPrefs.GetInt(CACHED_TOTAL_COMPLETE_LEVELS, 0);
			if (total >= REPORT_PROGRESS_EVERY) {
				for (int i = 0; i < completeLevelsAchievements.Count; i++) {
					IncreaseProgress(completeLevelsAchievements[i], total);
				}
				// Reset as soon as the increments are requested, without waiting for their
				// callbacks.
				PlayerPrefs.SetInt(CACHED_TOTAL_COMPLETE_LEVELS, 0);
				PlayerPrefs.Save();
			}
			
			// After each finished level, the pack stats are rebuilt from PlayerPrefs and every
			// completed or perfect pack is offered for unlocking; UnlockAchievement skips those
			// already reported as unlocked.
			List<PackStats> packstats = CollectPacksStats();
			List<PackStats> completedPacks = getCompletedPacks(packstats);
			List<PackStats> perfectPacks = getPerfectPacks(completedPacks);
			
			for (int i = 0; i < completedPacks.Count; i++) {
				PackStats packstat = completedPacks[i];
				MyAchievement ach = completePackAchievements[packstat.PackName];
				UnlockAchievement(ach, false);
			}
			for (int i = 0; i < perfectPacks.Count; i++) {
				PackStats packstat = perfectPacks[i];
				MyAchievement ach = perfectPackAchievements[packstat.PackName];
				UnlockAchievement(ach, false);
			}
			
		}
		else if (type == AchievementType.TOTAL_COMPLETED_LEVELS_PERFECT) {
			// Same batching for three-star levels; this branch does not check packs.
			CacheProgress(type, boardSize);
			int totalPerfect = PlayerPrefs.GetInt(CACHED_TOTAL_COMPLETED_LEVELS_PERFECT, 0);
			if (totalPerfect >= REPORT_PROGRESS_EVERY) {
				for (int i = 0; i < perfectLevelsAchievements.Count; i++) {
					IncreaseProgress(perfectLevelsAchievements[i], totalPerfect);
				}
				PlayerPrefs.SetInt(CACHED_TOTAL_COMPLETED_LEVELS_PERFECT, 0);
				PlayerPrefs.Save();
			}
		}
		else if (type == AchievementType.TOTAL_WON_ROUNDS) {
			// The default boardSize of 0 means no size was given, so the event is logged and
			// dropped. Any other size must be 6 to 9 to be a key of wonRoundMultiAchievements.
			if (boardSize == 0) {
				MyDebug.LogE("WTF");
				return;
			}
			// Wins cached while signed out are folded into this report. With 3 cached, the step is
			// 4, the cache is cleared and each rung of that board's ladder gets 4.
			int cachedValue = PlayerPrefs.GetInt(CACHED_TOTAL_WON_ROUNDS + boardSize, 0);
			int step = 1;
			if (cachedValue > 0) {
				step += cachedValue;
				PlayerPrefs.SetInt(CACHED_TOTAL_WON_ROUNDS + boardSize, 0);
				PlayerPrefs.Save();
			}
			
			List<MyAchievement> wonRoundAchByBoard = wonRoundMultiAchievements[boardSize];
			for (int i = 0; i < wonRoundAchByBoard.Count; i++) {
				IncreaseProgress(wonRoundAchByBoard[i], step);
			}
			
			// The reported total grows by the same step, so it stays in line with what was sent;
			// LoggedInCallback reads this total in a first sync.
			int wonRoundByBoard = getTotalWonRound(boardSize);
			// Builds the same key as TOTAL_WONROUND_6 to TOTAL_WONROUND_9 from the board size.
			PlayerPrefs.SetInt("TOTAL_WONROUND_" + boardSize, wonRoundByBoard + step);
			PlayerPrefs.Save();
		}
		else if (type == AchievementType.TOTAL_WON_MULTIPLAYERS) {	
			// Same folding as won rounds: one win plus any cached wins goes as a single step to
			// all six rungs, and the cache is cleared.
			int cachedValue = PlayerPrefs.GetInt(CACHED_TOTAL_WON_MULTIPLAYERS, 0);
			int step = 1;
			if (cachedValue > 0) {
				step += cachedValue;
				PlayerPrefs.SetInt(CACHED_TOTAL_WON_MULTIPLAYERS, 0);
				PlayerPrefs.Save();
			}
			
			for (int i = 0; i < wonGameMultiAchievements.Count; i++) {
				IncreaseProgress(wonGameMultiAchievements[i], step);
			}
			
			// The stored total grows by the same step; getTotalWonGamesMulti reads it during a
			// first sync.
			int wonGameMulti = getTotalWonGamesMulti();
			PlayerPrefs.SetInt(TOTAL_WONGAME_MULTI, wonGameMulti + step);
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Opens the service's achievements screen, signing in first if needed. A successful sign-in
	/// here runs the full LoggedInCallback sync before the screen is shown; a failed one shows
	/// nothing.
	/// </summary>
	public void ShowAchievementsUI () {
		if (IsLoggedIn()) {
			Social.ShowAchievementsUI();
		}
		else {
            MyDebug.LogI ("Login to Google Play Game");
			Social.localUser.Authenticate((bool success) => {
				if (success) {
					LoggedInCallback(true);
					Social.ShowAchievementsUI();
				}
			});
		}
	}
	
	
}
