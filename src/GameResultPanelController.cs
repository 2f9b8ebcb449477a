using System;
using UnityEngine;
using UnityEngine.UI;
using Parse;

/// <summary>
/// End-of-match summary from the player's side; OnCloseResultPanel runs when the panel is closed.
/// </summary>
public class GameResultPanelController : MonoBehaviour {
	public Text resultText;
	public Text scoreText;
	public Action OnCloseResultPanel { get; set; }

	/// <summary>
	/// The totals are stored from the creator's (playerID) side, so the opponent sees them swapped.
	/// </summary>
	public void SetResult(ParseObject match) {
		bool isCreator = MultiplayerManager.instance.player.Get<string>("userId") == match.Get<string>("playerID");
		int myScore = match.Get<int>(isCreator ? "playerScore" : "enemyScore");
		int opponentScore = match.Get<int>(isCreator ? "enemyScore" : "playerScore");
		scoreText.text = myScore + " : " + opponentScore;
		if (myScore > opponentScore) {
			resultText.text = "YOU WON";
			SoundManager.instance.PlaySingle(SoundManager.instance.game_win);
			AchievementManager.instance.RegisterEvent(AchievementType.TOTAL_WON_MULTIPLAYERS);
		} else if (myScore < opponentScore) {
			resultText.text = "YOU LOST";
			SoundManager.instance.PlaySingle(SoundManager.instance.game_lose);
		} else {
			resultText.text = "DRAW";
		}
	}

	public void OnClickClose() {
		SoundManager.instance.SoundButton();
		if (OnCloseResultPanel != null) {
			OnCloseResultPanel();
		}
	}
}
