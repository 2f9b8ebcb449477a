using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game multiplayer header: both names, the opponent's time and the running play time.
/// </summary>
public class ImageMultiplayer : MonoBehaviour {
	public Text textPlayerName;
	public Text textOpponentName;
	public Text textPlayTime;
	public Text textOpponentTime;

	public void SetTextPlayerName(string name) {
		textPlayerName.text = name;
	}

	public void SetTextOpponentName(string name) {
		textOpponentName.text = name;
	}

	/// <summary>
	/// A negative time means the opponent has not played this round yet.
	/// </summary>
	public void SetTextOpponentTime(float time) {
		textOpponentTime.text = time < 0 ? "--" : FormatTime(time);
	}

	public void SetTextPlayTime(float time) {
		textPlayTime.text = FormatTime(time);
	}

	string FormatTime(float time) {
		return Math.Round(time, 1) + "s";
	}
}
