// Drives the example's scenes as a player would: loads a scene, plays input lines through the example's runner and
// reads the screen, the log and the scene's objects.
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	/// <summary>
	/// Registers the scenes once, before the first Load can look any of them up.
	/// </summary>
	static Game() { Scenes.Register(); }

	/// Loads a scene as a fresh start would find it, with both players on their own characters.
	public static void Load(string scene, int seed = 1)
	{
		// Tests share the game's static state and do not run in parallel, so each load first
		// resets the menu state that an earlier test may have left.
		GameManager.State = GameState.MENU;
		GUIManager.State = MenuState.MAIN;
		GameManager.StartGame(scene, new[] { "1", "2" });
		Host.quit = false;
		// A fixed seed makes spawns and powerup rolls repeat from run to run.
		UnityEngine.Random.InitState(seed);
		// Drops what earlier tests logged, so a test's log assertions only see its own run.
		Host.log.Clear();
		// One frame runs so the scene's objects are live before the test reads them.
		Play("1");
	}

	public static void Play(string line) { Program.Run(line); }
	/// <summary>
	/// Sixty frames per second, and the cast truncates: 1.1 s plays 66 frames.
	/// </summary>
	public static void Seconds(float seconds, string held = "") { Play((int)(seconds * 60) + " " + held); }
	public static string Screen { get { return string.Join(" | ", Host.screen); } }
	public static string Log { get { return string.Join("\n", Host.log); } }
	public static GameObject Find(string name) { return GameObject.Find(name); }
	public static T Get<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }
	public static GameObject[] Tagged(string tag) { return GameObject.FindGameObjectsWithTag(tag); }

	/// Reads a field of a script, private ones too.
	public static T Field<T>(object target, string field)
	{
		// A type does not report private fields of its base classes, so each type up the chain is
		// searched in turn.
		for (var t = target.GetType(); t != null; t = t.BaseType) {
			var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(target);
		}
		// No type in the chain declares the field.
		throw new System.ArgumentException(field);
	}
}
