// InGameScene's table and the board's prefabs.
using UnityEngine;

public static partial class SceneTable {
	/// <summary>The board's inspector values on the boot scene's pools and GeneralObject.</summary>
	static void BoardObjects(GameObject manager, GeneralObject genObj) {
	}
}
