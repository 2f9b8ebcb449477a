/*
 * Shows a multiplayer match from a Parse object. All round tiles are reset, the current round is
 * marked active, the two totals are shown, and a result is applied to each recorded round in
 * order. Scores and results are stored from the side of the "playerID" player. When the local user
 * is not that player, the totals are swapped and each stored result is negated before it is cast
 * to RoundResult.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Parse;

public class RoundPanelController : MonoBehaviour
{
	public Text userScoreText;
	public Text opponentScoreText;
	public RoundItemController[] roundItemsController;

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	void ResetPanel ()
	{
		for (int i=0; i<roundItemsController.Length; i++) {
			RoundItemController roundController = roundItemsController [i];
			roundController.Reset ();
		}
	}

	public void DisplayMatchResult (ParseObject matchData)
	{
		string userId = MultiplayerManager.instance.player.Get<string>("userId");
		string playerId = matchData.Get<string>("playerID");
		int currentRound = matchData.Get<int> ("currentRound");
		ResetPanel ();
		// currentRound is 1-based and must lie within roundItemsController.
		RoundItemController roundController = roundItemsController [currentRound - 1];
		roundController.SetRoundActive (true);

		// A missing list is treated as empty, so only the reset and the active round show.
		IList<System.Object> roundsResult = matchData.Get<List<System.Object>>("RoundsResult");
		if (roundsResult == null) {
			roundsResult = new List<System.Object>();
		}

		string _playerScore = matchData.Get<int> ("playerScore").ToString();
		string _enemyScore = matchData.Get<int> ("enemyScore").ToString ();

		if (userId == playerId) {
			userScoreText.text = _playerScore;
			opponentScoreText.text = _enemyScore;
			for (int i = 0; i < roundsResult.Count; i++) {
				RoundItemController roundItemController = roundItemsController [i];
				// Stored values are turned into a string and parsed, so they must be integers;
				// round i gets the result at index i.
				roundItemController.SetRoundResult ((RoundResult)int.Parse (roundsResult [i].ToString ()));
			}
		} else {
			userScoreText.text = _enemyScore;
			opponentScoreText.text = _playerScore;
			for (int i = 0; i < roundsResult.Count; i++) {
				RoundItemController roundItemController = roundItemsController [i];
				// The stored integer v is cast as -v, e.g. 1 becomes -1, giving the outcome from
				// the opponent's side.
				roundItemController.SetRoundResult ((RoundResult)(-int.Parse (roundsResult [i].ToString ())));
			}
		}
	}
}
