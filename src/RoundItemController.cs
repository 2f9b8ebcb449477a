/*
 * Controls one round tile of the multiplayer round panel. In Awake it takes its points from
 * Const.ROUND_SCORES using the 1-based roundNumber and fills the title and score labels.
 * SetRoundActive shows the overlay with the active or inactive colors. SetRoundResult writes both
 * scores and hides the overlay and the active title.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoundItemController : MonoBehaviour
{

	//The state of each round: curent, win, lose, draw
	//SpriteColor will changed by state

	//UI
	public GameObject titleActiveRound;
	public GameObject overlayRound;
	public Text userScore;
	public Text opponentScore;
	public Text roundTitleText;
	public Text roundTitleActiveText;
	public Text roundScoreText;
	/// <summary>
	/// Must be 1 or more and within Const.ROUND_SCORES before Awake; the default 0 would index -1
	/// and throw.
	/// </summary>
	public int roundNumber = 0;

	[HideInInspector]
	public int roundScore = 0;

	Color colorOverlayActiveRound = new Color ().FromHexString ("DD6858");
	Color colorOverlayInActiveRound = new Color ().FromHexString ("59BF9D");
	Color colorOverlayTextActiveRound = new Color ().FromHexString ("FEFEFE");
	Color colorOverlayTextInActiveRound = new Color ().FromHexString ("357E66");


	void Awake ()
	{
		roundScore = Const.ROUND_SCORES [roundNumber - 1];
		roundTitleText.text = roundNumber.ToString ();
		roundTitleActiveText.text = roundTitleText.text;
		// Rich text: a roundScore of 300 renders "300" with a smaller "PTS" on the next line.
		roundScoreText.text = string.Format ("{0}\n<size=50>PTS</size>", roundScore.ToString ());
	}

	/// <summary>
	/// Reset shows the inactive look; the overlay stays visible.
	/// </summary>
	public void Reset ()
	{
		SetRoundActive (false);
	}

	void Start ()
	{
		
	}

	public void SetRoundResult (RoundResult result)
	{
		// WIN credits the whole roundScore to the user, LOSE to the opponent, and DRAW gives 0 to
		// both. Any other value leaves the score labels unchanged but still hides the overlay
		// below.
		switch (result) {
		case RoundResult.WIN:
			userScore.text = roundScore.ToString ();
			opponentScore.text = "0";
			break;
		case RoundResult.LOSE:
			userScore.text = "0";
			opponentScore.text = roundScore.ToString ();
			break;
		case RoundResult.DRAW:
			userScore.text = "0";
			opponentScore.text = "0";
			break;
		default:
			break;
		}
		overlayRound.SetActive (false);
		titleActiveRound.SetActive (false);
	}

	public void SetRoundActive (bool value)
	{
		if (value) {
			//$(ACTIVE) - #DD6858 (active text $FEFEFE)
			titleActiveRound.SetActive (true);
			overlayRound.SetActive (true);
			overlayRound.GetComponent<Image> ().color = colorOverlayActiveRound;
			roundScoreText.color = colorOverlayTextActiveRound;
		} else {
			//$(NOT ACTIVE) - #59BF9D (active text $357E66)
			titleActiveRound.SetActive (false);
			overlayRound.SetActive (true);
			overlayRound.GetComponent<Image> ().color = colorOverlayInActiveRound;
			roundScoreText.color = colorOverlayTextInActiveRound;
		}
	}

	void Update ()
	{
	}
}
