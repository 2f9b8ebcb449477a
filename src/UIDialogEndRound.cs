/*
 * Shows the end-of-round result: callers fill the text fields through the Set methods (round,
 * win/lose/draw title and colour, board size, points, both players' times), and a button passes
 * the dialog's root object to CloseDialog. Closing shrinks the root's first child, then destroys
 * the root and runs the Act callback if one is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class UIDialogEndRound : MonoBehaviour {
	public Text titleRound;
	public Text titleMatrix;
	public Text titleResult;
	public Text titlePoints;
	public Text txtMyTime;
	public Text txtOpponentTime;

	/// <summary>
	/// When false, CloseDialog ignores the click, though the button sound has already played.
	/// </summary>
	[HideInInspector]
	public bool enClick = true;
	public Action Act { get; set; }
	public void CloseDialog(GameObject go) {
		SoundManager.instance.SoundButton ();
		if (!enClick) {
			return;
		}
		var content = go.transform.GetChild (0);
		// OnBack runs only after the 0.3-second scale tween completes, so the dialog visibly
		// shrinks before it is destroyed.
		Go.to(content, 0.3f,new GoTweenConfig().scale(0.0f,false)).setOnCompleteHandler((c) => {
		   OnBack(go);
		});
		
	}

	void OnBack(GameObject store) {
		Destroy (store);
		if (Act != null) {
			Act ();
		}
	}
	public void SetTimePlayer(float time) {
		// Rounds to one decimal place, e.g. 7.26 becomes "7.3", giving "7.3 seconds".
		var times = (Math.Round(time,1)).ToString();
		txtMyTime.text = times+" seconds";
	}
	public void SetTimeOpponent(float time) {
		var times = (Math.Round(time,1)).ToString();
		txtOpponentTime.text = times+" seconds";
	}
	public void SetRound(int RoundNumber) {
		titleRound.text = string.Format("Round {0}", RoundNumber);
	}

	public void SetTitleLost(string packname) {
		SoundManager.instance.PlaySingle (SoundManager.instance.matrix_lose);
		titleResult.text = "You Lose";
		titleResult.color = titleResult.color.FromHexString ("BB5946");
		titleMatrix.text = changePackname (packname);
	}
	public void SetTitleWin(string packname) {
		SoundManager.instance.PlaySingle (SoundManager.instance.matrix_win);
		titleResult.text = "You Win";
		titleResult.color = titleResult.color.FromHexString ("DBB609");
		titleMatrix.text = changePackname (packname);
	}
	public void SetTitleDraw(string packname) {
		titleResult.text = "Draw";
		titleResult.color = titleResult.color.FromHexString ("1FA0C0");
		titleMatrix.text = changePackname (packname);
	}
	public void SetPointsGain(int points) {
		titlePoints.text = string.Format("+{0} pts",points);
	}

	/// <summary>
	/// Turns a multiplayer pack name into a board-size label; any other name returns an empty
	/// string, leaving the matrix title blank.
	/// </summary>
	string changePackname(string packname) {
		switch (packname) {
		case "PackMulti5":
			return "5x5 board";
		case "PackMulti6":
			return "6x6 board";
		case "PackMulti7":
			return "7x7 board";
		case "PackMulti8":
			return "8x8 board";
		case "PackMulti9":
			return "9x9 board";
		case "PackMulti10":
			return "10x10 board";
		default:
			return string.Empty;
		}
	}
}
