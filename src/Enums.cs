//PlayMode
public enum PlayMode{
	/// <summary>
	/// SINGLEPLAY is 0, so an unassigned PlayMode field reads as single play.
	/// </summary>
	SINGLEPLAY,
	MULTIPLAY,
};
//Status
public enum Status{
	/// <summary>
	/// NEW is 0, so a default Status value is NEW.
	/// </summary>
	NEW,
	OPEN,
	CLOSE,
	PAUSE,
	PLAYING,
	COMPLETE,
	EXPIRED
};
//Level file status
public enum LDSTATE{
	LOADING,
	LOADED,
	UNLOAD
};
//State
public enum StateType
{
	RUNNING,
	PAUSE,
	COMPLETE,
	LOADEDALL,
	LOADGAME,
	GAMEOVER,
	UNLOAD,
	MENUPACK,
	TUTORIAL,
	CHOOSELEVEL,
	MULTIPLAYER
};

public enum COMPLETETURN {
	/// <summary>
	/// NO is 0 and YES is 1, so an int cast gives a 0/1 flag.
	/// </summary>
	NO,
	YES
};

public enum PLAYINGMULTIPLAYER
{
	NO,
	YES
};


public enum SENDDATASUCCESS{
	NO,
	YES
};

public enum REPLAY{
	NO,
	YES
};

public enum RoundResult{
	/// <summary>
	/// Explicit values break declaration order: WIN is 1, LOSE is -1, DRAW is 0.
	/// </summary>
	WIN=1,
	LOSE=-1,
	DRAW=0
};

public enum ToggleScreenMulti{
	GAMES,
	HISTORY,
	LEADERBOARD
}
/*Achievement */
public enum AchievementType{
	COMPLETE_PACK,
	COMPLETE_PACK_PERFECT,
	TOTAL_COMPLETE_LEVELS,
	TOTAL_COMPLETED_LEVELS_PERFECT,
	TOTAL_WON_MULTIPLAYERS,
	TOTAL_WON_ROUNDS,
}
