// The host's part: starts the game in a scene, feeds it input from a script and prints what the screen shows.
// Usage: dotnet run --project example -- [SCENE] [INPUT-FILE]
// Each input line: FRAMES [NAME[=VALUE]]... [click=X,Y]  holds the named buttons and axes for FRAMES frames; # comments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		Host.Logged += line => Console.WriteLine("frame " + Time.frameCount + ": " + line);
		Host.LoadScene(args.Length > 0 ? args[0] : "MainMenu");
		TextReader input = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
		string line;
		while (!Host.quit && (line = input.ReadLine()) != null) {
			if (!Run(line)) continue;
			Console.WriteLine("frame " + Time.frameCount + ": " + string.Join(" | ", Host.screen));
		}
		return 0;
	}

	/// Runs one input line; false when it holds no frames.
	public static bool Run(string line)
	{
		string[] words = line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || !int.TryParse(words[0], out int frames)) return false;
		var held = new Dictionary<string, float>();
		Vector2? click = null;
		for (int i = 1; i < words.Length; i++) {
			string[] pair = words[i].Split('=');
			if (pair[0] == "click") {
				string[] xy = pair[1].Split(',');
				click = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
			}
			else held[pair[0]] = pair.Length > 1 ? float.Parse(pair[1], CultureInfo.InvariantCulture) : 1;
		}
		Host.input = held;
		for (int f = 0; f < frames && !Host.quit; f++) {
			Host.click = f == 0 ? click : null;
			Host.Frame();
		}
		Host.input = new Dictionary<string, float>();
		return true;
	}
}
