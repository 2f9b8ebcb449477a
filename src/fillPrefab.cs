using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of fill tiles like LinePrefab; Dfill groups the tiles in use by their colour's RGB hex.
/// </summary>
public class fillPrefab : MonoBehaviour {
	public static fillPrefab instans;
	public GameObject fillObject;
	public List<fill> Lfill = new List<fill>();
	public Dictionary<string, List<fill>> Dfill = new Dictionary<string, List<fill>>();

	void Awake () {
		instans = this;
	}

	/// <summary>
	/// Returns an unused tile, or creates a new inactive one when none is free.
	/// </summary>
	public fill getFillPf(){
		for(int i = 0; i < Lfill.Count; i++)
		{
			if(Lfill[i].active == false) {
				return Lfill[i];
			}
		}
		GameObject tmp = Instantiate(fillObject);
		tmp.transform.parent = gameObject.transform;
		tmp.transform.localPosition = Vector2.zero;
		Lfill.Add(tmp.GetComponent<fill>());
		tmp.SetActive(false);
		return Lfill[Lfill.Count - 1];
	}

	/// <summary>
	/// Puts every tile back under the pool, turned off at the origin, and empties the colour groups.
	/// </summary>
	public void resetAll(){
		for(int i = 0; i < Lfill.Count; i++)
		{
			Lfill[i].setActive(false);
			Lfill[i].transform.localPosition = Vector2.zero;
		}
		Dfill.Clear();
	}

	public void reParentAll(){
		for(int i = 0; i < Lfill.Count; i++)
		{
			Lfill[i].transform.parent = gameObject.transform;
		}
	}
}
