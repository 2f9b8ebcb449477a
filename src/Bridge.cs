/*
 * Holds a grid position and the Circle_line objects added to it; the list exists only after Start
 * runs, and getLinesOnBridge returns it directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bridge : MonoBehaviour
{
	private List<Circle_line> lineOnBridge;
	public Vector2 gid;
	void Start () {
		lineOnBridge = new List<Circle_line>();
	}

	public void addLineOnBridge(Circle_line ln)
	{
		lineOnBridge.Add(ln);
	}

	public List<Circle_line> getLinesOnBridge()
	{
		return lineOnBridge;
	}
}
