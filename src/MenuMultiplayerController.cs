using UnityEngine;

/// <summary>
/// Lobby layout: on tall screens the header moves down, as SwichMenu.alineUI does for the menu title.
/// </summary>
public class MenuMultiplayerController : MonoBehaviour {
	public RectTransform header;

	public void AlignUI() {
		float ratio = (float)Screen.width / (float)Screen.height;
		if (ratio > 0.7f)
			return;
		header.anchoredPosition = new Vector2(0, -300);
	}
}
