/// <summary>
/// How the menu scene was left (MENU, PACK, NORMAL) and how a board is played.
/// </summary>
public enum PlayType{
	MENU,
	NORMAL,
	PACK,
	PLAYING,
	BONUS,
	BRIDGE
};
