/*
 * Builds the per-pack visual catalog that level setup draws from. After Start has read the color
 * CSV and the button skeleton data, loadOnStar fills the button layout pools. It swaps house,
 * tree, button and car sprites to the current pack, applies line colors and copies some house and
 * tree sprites onto circle icons. GetBtn later assembles a button decoration from a randomly
 * drawn, non-repeating skeleton layout, filling each slot with a pack sprite picked by item type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Spine.Unity;
using Spine;

public class GeneralObject : MonoBehaviour {
	public GameObject tutorial, tutorial_bridge;
	public GameObject[] Circle_Icon;
	public GameObject[] Line_Icon;
	public GameObject[] Item;
	public GameObject[] ItemHouse;
	public GameObject ItemTree;
	public Sprite[] BridgeGeneral_Sprite;
	public Sprite[] bridgeSprite;
	public GameObject Gid_horizontal, Gid_vertical;
	public GameObject circleTouch;
	public GameObject ItemButton;
	public SkeletonDataAsset BtnskeletonDataAsset;
	/// <summary>
	/// Filled in Start; InitDicItem reads it, so loadOnStar must not run before Start.
	/// </summary>
	private SkeletonData BtnskeletonData = null;
	public GameObject GEmpty;
	public GameObject bridgePrefab;
	/// <summary>
	/// One dictionary per CSV row, keyed by column name: a "pack" column plus a color column and a
	/// name+"_shadow" column for each line icon name.
	/// </summary>
	private List<Dictionary<string,object>> colorData;
	/// <summary>
	/// One entry per line icon for every matching CSV row, in Line_Icon order, or the ten fallback
	/// colors.
	/// </summary>
	public List<Color> Lcolor;
    public TextAsset dataColor;
    /// <summary>
    /// Set in Awake, so other scripts can reach it from their own Start.
    /// </summary>
    public static GeneralObject instance = null;
    void Awake(){
        instance = this;
    }
    void Start(){
      	colorData = CSVReader.Read(dataColor);
		BtnskeletonData = BtnskeletonDataAsset.GetSkeletonData(true);
    }
	/// <summary>
	/// setIconsTexture must follow setHouseSprite, because it copies sprites that setHouseSprite
	/// has just assigned to the house and tree templates.
	/// </summary>
	public void loadOnStar(){
		GEmpty = new GameObject();
		InitDicItem();
		setHouseSprite();
		setColorLineTexture();
		setIconsTexture();
	}
	/// <summary>
	/// Only icon indexes 0, 1, 4, 5, 7 and 9 get a sprite, copied from a house or tree template
	/// child onto the icon's child 1; every other icon keeps its current sprite.
	/// </summary>
	private void setIconsTexture () {
		for(int index = 0; index < Circle_Icon.Length; index++){

			Transform transForChange = null;
			switch(index){
				
				case 0:
						transForChange = ItemHouse[2].transform.GetChild(3);
					break;
				case 1:
						transForChange = ItemHouse[2].transform.GetChild(4);
					break;
				case 4:
						transForChange = ItemTree.transform.GetChild(5);
					break;
				case 5:
						transForChange = ItemHouse[2].transform.GetChild(5);
					break;
				case 7:
						transForChange = ItemHouse[1].transform.GetChild(3);
					break;
				case 9:
						transForChange = ItemHouse[1].transform.GetChild(4);
					break;
			}
			if(transForChange == null)
				continue;

			Circle_Icon[index].transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = transForChange.GetComponent<SpriteRenderer>().sprite;
		}
	}
	/// <summary>
	/// Scans every CSV row. The row whose pack equals packName supplies colors, and in multiplayer
	/// a "Hanoi" row does too. Each matching row appends to Lcolor and overwrites the icon colors,
	/// so the last matching row decides what the icons show.
	/// </summary>
	private void setColorLineTexture(){
		Lcolor = new List<Color>();
		for (int i=0; i<colorData.Count; i++){
			if(colorData[i]["pack"].ToString().Equals(GameManager.instance.packName)){

				for(int index = 0; index < Line_Icon.Length; index++){
					string nameInput = Line_Icon[index].name;
					// Columns are looked up by the icon's GameObject name; a column missing from
					// the row throws KeyNotFoundException.
					Color color = HexToRGB(colorData[i][nameInput].ToString ().Trim ());
					Line_Icon[index].GetComponent<SpriteRenderer>().color = color;
					Line_Icon[index].GetComponent<Line_texture>().shadowColor = HexToRGB(colorData[i][nameInput+"_shadow"].ToString ().Trim ());
					Lcolor.Add(color);
				}
			}else if(GameManager.instance.playMode == PlayMode.MULTIPLAY && colorData[i]["pack"].ToString().Equals("Hanoi")){
				for(int index = 0; index < Line_Icon.Length; index++){
					string nameInput = Line_Icon[index].name;
					Color color = HexToRGB(colorData[i][nameInput].ToString ().Trim ());
					Line_Icon[index].GetComponent<SpriteRenderer>().color = color;
					Line_Icon[index].GetComponent<Line_texture>().shadowColor = HexToRGB(colorData[i][nameInput+"_shadow"].ToString ().Trim ());
					Lcolor.Add(color);
				}
			}
			
		}
		// No row matched, so ten built-in colors are used. The icons' own colors are left
		// untouched in this case.
		if(Lcolor.Count == 0)
			Lcolor = new List<Color>(){HexToRGB("d5a75e"), HexToRGB("b9a47f"), HexToRGB("91be5c"), HexToRGB("65b6ca"), HexToRGB("b5d44d"),
			HexToRGB("e4c77a"), HexToRGB("5b7687"),HexToRGB("ad87c5"), HexToRGB("cd9184"), HexToRGB("957178")};
	}
	/// <summary>
	/// Multiplayer always uses the Hanoi sprite pack. Singleplayer loads the pack named by
	/// packName, and packSprites is null if no such resource exists.
	/// </summary>
	private void setHouseSprite(){
		GameObject packSprites;
		if(GameManager.instance.playMode == PlayMode.SINGLEPLAY){
			packSprites = Resources.Load("PacksSprite/" + GameManager.instance.packName) as GameObject;
		}else{
			packSprites = Resources.Load("PacksSprite/Hanoi") as GameObject;
		}
		// All four arrays come from the SpritesPacks component on the loaded prefab; the loops
		// below match template children to these sprites by name.
		Sprite[] Sprite_House_Array = packSprites.GetComponent<SpritesPacks>().Sprite_House_Array;
		Sprite[] Sprite_Tree_Array = packSprites.GetComponent<SpritesPacks>().Sprite_Tree_Array;
		Sprite[] Sprite_Button_Array = packSprites.GetComponent<SpritesPacks>().Sprite_Button_Array;
		Sprite[] Sprite_Car_Array = packSprites.GetComponent<SpritesPacks>().Sprite_Car_Array;
		// The general bridge sprites are the default; only the packs listed below use the pack's
		// own bridge sprites.
		bridgeSprite = BridgeGeneral_Sprite;

		switch(GameManager.instance.packName){
			case "Tokyo":
			case "Christmas":
			case "Paris":
			case "London":
			case "Pisa":
			case "Saigon":
			case "Da Nang":
			case "Hanoi":
			case "Rio de Janeiro":
			case "Sydney":
			case "New York":
			case "Moscow":
			case "Kid":
			case "Amsterdam":
				bridgeSprite = packSprites.GetComponent<SpritesPacks>().bridgeSprite;
				break;
		}
		
		for(int index = 0; index < ItemHouse.Length; index++)
		{
			for(int i = 0; i < ItemHouse[index].transform.childCount; i++)
			{
				GameObject input = ItemHouse[index].transform.GetChild(i).gameObject;
				string nameobj = input.name;
				// Keeps the text from the first underscore on and drops every underscore, so
				// "x_long_2" becomes "long2". A name without '_' makes IndexOf return -1 and
				// Substring throw.
				nameobj = nameobj.Substring(nameobj.IndexOf('_')).Replace("_", string.Empty);
				// A template with no matching sprite gets null, which leaves its renderer without
				// a sprite.
				input.GetComponent<SpriteRenderer>().sprite = getHouseSprite(nameobj, Sprite_House_Array);
			}			
		}
		for(int i = 0; i < ItemTree.transform.childCount; i++)
		{
			string nameobj = ItemTree.transform.GetChild(i).gameObject.name;
			ItemTree.transform.GetChild(i).gameObject.GetComponent<SpriteRenderer>().sprite = getTreeSprite(nameobj, Sprite_Tree_Array);
		}

		for(int i = 0; i < ItemButton.transform.childCount; i++)
		{
			string nameobj = ItemButton.transform.GetChild(i).gameObject.name;
			ItemButton.transform.GetChild(i).gameObject.GetComponent<SpriteRenderer>().sprite = getGeneralSprite(nameobj, Sprite_Button_Array);
		}

		// Only Item[1]'s children take car sprites, matched by their exact names.
		for(int i = 0; i < Item[1].transform.childCount; i++)
		{
			string nameobj = Item[1].transform.GetChild(i).gameObject.name;
			Item[1].transform.GetChild(i).gameObject.GetComponent<SpriteRenderer>().sprite = getGeneralSprite(nameobj, Sprite_Car_Array);
		}
	}
	/// <summary>
	/// Normalizes each sprite name the same way as the template names before comparing them, and
	/// returns the first match or null.
	/// </summary>
	Sprite getHouseSprite(string name, Sprite[] Sprite_Array)
	{
		for(int i = 0; i < Sprite_Array.Length; i++)
		{
			string nameobj = Sprite_Array[i].name;
			nameobj = nameobj.Substring(nameobj.IndexOf('_')).Replace("_", string.Empty);
			if(name.Equals(nameobj)==true)
			{
				return Sprite_Array[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Exact name match; returns the first hit or null.
	/// </summary>
	Sprite getTreeSprite(string name, Sprite[] Sprite_Array)
	{
		for(int i = 0; i < Sprite_Array.Length; i++)
		{
			string nameobj = Sprite_Array[i].name;
			if(name.Equals(nameobj)==true)
			{
				return Sprite_Array[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first sprite whose name contains hw. A short key can match several names, so
	/// array order decides which one is returned; null if none matches.
	/// </summary>
	public Sprite getBridgeSprite (string hw) {
		
		for(int index = 0; index < bridgeSprite.Length; index++){
			if(bridgeSprite[index].name.Contains(hw)){
				return bridgeSprite[index];
			}
		}
		return null;
	}

	/// <summary>
	/// Exact name match; returns the first hit or null.
	/// </summary>
	Sprite getGeneralSprite(string name, Sprite[] Sprite_Array)
	{
		for(int i = 0; i < Sprite_Array.Length; i++)
		{
			string nameobj = Sprite_Array[i].name;
			if(name.Equals(nameobj)==true)
			{
				return Sprite_Array[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Maps an item type to a random template child, using child ranges 0–2, 3–5 and 6–8 per type.
	/// rand picks one of the first three house sets. Tall houses use the short range 3–5 while
	/// matrixIndex is below 7. Any other name falls back to an exact ItemButton child-name match,
	/// or null.
	/// </summary>
	Transform GetItemByName(string name){
		int rand = Random.Range(0, 3);
		switch (name)
		{
		    case "stone":
		        return ItemButton.transform.GetChild( Random.Range(0, 3) );
		    case "house_short":
		        return ItemHouse[rand].transform.GetChild( Random.Range(3, 6) );
		    case "house_tall":
		        return ItemHouse[rand].transform.GetChild(GameManager.instance.matrixIndex < 7 ? Random.Range(3,6) : Random.Range(6, 9));
		    case "house_long":
		        return ItemHouse[rand].transform.GetChild( Random.Range(0, 3) );
		    case "tree_2branch":
		        return ItemTree.transform.GetChild( Random.Range(0, 3) );
		    case "tree_pine":
		        return ItemTree.transform.GetChild( Random.Range(3, 6) );
		    case "tree_circle":
		        return ItemTree.transform.GetChild( Random.Range(6, 9) );
		}
		for(int i = 0; i < ItemButton.transform.childCount; i++)
		{
			if(ItemButton.transform.GetChild(i).name == name){
				return ItemButton.transform.GetChild(i);
			}
		}
		return null;
	}

	/// <summary>
	/// level is 1-based into ItemHouse. The house takes the name and sprite of a random template
	/// from the range for its kind: "long" uses 0–2, "small" uses 3–5 and any other name 6–8.
	/// Because the name is copied from the template, later calls classify the house by that
	/// template's name.
	/// </summary>
	public void changeHouseLevel(ref Transform house , int level){
		int index = level - 1;
		if(house.name.Contains("long")){
			Transform tmp = ItemHouse[index].transform.GetChild( Random.Range(0, 3) );
			house.name = tmp.name;
			house.GetComponent<SpriteRenderer>().sprite = tmp.GetComponent<SpriteRenderer>().sprite;
		}else if(house.name.Contains("small")){
			Transform tmp = ItemHouse[index].transform.GetChild( Random.Range(3, 6) );
			house.name = tmp.name;
			house.GetComponent<SpriteRenderer>().sprite = tmp.GetComponent<SpriteRenderer>().sprite;
		}else{
			Transform tmp = ItemHouse[index].transform.GetChild( Random.Range(6, 9) );
			house.name = tmp.name;
			house.GetComponent<SpriteRenderer>().sprite = tmp.GetComponent<SpriteRenderer>().sprite;
		}
	}
	//btn
	Dictionary<string, List<SpineInfo>> DbtnItemCity = new Dictionary<string, List<SpineInfo>>();
	/// <summary>
	/// Together with DbtnItemCity, these map a size key to its remaining layouts per style. GetBtn
	/// removes each layout it draws, so no layout repeats until a list runs empty and InitDicItem
	/// refills all three.
	/// </summary>
	Dictionary<string, List<SpineInfo>> DbtnItemPineF = new Dictionary<string, List<SpineInfo>>();
	Dictionary<string, List<SpineInfo>> DbtnItem2BranchF = new Dictionary<string, List<SpineInfo>>();
	/// <summary>
	/// Draws a random layout for the style and key, builds it, then removes it from the pool. An
	/// empty list first triggers InitDicItem, which rebuilds every style at once. A key absent from
	/// the dictionary throws KeyNotFoundException, and an unknown style returns null.
	/// </summary>
	public GameObject GetBtn(string style, string key, GamePlay p, Vector2 vecCenter)
	{
		SpineInfo spi;
		int r = 0;
		GameObject go;
		switch(style)
		{
			case "city":
				if(DbtnItemCity[key].Count == 0) InitDicItem();
				r = Random.Range(0, DbtnItemCity[key].Count);
				spi = DbtnItemCity[key][r];
				go = CreateBtnItem(spi, p, vecCenter, key);
				DbtnItemCity[key].RemoveAt(r);
				return go;
			case "pineforest":
				if(DbtnItemPineF[key].Count == 0) InitDicItem();
				r = Random.Range(0, DbtnItemPineF[key].Count);
				spi = DbtnItemPineF[key][r];
				go = CreateBtnItem(spi, p, vecCenter, key);
				DbtnItemPineF[key].RemoveAt(r);
				return go;
			case "2branchforest":
				if(DbtnItem2BranchF[key].Count == 0) InitDicItem();
				r = Random.Range(0, DbtnItem2BranchF[key].Count);
				spi = DbtnItem2BranchF[key][r];
				go = CreateBtnItem(spi, p, vecCenter, key);
				DbtnItem2BranchF[key].RemoveAt(r);
				return go;
		}
		return null;
	}

	/// <summary>
	/// Takes an empty object from ObjectManager and names it after the layout. For each slot it
	/// takes a pooled item, copies the name and sprite of a template chosen by slot type, and
	/// parents the item at the slot's clamped local position.
	/// </summary>
	GameObject CreateBtnItem(SpineInfo spi, GamePlay p, Vector2 vecCenter, string key)
	{
		GameObject go = ObjectManager.instance.getEmpty();
		go.name = spi.nameAni;
		for(int i = 0; i < spi.myItem.Count; i++)
		{
			string nameItem = spi.myItem[i].name;
			// The slot type is the part before '-'; a name without '-' makes IndexOf return -1 and
			// Remove throw.
			nameItem = nameItem.Remove(nameItem.IndexOf('-'));
			if(nameItem.Equals("house_tall")){
				Vector2 posonscreen = spi.myItem[i].pos * p.scale + vecCenter;
				Vector2 posongid = p.PixelToGrid(posonscreen.x, posonscreen.y);
				// The slot's offset is scaled by p.scale and added to vecCenter to get screen
				// coordinates. A tall house whose grid row is matrixIndex-1 or beyond is swapped
				// for a short one.
				if(posongid.y >= GameManager.instance.matrixIndex-1){
					
					nameItem = "house_short";
				}
			}
			Transform itemPre = GetItemByName(nameItem);
			Transform item = ObjectManager.instance.getItem().transform;
			item.name = itemPre.name;
			item.GetComponent<SpriteRenderer>().sprite = itemPre.GetComponent<SpriteRenderer>().sprite;
			item.SetParent(go.transform);
			Vector2 posItem = fixPos(key, spi.myItem[i].pos);
			item.localPosition = posItem;
			
		}
		return go;
	}

	/// <summary>
	/// Half-extents per size key, in multiples of 142.5; any coordinate beyond one is pulled to 10
	/// units inside it with its sign kept. For key "2w" and pos (300, -150), x becomes 275 and y
	/// becomes -132.5. Unknown keys leave pos unchanged.
	/// </summary>
	Vector2 fixPos(string key, Vector2 pos){
		float x = 0; float y = 0;
		switch(key)
		{
			case "2w": x = 285.0f; y = 142.5f;  break;
            case "3w": x = 427.5f; y = 142.5f;  break;
            case "2h": y = 285.0f; x = 142.5f;  break;
            case "3h": y = 427.5f; x = 142.5f;  break;
            case "1":  x = 142.5f; y = 142.5f;  break;
            case "2x2": x = 285.0f; y = 285.0f;  break;
            default:
				break;
		}
		if(x != 0 && y != 0)
		{
			if(Mathf.Abs(pos.x) > x) pos.x = ((x - 10)*(pos.x/Mathf.Abs(pos.x)));
			if(Mathf.Abs(pos.y) > y) pos.y = ((y - 10)*(pos.y/Mathf.Abs(pos.y)));
		}
		return pos;
	}
	/// <summary>
	/// Rebuilds all three pools from the skeleton's ReadSpine entries. The key is the second
	/// '_'-separated part of the animation name. The style is chosen by substring, checked in the
	/// order city, pineforest, 2branchforest, and names matching none are skipped. A name without
	/// '_' throws on nameAround[1].
	/// </summary>
	void InitDicItem(){
		
		DbtnItemCity.Clear();DbtnItemPineF.Clear();DbtnItem2BranchF.Clear();
		//make dic city, pineforest, 2branchforest
		for(int i = 0; i < BtnskeletonData.ReadSpine.Count; i++)
		{
			string name = BtnskeletonData.ReadSpine[i].nameAni;
			string[] nameAround = name.Split('_');
    		string nameKey = nameAround[1];
			if(name.Contains("city"))
			{
				if(!DbtnItemCity.ContainsKey(nameKey))
					DbtnItemCity.Add(nameKey, new List<SpineInfo>());
				DbtnItemCity[nameKey].Add(BtnskeletonData.ReadSpine[i]);
			}
			else if(name.Contains("pineforest"))
			{
				if(!DbtnItemPineF.ContainsKey(nameKey))
					DbtnItemPineF.Add(nameKey, new List<SpineInfo>());
				DbtnItemPineF[nameKey].Add(BtnskeletonData.ReadSpine[i]);
			}
			else if(name.Contains("2branchforest"))
			{
				if(!DbtnItem2BranchF.ContainsKey(nameKey))
					DbtnItem2BranchF.Add(nameKey, new List<SpineInfo>());
				DbtnItem2BranchF[nameKey].Add(BtnskeletonData.ReadSpine[i]);
			}
		}
	}

	/// <summary>
	/// Case-insensitive; any character that is not a hex digit counts as 15.
	/// </summary>
	int HexToInt(char hexChar){
        string hexCharUpper = hexChar.ToString().ToUpper();
        switch(hexCharUpper){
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
            case "F": return 15;
        }
        return 15;
    }

    /// <summary>
    /// Reads the first six characters as RRGGBB pairs with alpha 1, so "80ff00" gives r≈0.502, g=1,
    /// b=0. Fewer than six characters throws IndexOutOfRangeException, and a leading '#' would
    /// shift every pair.
    /// </summary>
    protected Color HexToRGB(string cl){
        char[] hexInput = cl.ToCharArray();
        float r = (HexToInt (hexInput [1]) + HexToInt (hexInput [0]) * 16) / 255.0f;
        float g = (HexToInt (hexInput [3]) + HexToInt (hexInput [2]) * 16) / 255.0f;
        float b = (HexToInt (hexInput [5]) + HexToInt (hexInput [4]) * 16) / 255.0f;
        Color newColor = new Color ();
            newColor.r = r; newColor.g = g; newColor.b = b; newColor.a = 1.0f;
        return newColor;
    }
}
