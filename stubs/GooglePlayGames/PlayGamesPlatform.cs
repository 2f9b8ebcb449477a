// Stand-in for Google Play Games (GooglePlayGames): activation prints; incremental progress goes to the Social stand-in's in-memory list.
using System;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public static bool DebugLogEnabled;

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration) { }
		public static PlayGamesPlatform Activate() { Engine.Out.WriteLine("play games: activated"); return Instance; }

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			var a = Social.Kept(achievementID);
			a.steps += steps;
			Engine.Out.WriteLine("achievement: " + a);
			// The callback always receives true here, with nothing sent to Play Games.
			callback?.Invoke(true);
		}
	}
}
