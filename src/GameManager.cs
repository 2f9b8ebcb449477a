using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Holds the parsed level data for every pack, keyed by pack name, plus the state of the current
/// game. Awake sets instance with no duplicate check, so the last GameManager to wake wins.
/// </summary>
public class GameManager : MonoBehaviour {
	public static GameManager instance = null;

	// Use this for initialization
	void Awake () {
		instance = this;
		stateType = StateType.UNLOAD; // cac loai scene
		playStyle = PlayType.MENU; // mode playing
		
		// Colors are written as six hex digits with no leading '#'.
		Lcolor = new List<Color>(){
		HexToRGB ("99cc31"), HexToRGB ("32cfa1"), HexToRGB ("3cc2d6"), HexToRGB ("d186dc"), HexToRGB ("e688ae"), HexToRGB ("ff8080")	};
	}

	public TextAsset[] maps; // chua bo level
	public TextAsset[] multiMaps; 
	// variable for level
	public List<Dictionary<string, object>> data = new List<Dictionary<string, object>> (); // chua cac thong tin ve pack
	public Dictionary<string, Dictionary<int, MapLevel>> dataLevel = new Dictionary<string, Dictionary<int, MapLevel>> (); // dict chua data level
	// variable game
	public List<Color> Lcolor; // mang luu cac mau cho pop color
	public PlayType playStyle; //  cac loai play type 
	public PlayMode playMode; // mode ap dung
	public int packIndex = 1; // pack dang play với vị trí mặc định là 1
	public string packName = string.Empty; // pack dang play
	public int levelIndex; // level dang play bat dau tu 1
	public int matrixIndex; // matrix dang play
	public int plusForPefectMove = 1;
	public int bridgeCount; // so cay cau
	public StateType stateType; // mode dang load
	public int hint; // so goi y (hint)
	public bool isPremiumPack; // kiem tra có phải pack cao cap hay ko
	public bool levelHasBridges; // kiem tra xem level có cay cau hay ko
	public Color packTitleColor; // màu chữ title
	public int star; // number of stars

	// variable for message
	public bool serverHasMessage; // kiem tra server có gửi tin nhắn hay ko
	public string serverMessage = string.Empty;

	void Start () {
		StartCoroutine(batchRedeemUseParse());
		loadAllData (); // thực hiện load data
		QualitySettings.vSyncCount = 0; // khóa fps
		Application.targetFrameRate = 60; // chỉ cho app frame của máy ở mức 60
		MyDebug.LogI (Parse.ParseInstallation.CurrentInstallation.TimeZone);
	}

	/// <summary>
	/// Waits one frame, and is skipped once BATCHFREE is nonzero. Both message fields are written
	/// together on the main thread after the query returns, so they can change some time after
	/// Start. On a fault or cancel they keep their previous values.
	/// </summary>
	IEnumerator batchRedeemUseParse(){
		yield return null;
		if(PlayerPrefs.GetInt ("BATCHFREE", 0) == 0){
			Parse.ParseQuery<Parse.ParseObject> query = new Parse.ParseQuery<Parse.ParseObject>("admin");
			
			query.FirstAsync().ContinueWith(t => {
				if(t.IsFaulted || t.IsCanceled){
					Debug.Log("can't get query");
				}
				else{
					DoOnMainThread.instans.QueueOnMainThread(() => {
						serverMessage = t.Result.Get<string>("message");
						serverHasMessage = t.Result.Get<bool>("showappgratis");
					});
				}
			});
		}
	}

	public void resetParam(){
		levelIndex = 0;
		matrixIndex = 0;
		packIndex = 1;
		packName = string.Empty;
	}

	public void resetGamePrefab(){
		LinePrefab.instans.resetAll ();
		fillPrefab.instans.resetAll ();
		ObjectManager.instance.removeGrid();
		ObjectManager.instance.removeCircle();
		ObjectManager.instance.removeLineTexture();
	}

	public void reParentForMulti(){
		LinePrefab.instans.reParentAll ();
		fillPrefab.instans.reParentAll ();
		ObjectManager.instance.reParentAllForMulti ();
	}

	/// <summary>
	/// Pack j's CSV comes from maps[j] and is stored under NOMAL_PACK_NAME[j], so maps needs at
	/// least that many entries. A level number repeated within a pack, or a pack name repeated
	/// across both lists, makes Add throw. `data` is overwritten for each pack, so afterwards it
	/// holds only the rows of the last multiplayer pack.
	/// </summary>
	public void loadAllData(){
		data.Clear ();
		dataLevel.Clear ();// let's clear all before adding
		
		// reading all pack and put them into dictionary
		for(int j = 0; j < Const.NOMAL_PACK_NAME.Length; j++){
			data = CSVReader.Read (maps[j]); // read from prefab
			Dictionary<int, MapLevel> dataInternal = new Dictionary<int, MapLevel> ();
			for(int i=0;i<data.Count;i++){

				string[] brigdes;
				// Bridge is optional. "3-7" gives {"3","7"}, "5" gives {"5"}, and a missing column
				// gives an empty array.
				if(data [i].ContainsKey("Bridge")) {
					if (data [i] ["Bridge"].ToString ().Contains ("-")) {
						brigdes = data [i] ["Bridge"].ToString ().Split (new char[]{'-'});	
					} else {
						brigdes = new string[]{ data [i] ["Bridge"].ToString ()};
					}
				} else {
					brigdes = new string[]{};
				}


				string levelNumber = data [i] ["Level"].ToString ();
				string matrixNumber = data[i]["Matrix"].ToString ();
				string[] linesOfCities = data [i] ["Lines"].ToString ().Split (new char[]{ ';' });
				// Only the two ends of each line are kept. "1-4-9;2-5" gives {"1","9","2","5"},
				// while linesOfCities keeps the full paths.
				string[] linesOfCitiesExtracted = new string[linesOfCities.Length * 2];
				
				for(int x = 0; x < linesOfCities.Length; x++) {
					string[] city = linesOfCities[x].Split(new char[]{'-'});
					linesOfCitiesExtracted[2 * x] = city[0]; // begin
					linesOfCitiesExtracted[2 * x + 1] = city[city.Length - 1]; // end
				}
				
				dataInternal.Add (int.Parse(levelNumber), new MapLevel(int.Parse(levelNumber), int.Parse(matrixNumber), 
				                                                       brigdes, linesOfCitiesExtracted, linesOfCities));
			}
			dataLevel.Add (Const.NOMAL_PACK_NAME [j], dataInternal);// thêm vào dict
		}

		// Same parsing as above, with multiMaps[j] paired by index with PACK_MULTIPLAYER[j].
		for(int j = 0; j < Const.PACK_MULTIPLAYER.Length; j++){
			data = CSVReader.Read (multiMaps[j]); // read from prefab
			Dictionary<int, MapLevel> dataInternal = new Dictionary<int, MapLevel> ();
			for(int i=0;i<data.Count;i++){
				
				string[] brigdes;
				if(data [i].ContainsKey("Bridge")) {
					if (data [i] ["Bridge"].ToString ().Contains ("-")) {
						brigdes = data [i] ["Bridge"].ToString ().Split (new char[]{'-'});	
					} else {
						brigdes = new string[]{ data [i] ["Bridge"].ToString ()};
					}
				} else {
					brigdes = new string[]{};
				}
				
				
				string levelNumber = data [i] ["Level"].ToString ();
				string matrixNumber = data[i]["Matrix"].ToString ();
				string[] linesOfCities = data [i] ["Lines"].ToString ().Split (new char[]{ ';' });
				string[] linesOfCitiesExtracted = new string[linesOfCities.Length * 2];
				
				for(int x = 0; x < linesOfCities.Length; x++) {
					string[] city = linesOfCities[x].Split(new char[]{'-'});
					linesOfCitiesExtracted[2 * x] = city[0]; // begin
					linesOfCitiesExtracted[2 * x + 1] = city[city.Length - 1]; // end
				}
				
				dataInternal.Add (int.Parse(levelNumber), new MapLevel(int.Parse(levelNumber), int.Parse(matrixNumber), 
				                                                       brigdes, linesOfCitiesExtracted, linesOfCities));
			}
			dataLevel.Add (Const.PACK_MULTIPLAYER [j], dataInternal);// thêm vào dict
		}

	}
	// so level in pack dang play
	public int GetTotalLevelsInPack () {
		// Throws if packName is empty or unknown, as it is right after resetParam.
		return dataLevel[packName].Count;
	}

	public int GetTotalLevelsInPack (string pName) {
		return dataLevel[pName].Count;
	}

	/// <summary>
	/// Returns 0 when packName is not a normal pack, which looks the same as the first pack.
	/// </summary>
	public int GetChoosePacksDisplayIndex () {
		for (int i = 0; i < Const.NOMAL_PACK_NAME.Length; i++) {
			if (this.packName.Equals (Const.NOMAL_PACK_NAME [i])) {
				return i;	
			}
		}
		return 0;
	}

	/// <summary>
	/// Any character other than 0-9 or A-E, in either case, returns 15.
	/// </summary>
	private int HexToInt (char hexChar) {
		string hex = hexChar.ToString ().ToUpper ();
		// Check for hex equivalents
		switch(hex)
		{
			case "0": return 0;
			case "1": return 1;
			case "2": return 2;
			case "3": return 3;
			case "4": return 4;
			case "5": return 5;
			case "6": return 6;
			case "7": return 7;
			case "8": return 8;
			case "9": return 9;
			case "A": return 10;
			case "B": return 11;
			case "C": return 12;
			case "D": return 13;
			case "E": return 14;
			default: return 15;
		}
	}
	
	protected Color HexToRGB (string cl) {
		char[] chars = cl.ToCharArray();
		// Each pair is high*16+low. "99cc31" gives r=153/255, g=204/255, b=49/255. Needs at least
		// six characters.
		float r = ((float)(HexToInt(chars[1]) + HexToInt(chars[0]) * 16)) / 255;
		float g = ((float)(HexToInt(chars[3]) + HexToInt(chars[2]) * 16)) / 255; 
		float b = ((float)(HexToInt(chars[5]) + HexToInt(chars[4]) * 16)) / 255;
		return new Color {
			r = r,
			g = g,
			b = b,
			a = 1.0f
		};
	}
}
