// Test helper: one run of the start program with fresh PlayerPrefs and backend files.
using System;
using System.IO;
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

	/// <summary>Runs the commands and returns what they printed.</summary>
	public string Run(params string[] commands) {
		int start = Out.GetStringBuilder().Length;
		foreach (string c in commands) Host.Run(c);
		return Out.ToString().Substring(start);
	}
}
