/*
 * Manages slot objects under this transform, starting with 3 or 5 depending on
 * MultiplayerManager's slot setting. AddItem parents an item into the first empty slot and adds
 * slots when none is free, growing the panel 300 units for each slot past five. ResetSlot trims
 * empty extra slots back toward five, and Clear removes every slot and resets the height to 1450.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlotController : MonoBehaviour {
	[HideInInspector]
	public List<Transform> Slots;
	
	public GameObject slot;

	void Start(){
		Slots = new List<Transform>();
		int count = MultiplayerManager.instance.slot == 3 ? 3 : 5;
		for(int i=0; i < count; i++){
			AddNewSlot();
		}
	}

	public void AddItem(Transform item){
		bool found=false;
		for(int i=0; i < this.Slots.Count; i++) 
		{
			if(Slots[i].childCount == 0)
			{
				item.SetParent(Slots[i], false);
				found = true;
				break;
			}
		}
		// The new slot is empty, so the recursive call places the item on its next pass.
		if (found == false) {
			AddNewSlot();
			AddItem(item);
			if(Slots.Count > 5){
				RectTransform r = GetComponent<RectTransform>();
				r.sizeDelta = new Vector2(r.sizeDelta.x, r.sizeDelta.y + 300);
			}
		}
	}
	
	public void AddNewSlot(){
		GameObject s = Instantiate (slot);
		s.transform.SetParent (this.transform);
		s.transform.localPosition = Vector3.zero;
		s.transform.localScale = Vector3.one;
		Slots.Add (s.transform);
	}

	public void ResetSlot(){
		int count = Slots.Count;
		// Walks backward so RemoveAt does not shift unvisited indices; the first five slots are
		// never removed.
		for(int i=count-1; i > 4; i--){
			if(Slots[i].childCount == 0){
				Destroy(Slots[i].gameObject);
				RectTransform r = GetComponent<RectTransform>();
				r.sizeDelta = new Vector2(r.sizeDelta.x, r.sizeDelta.y - 300);
				Slots.RemoveAt(i);
			}
		}
	}

	public void Clear(){
		for(int i=0; i < Slots.Count; i++){
			Destroy(Slots[i].gameObject);
		}
		Slots.Clear ();
		RectTransform r = GetComponent<RectTransform>();
		r.sizeDelta = new Vector2(r.sizeDelta.x, 1450);
	}

	public void createDefaultSlot ()
	{
		int count = MultiplayerManager.instance.slot == 3 ? 3 : 5;
		if(Slots.Count < count){
			for(int i=Slots.Count; i < count; i++){
				AddNewSlot();
			}
		}
	}

}
