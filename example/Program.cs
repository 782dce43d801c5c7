using System;
using System.Linq;
using UnityEngine;

// dotnet run --project example -- [Scene [Name=value ...]] < script.txt
// Each input line: "N [Name[=value] ...]" holds those inputs for N frames; "show" prints what the
// last frame drew. The run ends with the input.
public static class Program
{
	public static int Main(string[] args)
	{
		Host.Print = text => Console.WriteLine("{0,6} {1}", Host.FrameCount, text);
		try {
			Scenes.Boot(args.Length > 0 ? args[0] : null, args.Skip(1).ToArray());
			string line;
			while ((line = Console.In.ReadLine()) != null) {
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (line == "show") {
					foreach (string shown in Scenes.Show()) Console.WriteLine("       " + shown);
				} else {
					Scenes.Hold(line);
				}
			}
			return 0;
		} catch (Exception e) {
			Console.WriteLine("{0,6} exception: {1}", Host.FrameCount, e);
			return 1;
		}
	}
}
