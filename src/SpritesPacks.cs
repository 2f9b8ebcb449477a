/*
 * Holds a pack's sprite arrays; at Start only the house sprites are reloaded from Resources under
 * "PacksSprite/<packName>/house".
 */
using UnityEngine;

public class SpritesPacks : MonoBehaviour
{
	public Sprite[] Sprite_House_Array;
	public Sprite[] Sprite_Tree_Array;
	public Sprite[] Sprite_Button_Array;
	public Sprite[] Sprite_Car_Array;
	public Sprite[] bridgeSprite;

	// Use this for initialization
	void Start ()
	{
		Sprite_House_Array = Resources.LoadAll<Sprite> ("PacksSprite/" + GameManager.instance.packName + "/house");
	}
}
