/*
 * Drives one match row: a per-second countdown of the time left, status and score text, and the
 * final won, lost, draw or expired view. SetTimeLeft starts the countdown that Update refreshes
 * once per second. While enClick is set, OnClick builds a local ParseUser for the opponent from
 * enemyName and enemyId, hands it to MultiplayerManager and opens matchData through ChooseOne.
 */
using Parse;
using UnityEngine;
using UnityEngine.UI;
using System;

public class User : MonoBehaviour {
	public Image statusImage;
	public Text status;
	public Text displayName;
	public Text turnTxt;
	public Text expireTxt;
	public Text winLossTxt;
	public Text vsWinLose;
	public Text ratioText;
	public Transform userAvatar;
	public bool enClick;
	
	/// <summary>
	/// Result colours, written as 0–255 components scaled to Unity's 0–1 range.
	/// </summary>
	Color colorWin = new Color(8.0f/255.0f, 181.0f/255.0f, 117.0f/255.0f);
	Color colorLoss = new Color(200.0f/255.0f, 123.0f/255.0f, 142.0f/255.0f);
	Color colorDraw = new Color(228.0f/255.0f, 147.0f/255.0f, 7.0f/255.0f);

	[HideInInspector]
	public string enemyName = string.Empty;
	[HideInInspector]
	public string enemyId;
	/// <summary>
	/// Seconds remaining; read only after SetTimeLeft sets setTime.
	/// </summary>
	float timeLeft = -1;

	public ParseObject matchData;
	bool setTime=false;

	/// <summary>
	/// Starts at 1 so the first Update refreshes at once.
	/// </summary>
	float timeSinceLastUpdate = 1.0f;
	
	void Update(){
		timeSinceLastUpdate += Time.deltaTime;
		if (timeSinceLastUpdate >= 1.0f)
		{
			// Refreshes the countdown text once for each second that has passed.
			timeSinceLastUpdate -= 1.0f;
		}
		else
		{
			return;
		}

		if(setTime){
			// With 125 seconds this shows "2 Minutes left" and with 7300 "2 Hours left"; zero or
			// less shows EXPIRED.
			if(timeLeft <= 0) expireTxt.text = "EXPIRED";
			else if(timeLeft < 60){
				expireTxt.text = ((int) timeLeft) + " Seconds left";
			}
			else if(timeLeft < 3600){
				// The cast binds before the division, so whole seconds are divided as integers.
				expireTxt.text = ((int) timeLeft/60) + " Minutes left";
			}
			else{
				expireTxt.text = Mathf.FloorToInt(timeLeft/3600) + " Hours left";
			}

			// Subtracts the second since the last refresh.
			timeLeft -= 1.0f;
		}
	}

	public Action Play{get;set;}
	public Action RePlay{get;set;}

	public void SetTimeLeft(float time){
		timeLeft = time;
		setTime = true;
	}

	public void ExcuteTimeOut(){
		MultiplayerManager.instance.receivedPush = true;
	}

	public void OnClick(){
		if(enClick){
			// Cleared first so a second click cannot call ChooseOne again; nothing here sets it
			// back.
			enClick = false;
			ParseUser enemy = new ParseUser();
			enemy.Username = this.enemyName;
			enemy["userId"] = this.enemyId;
			enemy["displayName"] = enemyName;
			MultiplayerManager.instance.enemy = enemy;
			MultiplayerManager.instance.ChooseOne(matchData);
		}
	}

	public void SetStatus(string str){
		status.text = str;
	}

	public void SetStatusColor(Vector3 color){
		// Vector components are used directly as 0–1 channels, with alpha left at 1.
		statusImage.color = new Color(color.x, color.y, color.z);
	}

	public void SetRatio(int numWin, int numlose){
		ratioText.text = numWin + " : " + numlose;
	}

	/// <summary>
	/// SetWin, SetLose and SetDraw hide the countdown, status and ratio, then show the result in
	/// its colour with the vs text.
	/// </summary>
	public void SetWin(string vs){
		expireTxt.gameObject.SetActive(false);
		statusImage.gameObject.SetActive(false);
		ratioText.gameObject.SetActive(false);
		winLossTxt.gameObject.SetActive(true);
		vsWinLose.gameObject.SetActive(true);
		turnTxt.gameObject.SetActive(true);
		vsWinLose.text = vs;
		winLossTxt.color = colorWin;
		winLossTxt.text = "YOU WON";
	}

	public void SetLose(string vs){
		expireTxt.gameObject.SetActive(false);
		statusImage.gameObject.SetActive(false);
		ratioText.gameObject.SetActive(false);
		winLossTxt.gameObject.SetActive(true);
		vsWinLose.gameObject.SetActive(true);
		turnTxt.gameObject.SetActive(true);
		vsWinLose.text = vs;
		winLossTxt.color = colorLoss;
		winLossTxt.text = "YOU LOST";
	}

	public void SetDraw(string vs){
		expireTxt.gameObject.SetActive(false);
		statusImage.gameObject.SetActive(false);
		ratioText.gameObject.SetActive(false);
		winLossTxt.gameObject.SetActive(true);
		vsWinLose.gameObject.SetActive(true);
		turnTxt.gameObject.SetActive(true);
		vsWinLose.text = vs;
		winLossTxt.color = colorDraw;
		winLossTxt.text = "DRAW";
	}

	public void SetExpire(){
		expireTxt.gameObject.SetActive(false);
		statusImage.gameObject.SetActive(false);
		ratioText.gameObject.SetActive(false);
		winLossTxt.gameObject.SetActive(true);
		// Unlike the result views, the vs text is hidden and left unchanged.
		vsWinLose.gameObject.SetActive(false);
		turnTxt.gameObject.SetActive(true);
		winLossTxt.color = colorLoss;
		winLossTxt.text = "EXPIRED";
	}
}
