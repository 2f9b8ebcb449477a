/*
 * Static UI strings for dialogs, the multiplayer wheel screen and local notifications. Strings
 * with {0} are completed by string.Format where they are used. The two unlock-condition strings
 * are formatted once, when the class is first accessed, so they hold the Const values read at that
 * moment. The fields are static but not readonly, so any code can reassign them.
 */
using UnityEngine;

public class Texts
{
	//SINGLE TEXT
	public static string TXT_DIALOG_BUTTON_CONTINUE = "OK";
	public static string TXT_DIALOG_TITLE_CONGRATULATIONS = "Congratulations!";

	public static string TXT_DIALOG_MULTIPLAYER_STARTGAME_CONTENT = "Ready to solve the puzzle as fast as you can to win this round.";
	/// <summary>
	/// {0} is the opponent's time in seconds, e.g. 42 gives "Opponent's time: 42s".
	/// </summary>
	public static string TXT_DIALOG_MULTIPLAYER_STARTGAME_OPPONENTTIME = "Opponent's time: {0}s\nTry your best to beat opponent's time.";

	public static string TXT_DIALOG_MULTIPLAYER_UNLOCKED_CONTENT = "You have unlocked Multiplayer mode.";
	public static string TXT_DIALOG_SYDNEY_UNLOCKED_CONTENT = "Sydney City is now available in Free Packs screen.";
	public static string TXT_DIALOG_NEWYORK_UNLOCKED_CONTENT = "New York City is now available in Free Packs screen.";

	/// <summary>
	/// If Const.UNLOCK_SYDNEY_LEVEL were 10, this would read "Complete the 10th level ...".
	/// </summary>
	public static string TXT_DIALOG_UNLOCK_SYDNEY_CONDITIONS = string.Format ("Complete the {0}th level in Rio de Janerio City to unlock.", Const.UNLOCK_SYDNEY_LEVEL);
	public static string TXT_DIALOG_UNLOCK_NEWYORK_CONDITIONS = string.Format ("Complete the {0}th level in Sydney City to unlock.", Const.UNLOCK_NEWYORK_LEVEL);

	/// <summary>
	/// {0} is the round number; the embedded quotes show as "PLAY" on screen.
	/// </summary>
	public static string TXT_MULTIPLAYER_WHEELSCREEN_OPPONENT_TIME = "ROUND {0}: Opponent has finished the puzzle.\nTap \"PLAY\" to start your turn.";
	public static string TXT_MULTIPLAYER_WHEELSCREEN_OPPONENT_BANNEDHINT = "Opponent can't use hint in this round.\nTap \"SPIN\" again.";
	public static string TXT_MULTIPLAYER_WHEELSCREEN_ADD1HINT = "You win a hint. Tap \"SPIN\" again.";

	public static string TXT_MULTIPLAYER_WHEELSCREEN_INFO = "Tap \"PLAY\" to start your challenge in {0} puzzle.";
	public static string TXT_MULTIPLAYER_WHEELSCREEN_WELCOMETOROUND = "ROUND {0}: Tap \"SPIN\" to start.";

	//Local Notification
	public static string TXT_LOCALNOTIFICATION_MULTI_NEVERPLAYED = "Let's challenge other players in Multiplayer mode!";
	/// <summary>
	/// {0} in the notification strings below is filled with a city name.
	/// </summary>
	public static string TXT_LOCALNOTIFICATION_SINGLE_ALMOSTUNLOCKED = "{0} city is almost unlocked. Keep going!";
	public static string TXT_LOCALNOTIFICATION_SINGLE_ALMOSTFINISHED = "You have almost completed {0} city. Keep exploring!";
	public static string TXT_LOCALNOTIFICATION_SINGLE_HALFWAY = "You are halfway through {0} city. Keep exploring!";
	public static string TXT_LOCALNOTIFICATION_SINGLE_JUSTSTARTED = "You have just been in {0} city. Keep exploring!";
	public static string TXT_LOCALNOTIFICATION_SINGLE_PROMOTEPREMIUM = "Let's start a new journey in {0} city!";

}
