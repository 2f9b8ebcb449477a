// The start: builds the boot scene, then reads commands (a script file or standard input).
using System;
using System.IO;

static class Program {
	static void Main(string[] args) {
		var host = new GameHost(Console.Out);
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while (!UnityEngine.Engine.Quitting && (line = input.ReadLine()) != null) {
			if (!host.Run(line)) break;
		}
	}
}
