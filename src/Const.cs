/*
 * Gathers the game's fixed values into one class of public constants and static arrays: star
 * thresholds per house level, load and fill timings, city pack names with their free and premium
 * split, terrain codes, string keys and multiplayer limits. It has no methods, and the static
 * arrays are built from the pack-name constants when the class is first used.
 */
using UnityEngine;

public class Const
{
	/// <summary>
	/// Level 3 has only a STAR2 value. The STAR2 thresholds go 20, 30 and 50 across levels 1 to 3.
	/// </summary>
	public const float NUMBER_HOUSE_LV1_OF_STAR1 = 35f;
	public const float NUMBER_HOUSE_LV1_OF_STAR2 = 20f;
	public const float NUMBER_HOUSE_LV2_OF_STAR1 = 65f;
	public const float NUMBER_HOUSE_LV2_OF_STAR2 = 30f;
	public const float NUMBER_HOUSE_LV3_OF_STAR2 = 50f;

	public const float TIMELOAD_LINE_TEXTURE = 0.75f;
	public const float TIMELOAD_ITEM = 0.25f;

	public const float DETALY = 0f;

	/// <summary>
	/// Some names contain spaces, such as "Da Nang" and "Rio de Janeiro", so any code matching a
	/// pack by name must use these exact strings.
	/// </summary>
	public const string PACKNAME_SAIGON = "Saigon";
	public const string PACKNAME_DANANG = "Da Nang";
	public const string PACKNAME_HANOI = "Hanoi";
	public const string PACKNAME_RIO = "Rio de Janeiro";
	public const string PACKNAME_SYDNEY = "Sydney";
	public const string PACKNAME_NEWYORK = "New York";
	public const string PACKNAME_PISA = "Pisa";
	public const string PACKNAME_TOKYO = "Tokyo";
	public const string PACKNAME_LONDON = "London";
	public const string PACKNAME_PARIS = "Paris";
	public const string PACKNAME_XMAS = "Christmas";
	public const string PACKNAME_KID = "Kid";
	public const string PACKNAME_MOSCOW = "Moscow";
	public const string PACKNAME_AMSTERDAM = "Amsterdam";

	/// <summary>
	/// Arrays cannot be const in C#, so these are static fields. This one holds all fourteen pack
	/// names, in a different order from the declarations above.
	/// </summary>
	public static string[] NOMAL_PACK_NAME = new string[] { PACKNAME_SAIGON, PACKNAME_DANANG, PACKNAME_HANOI, PACKNAME_RIO, PACKNAME_SYDNEY, PACKNAME_NEWYORK, PACKNAME_TOKYO, PACKNAME_LONDON, PACKNAME_PARIS, PACKNAME_XMAS,PACKNAME_PISA, PACKNAME_AMSTERDAM,PACKNAME_KID, PACKNAME_MOSCOW };
	public static string[] PACK_MULTIPLAYER = new string[] {  "PackMulti6", "PackMulti7", "PackMulti8", "PackMulti9"};
		
	/// <summary>
	/// The free and premium lists hold seven names each and share none. Together they cover the
	/// same fourteen names as NOMAL_PACK_NAME, so a new pack belongs in one of them as well as in
	/// NOMAL_PACK_NAME.
	/// </summary>
	public static string[] FREE_PACK_NAME = new string[] { PACKNAME_SAIGON, PACKNAME_DANANG,PACKNAME_AMSTERDAM, PACKNAME_HANOI, PACKNAME_RIO, PACKNAME_SYDNEY, PACKNAME_NEWYORK};
	public static string[] PREMIUM_PACK_NAME = new string[] { PACKNAME_KID, PACKNAME_TOKYO, PACKNAME_LONDON, PACKNAME_PARIS, PACKNAME_XMAS, PACKNAME_PISA,  PACKNAME_MOSCOW };


	/// <summary>
	/// Ten consecutive codes, 0 to 9.
	/// </summary>
	public const int TERRAIN_DESERT = 0;
	public const int TERRAIN_ROCK = 1;
	public const int TERRAIN_FLOWER = 2;
	public const int TERRAIN_WATER = 3;
	public const int TERRAIN_TREE = 4;
	public const int TERRAIN_WOOD = 5;
	public const int TERRAIN_STREET = 6;
	public const int TERRAIN_WALL1 = 7;
	public const int TERRAIN_RAILWAY = 8;
	public const int TERRAIN_WALL2 = 9;

	public const float TIME_LOAD_FILL_LINE = 0.4f;
	public const float ALPHA_OF_LINE_FILL = 0.85f;
	public const float TIME_LOAD_CIRCLE_FNL = 0.1f;
	public const float DISTANT_V_HOUSE = 100f;

	/// <summary>
	/// Six entries, the same count as MULTIPLAYER_NUMROUNDS below, so changing one without the
	/// other makes the counts differ.
	/// </summary>
	public static int[] ROUND_SCORES = new int[] { 4, 5, 6, 8, 11, 18 };
	public const string SOUND = "SOUND";
	public const string MUSIC = "MUSIC";
	public const string STARS_INFO_MOVE = "STARS_INFO_MOVE";
	public const string STARS_INFO_2x2 = "STARS_INFO_2X2";
	public const string REMOVE_ADS = "REMOVE_ADS";
	public const string UNLOCKED_ALL_PACKS = "UNLOCKED_ALL_PACKS";
	public const int NUMUNCLOCKMUL = 10;
	/// <summary>
	/// Both unlock levels are 100.
	/// </summary>
	public const int UNLOCK_SYDNEY_LEVEL = 100;
	public const int UNLOCK_NEWYORK_LEVEL = 100;
	public const string UNLIMITEDSLOT = "UNLIMITEDSLOT";
	public const float IPAD_BOARD_SCALE = 0.88f;
	public const string TIMEPAUSE = "TIMEPAUSE";
	public const string APPPAUSE = "APPPAUSE";
	public const string JSONDATA = "JSONDATA";
	public const string JSONREC = "JSONREC";
	public const string HISTORY = "HISTORY";
	public const string USERNAME = "USERNAME";
	public const string USERID = "USERID";
	public const string REGISTERSUCCESS = "REGISTERSUCCESS";
	public const int PLAYERNAME_CHARACTERS_LIMIT = 15;
	public const int MINFREESLOT = 3;
	public const int MAXHINTS_USED_MULTI = 2;
	public const int MULTIPLAYER_NUMROUNDS = 6;
	public const int MATCH_TIMEOUT = 172800;
	public const float MULTIPLAYER_TIMEOUT = 10f;


}
