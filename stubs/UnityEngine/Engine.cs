// Stands in for the Unity engine (UnityEngine): the player loop, scenes, time, input, random, resources, the log and
// the application, written for this project. Host is the part that a host program (the example) drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal class Invocation { public MonoBehaviour owner; public string name; public float at, repeat; public bool done; }

		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		internal static readonly List<string> buildOrder = new List<string>();
		// the loaded scene's live objects in creation order, and their colliders: the destroyed and prefabs leave both
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly HashSet<Object> pendingDestroy = new HashSet<Object>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static bool building;
		static string pendingLoad;
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double nextFrame;

		public static readonly string[] layers = new string[32];
		public static readonly List<string> screen = new List<string>();
		public static readonly List<string> log = new List<string>();
		public static event Action<string> Logged;
		public static bool quit;
		public static Vector2? click;
		public static Dictionary<string, float> input = new Dictionary<string, float>();

		public static void AddScene(string name, Action build) { builders[name] = build; buildOrder.Add(name); }
		public static void LoadScene(string name) { pendingLoad = name; }
		public static void AddResource(string path, Object asset) { resources[path] = asset; }

		/// Takes an object of the scene being built out of it, as a prefab asset: never found, never updated.
		public static GameObject MakePrefab(GameObject go)
		{
			foreach (var t in go.GetComponentsInChildren<Transform>()) {
				t.gameObject.prefab = true;
				scene.Remove(t.gameObject);
			}
			colliders.RemoveAll(c => c.gameObject.prefab);
			return go;
		}

		public static void Log(string line)
		{
			log.Add(line);
			Logged?.Invoke(line);
		}

		static Behaviour[] Behaviours() { return scene.ToArray().SelectMany(g => g.components.ToArray()).OfType<Behaviour>().ToArray(); }

		public static void Frame()
		{
			Pace();
			Time.frameCount++;
			// deltaTime is always a sixtieth of a second times timeScale, however long the frame
			// really took; Unity measures the real frame length.
			Time.deltaTime = 1f / 60f * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.Advance(input);
			if (pendingLoad != null) Load();
			foreach (var b in Behaviours()) {
				if (b.enabled && b.awoken && !b.started && !b.Dead) {
					b.started = true;
					Message(b, "Start", null);
				}
			}
			Physics.Step();
			foreach (var inv in invokes.ToArray()) {
				if (inv.done || inv.at > Time.time) continue;
				if (inv.repeat > 0) inv.at += inv.repeat;
				else { inv.done = true; invokes.Remove(inv); }
				if (!inv.owner.Dead) Message(inv.owner, inv.name, null);
			}
			invokes.RemoveAll(i => i.owner.Dead);
			Send("Update");
			foreach (var co in coroutines.ToArray()) if (co.startFrame < Time.frameCount) Step(co);
			Send("LateUpdate");
			screen.Clear();
			foreach (var b in Behaviours()) {
				if (!b.enabled || !b.started || b.Dead) continue;
				GUI.color = Color.white;
				// OnGUI runs once a frame here, with no GUI event; Unity calls it several times a
				// frame, at least once for layout and once for repaint.
				Message(b, "OnGUI", null);
			}
			foreach (var obj in pendingDestroy.ToArray()) if (obj.destroyAt <= Time.time) DestroyNow(obj);
			click = null;
		}

		static void Send(string message)
		{
			foreach (var b in Behaviours()) if (b.enabled && b.started && !b.Dead) Message(b, message, null);
		}

		static void Pace()
		{
			double now = clock.Elapsed.TotalSeconds;
			if (Application.targetFrameRate <= 0) { nextFrame = now; return; }
			if (nextFrame > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
			nextFrame = Math.Max(nextFrame, clock.Elapsed.TotalSeconds - 0.1) + 1.0 / Application.targetFrameRate;
		}

		static void Load()
		{
			string name = pendingLoad;
			pendingLoad = null;
			foreach (var g in scene.ToArray()) {
				// Unloading sends OnDisable but never OnDestroy; Unity sends OnDestroy to the
				// scripts of an unloaded scene.
				foreach (var b in g.components.OfType<Behaviour>()) if (b.enabled && b.awoken) Message(b, "OnDisable", null);
				g.destroyed = true;
			}
			scene.Clear();
			invokes.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			Physics.Reset();
			colliders.Clear();
			Application.loadedLevelName = name;
			Application.loadedLevel = buildOrder.IndexOf(name);
			Log("load " + name);
			building = true;
			try { builders[name](); } finally { building = false; }
			var woken = new List<Behaviour>();
			foreach (var b in Behaviours()) {
				if (b.awoken) continue;
				b.awoken = true;
				woken.Add(b);
				Message(b, "Awake", null);
			}
			foreach (var b in woken) if (b.enabled && !b.Dead) Message(b, "OnEnable", null);
		}

		internal static void Wake(Component c)
		{
			if (!(c is Behaviour b) || b.awoken) return;
			b.awoken = true;
			Message(b, "Awake", null);
			if (b.enabled && !b.Dead) Message(b, "OnEnable", null);
		}

		static void DestroyNow(Object obj)
		{
			pendingDestroy.Remove(obj);
			if (obj.Dead) return;
			if (!(obj is GameObject go)) {
				obj.destroyed = true;
				if (obj is Component c) c.gameObject.components.Remove(c);
				colliders.Remove(obj as Collider);
				return;
			}
			var all = go.GetComponentsInChildren<Transform>();
			// Destroying sends only OnDisable here; Unity also sends OnDestroy to each of the
			// object's scripts.
			foreach (var t in all)
				foreach (var b in t.gameObject.components.OfType<Behaviour>()) if (b.enabled && b.awoken) Message(b, "OnDisable", null);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			foreach (var t in all) {
				t.gameObject.destroyed = true;
				scene.Remove(t.gameObject);
			}
			colliders.RemoveAll(c => c.Dead);
		}

		internal static void Step(Coroutine co)
		{
			bool more = false;
			if (co.routine != null && !co.owner.Dead) {
				// The yielded value is never read, so any yield, even a WaitForSeconds, resumes on
				// the next frame; Unity waits as long as the yield instruction asks.
				try { more = co.routine.MoveNext(); }
				catch (Exception e) { Exception(e); }
			}
			if (!more) coroutines.Remove(co);
		}

		static MethodInfo Find(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				if (found != null) break;
			}
			return methods[(type, name)] = found;
		}

		internal static object Call(Component c, string name, object arg, out bool found)
		{
			MethodInfo m = Find(c.GetType(), name);
			found = m != null;
			if (m == null) return null;
			try { return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Exception(e.InnerException); }
			catch (ArgumentException e) { Exception(e); }
			return null;
		}

		internal static bool Message(Component c, string name, object arg)
		{
			Call(c, name, arg, out bool found);
			return found;
		}

		internal static void Exception(Exception e) { Log("exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale = 1;
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		static Dictionary<string, float> now = new Dictionary<string, float>(), before = new Dictionary<string, float>();

		internal static void Advance(Dictionary<string, float> held)
		{
			before = now;
			now = new Dictionary<string, float>(held);
		}

		static bool Held(Dictionary<string, float> set, string name) { return set.TryGetValue(name, out float v) && v != 0; }
		public static bool GetButton(string name) { return Held(now, name); }
		public static bool GetButtonDown(string name) { return Held(now, name) && !Held(before, name); }
		public static bool GetButtonUp(string name) { return !Held(now, name) && Held(before, name); }
		/// <summary>
		/// The held value comes back as it is, with no smoothing; Unity's GetAxis eases key input
		/// towards it over several frames.
		/// </summary>
		public static float GetAxis(string name) { return now.TryGetValue(name, out float v) ? v : 0; }
		public static float GetAxisRaw(string name) { return GetAxis(name); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static void InitState(int seed) { random = new System.Random(seed); }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
		public static float Range(float min, float max) { return min + value * (max - min); }
		public static float value { get { return random.Next(1 << 24) / (float)((1 << 24) - 1); } }
	}

	public static class Resources
	{
		/// <summary>
		/// Only assets registered through AddResource are found; Unity loads assets from the
		/// project's Resources folders.
		/// </summary>
		public static Object Load(string path) { return Host.resources.TryGetValue(path, out Object asset) ? asset : null; }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Log(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Host.Log("error: " + message); }
		/// <summary>
		/// Draws nothing, as DrawRay below does; Unity shows these lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel(string name) { Host.LoadScene(name); }
		public static void LoadLevel(int index) { Host.LoadScene(Host.buildOrder[index]); }
		/// <summary>
		/// Only sets the flag the host checks and logs the call; Unity closes the player.
		/// </summary>
		public static void Quit() { Host.quit = true; Host.Log("quit"); }
		/// <summary>
		/// Only logs the link; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Host.Log("open " + url); }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1920 by 1080; Unity reports the real window size.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}
}
