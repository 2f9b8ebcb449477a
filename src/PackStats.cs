/*
 * Tracks per-pack level totals and derives completion percentage, completed and perfect states,
 * and whether the pack is unlocked. Premium status is fixed at construction from the pack name,
 * and a premium pack's unlock state is read from PlayerPrefs.
 */
using UnityEngine;

public class PackStats {
	private string _packName;
	private int _totalLevels;
	private int _totalCompletedLevels;
	private int _totalPerfectLevels;
	private bool _isPremium;

	public PackStats(string packName, int totalLevels){
		PackName = packName;
		TotalLevels = totalLevels;
		TotalCompletedLevels = 0;
		TotalPerfectLevels = 0;

		bool isPremium = false;
		// A pack is premium when its name equals any entry in Const.PREMIUM_PACK_NAME; a later
		// change to PackName does not update this.
		for(int i=0; i<Const.PREMIUM_PACK_NAME.Length; i++){
			if(Const.PREMIUM_PACK_NAME[i] == packName){
				isPremium = true;
				break;
			}
		}
		_isPremium = isPremium;
	}

	public string PackName {
		get {return _packName;}
		set {_packName = value;}
	} 

	public int TotalLevels{
		get {return _totalLevels;} 
		set {_totalLevels = value;}
	}

	public int TotalCompletedLevels{
		get { return _totalCompletedLevels;}
		set { _totalCompletedLevels = value;}
	}

	public int TotalPerfectLevels {
		get { return _totalPerfectLevels;}
		set { _totalPerfectLevels = value;}
	}

	public bool IsPremium{
		get{ return _isPremium;}
	}

	public float GetCompletedPercentage(){
		// Percent of levels completed, such as 5 of 20 giving 25.
		return _totalCompletedLevels*100.0f/_totalLevels;
	}

	public bool IsCompleted(){
		return (_totalCompletedLevels == _totalLevels);
	}

	public bool IsPerfect(){
		return (_totalPerfectLevels == _totalLevels);
	}

	public bool IsPackUnlocked(){
		if(IsPremium){
			// A premium pack counts as unlocked only when the key pack name plus LOCK stores 1;
			// with no stored value it defaults to 0, so the pack is locked.
			return (PlayerPrefs.GetInt(PackName+"LOCK",0) == 1);
		} else {
			return true;
		}
	}

}
