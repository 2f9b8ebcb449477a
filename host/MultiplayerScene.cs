// The "Multiplayer" scene's table: the lobby, the wheel, the leaderboard and the multiplayer dialogs.
using UnityEngine;

public static partial class SceneTable {
}
