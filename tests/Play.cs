// Test helper: one run of the start program with fresh PlayerPrefs and backend files.
using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play {
	public readonly StringWriter Out = new StringWriter();
	public readonly GameHost Host;
	public static readonly string Dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	/// <summary>A new run on this device; freshFiles starts with no progress and an empty backend.</summary>
	public Play(string device = "device1", bool freshFiles = true) {
		Directory.CreateDirectory(Dir);
		UnityEngine.PlayerPrefs.FilePath = Path.Combine(Dir, device + ".prefs");
		Parse.ParseStandIn.StorePath = Path.Combine(Dir, "parse-store.json");
		Parse.ParseStandIn.DeviceId = device;
		if (freshFiles) {
			File.Delete(UnityEngine.PlayerPrefs.FilePath);
			File.Delete(Parse.ParseStandIn.StorePath);
		}
		Parse.ParseStandIn.Reset();
		Host = new GameHost(Out);
	}

	/// <summary>Amsterdam level 20 (5x5, 5 pairs, move limit 8): its solution.</summary>
	public const string Amsterdam20 = "11-16-21-22-23;20-15-10;1-2-3-4-9-14-13;6-5-0;8-7-12-17-18-19-24";

	/// <summary>A cell's centre in screen pixels (README): 39 + (x + 0.5) * 1002 / m, counted from the bottom left.</summary>
	public static string Px(int cell, int m = 5) {
		double c = 1001.953125 / m;
		return (int)Math.Round(39.02 + (cell % m + 0.5) * c) + " " + (int)Math.Round(459.02 + (cell / m + 0.5) * c);
	}

	/// <summary>Drags along each path ("a-b-c", cell indices), one touch a cell.</summary>
	public static string[] Draw(string paths, int m = 5) => paths.Split(';').SelectMany(p => {
		int[] cells = p.Split('-').Select(int.Parse).ToArray();
		return new[] { "touch down " + Px(cells[0], m) }.Concat(cells.Skip(1).Select(c => "touch move " + Px(c, m))).Append("touch up " + Px(cells[^1], m));
	}).ToArray();

	/// <summary>Runs the commands and returns what they printed.</summary>
	public string Run(params string[] commands) {
		int start = Out.GetStringBuilder().Length;
		foreach (string c in commands) Host.Run(c);
		return Out.ToString().Substring(start);
	}
}
