// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the local user signs in; achievement progress is kept in memory and printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		string id { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; }
		bool completed { get; }
	}

	class LocalUser : ILocalUser
	{
		public string id => "local";
		/// <summary>
		/// Sign-in always succeeds and the callback runs at once; on a platform it can fail and
		/// comes later.
		/// </summary>
		public void Authenticate(Action<bool> callback) { Engine.Out.WriteLine("social: local user signed in"); callback?.Invoke(true); }
	}

	// Progress is a percentage (ReportProgress) or a step count (IncrementAchievement).
	class Achievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }
		public int steps;
		public bool completed => percentCompleted >= 100;
		public override string ToString() => id + ": " + (steps > 0 ? steps + " steps" : percentCompleted + "%") + (completed ? " (completed)" : "");
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static readonly SortedDictionary<string, Achievement> kept = new SortedDictionary<string, Achievement>(StringComparer.Ordinal);

		public static ILocalUser localUser { get; } = new LocalUser();

		internal static Achievement Kept(string id) => kept.TryGetValue(id, out var a) ? a : kept[id] = new Achievement { id = id };

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			var a = Kept(achievementID);
			a.percentCompleted = Math.Max(a.percentCompleted, progress);
			Engine.Out.WriteLine("achievement: " + a);
			callback?.Invoke(true);
		}

		public static void LoadAchievements(Action<IAchievement[]> callback) => callback?.Invoke(kept.Values.ToArray<IAchievement>());

		internal static void Forget() => kept.Clear();

		/// <summary>
		/// Prints the kept list in place of the platform's achievements screen.
		/// </summary>
		public static void ShowAchievementsUI()
		{
			Engine.Out.WriteLine("achievements: " + kept.Count);
			foreach (var a in kept.Values) Engine.Out.WriteLine("  " + a);
		}
	}
}
