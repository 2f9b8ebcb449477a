/*
 * Pools Circle_line objects under this GameObject. PoolSystem grows the list to the map size and
 * records that size as SizeMap. getLinePf hands out inactive lines only from indexes at or past
 * SizeMap and instantiates a new one when none is free. resetAll and reParentAll bring every
 * pooled line back under this parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class LinePrefab : MonoBehaviour {
	public static LinePrefab instans;
	public GameObject lineColor;
	public List<Circle_line> LCircle_line;
	private int SizeMap;
	void Start () {
		instans = this;
	}
	
	/// <summary>
	/// Never shrinks the pool: with 12 lines pooled, PoolSystem(10) adds none but still sets
	/// SizeMap to 10.
	/// </summary>
	public void PoolSystem(int size){
		SizeMap = size;
		int _size = LCircle_line.Count;
		for(int i = _size; i < size; i++)
		{
			GameObject tmp = Instantiate(lineColor);
			tmp.transform.parent = gameObject.transform;
			tmp.transform.localPosition = Vector2.zero;
			LCircle_line.Add(tmp.GetComponent<Circle_line>());
			tmp.SetActive(false);
		}	
	}

	/// <summary>
	/// Lines below SizeMap are never handed out here; when no later line is inactive, a new one is
	/// created, added and returned.
	/// </summary>
	public Circle_line getLinePf(){
		for(int i = SizeMap; i < LCircle_line.Count; i++)
		{
			if(LCircle_line[i].active == false) {
				return LCircle_line[i];
			}
		}
		GameObject tmp = Instantiate(lineColor);
		tmp.transform.parent = gameObject.transform;
		tmp.transform.localPosition = Vector2.zero;
		LCircle_line.Add(tmp.GetComponent<Circle_line>());
		tmp.SetActive(false);
		return LCircle_line[LCircle_line.Count - 1];
	}

	/// <summary>
	/// Deactivates every line, including those below SizeMap, and recenters it under this parent.
	/// </summary>
	public void resetAll(){
		
		for(int i = 0; i < LCircle_line.Count; i++)
		{
			LCircle_line[i].transform.parent = gameObject.transform;
			LCircle_line[i].setActive(false);	
			LCircle_line[i].transform.localPosition = Vector2.zero;
		}
	}

	public void reParentAll(){
		
		for(int i = 0; i < LCircle_line.Count; i++)
		{
			LCircle_line[i].transform.parent = gameObject.transform;
		}
	}
}
