// Stands in for the Unity engine's presentation (UnityEngine), written for this project: the immediate-mode GUI
// recorded as text, audio written to the log, animator parameters, particle lists, renderers, materials, meshes,
// and a top-down camera render that is enough to measure lit area.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public class GUIStyle
	{
		public string name = "";
	}

	public static class GUI
	{
		static readonly Stack<Vector2> groups = new Stack<Vector2>();
		public static Color color = Color.white;

		static Vector2 Offset { get { return groups.Count == 0 ? new Vector2(0, 0) : groups.Peek(); } }
		static void Record(string text) { if (color.a > 0) Host.screen.Add(text); }

		public static void BeginGroup(Rect position) { groups.Push(Offset + new Vector2(position.x, position.y)); }
		public static void EndGroup() { if (groups.Count > 0) groups.Pop(); }
		public static void Label(Rect position, string text) { Record(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Record(text + " (" + (style == null ? "" : style.name) + ")"); }
		public static void DrawTexture(Rect position, Texture image) { Record("<" + (image == null ? "" : image.name) + ">"); }
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			var screen = new Rect(position.x + Offset.x, position.y + Offset.y, position.width, position.height);
			Record(text + " [" + screen.x + "," + screen.y + " " + screen.width + "x" + screen.height + "]");
			return Host.click.HasValue && screen.Contains(Host.click.Value);
		}
	}

	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1, volume = 1;
		AudioClip playing;
		float endTime;

		public bool isPlaying { get { return playing != null && (loop || Time.time < endTime); } }
		public void Play()
		{
			playing = clip;
			if (clip == null) return;
			endTime = Time.time + clip.length;
			Host.Log("music " + clip.name);
		}
		public void Stop() { playing = null; }
		public void PlayOneShot(AudioClip shot) { PlayOneShot(shot, 1); }
		public void PlayOneShot(AudioClip shot, float volumeScale) { if (shot != null) Host.Log("sound " + shot.name); }
	}

	public class Animator : Behaviour
	{
		public readonly HashSet<string> triggers = new HashSet<string>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public float speed = 1;

		public void SetTrigger(string name) { triggers.Add(name); }
		public void ResetTrigger(string name) { triggers.Remove(name); }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public float remainingLifetime;
		}

		readonly List<Particle> particles = new List<Particle>();
		public bool enableEmission = true, isPlaying;
		public float emissionRate = 10, gravityModifier, startSize = 1, startLifetime = 5;
		public Color startColor = Color.white;
		public int maxParticles = 1000;
		public int particleCount { get { return particles.Count; } }

		/// <summary>
		/// Play only sets the flag. The stub never emits, moves or ages particles on its own,
		/// unlike Unity, where a playing system simulates each frame. Only Emit, Clear and
		/// SetParticles change the list.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { isPlaying = false; }
		public void Clear(bool withChildren) { particles.Clear(); }
		public void Emit(int count)
		{
			for (int i = 0; i < count && particles.Count < maxParticles; i++)
				particles.Add(new Particle { position = transform.position, remainingLifetime = startLifetime });
		}
		public int GetParticles(Particle[] into)
		{
			int n = Math.Min(into.Length, particles.Count);
			particles.CopyTo(0, into, 0, n);
			return n;
		}
		public void SetParticles(Particle[] from, int size)
		{
			particles.Clear();
			particles.AddRange(from.Take(size).Where(p => p.remainingLifetime > 0));
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					pixels[(destY + y) * width + destX + x] = from.pixels[((int)source.y + y) * from.width + (int)source.x + x];
		}
		public void Apply() { }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		internal Color[] pixels;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; pixels = new Color[width * height]; }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material() { }
		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] shared = new Material[0];
		bool own;

		public Material sharedMaterial { get { return shared.FirstOrDefault(); } set { sharedMaterials = new[] { value }; } }
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); own = false; } }
		public Material[] materials {
			get {
				if (!own) { shared = shared.Select(m => m == null ? null : new Material(m)).ToArray(); own = true; }
				return (Material[])shared.Clone();
			}
		}
		public Material material {
			get {
				if (shared.Length == 0) sharedMaterial = new Material();
				return materials[0];
			}
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];

		/// <summary>
		/// Does nothing here, unlike Unity, which computes vertex normals; this stub's Mesh keeps
		/// no normals.
		/// </summary>
		public void RecalculateNormals() { }
		public void CombineMeshes(CombineInstance[] combine)
		{
			var v = new List<Vector3>();
			var t = new List<int>();
			var u = new List<Vector2>();
			foreach (var c in combine) {
				int start = v.Count;
				v.AddRange(c.mesh.vertices.Select(p => c.transform.MultiplyPoint(p)));
				t.AddRange(c.mesh.triangles.Select(i => i + start));
				u.AddRange(c.mesh.uv);
			}
			vertices = v.ToArray();
			triangles = t.ToArray();
			uv = u.ToArray();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh;
		public Matrix4x4 transform;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public static class Graphics
	{
		public static int drawCount;
		/// <summary>
		/// Only counts calls and draws nothing, unlike Unity, which queues the mesh for rendering.
		/// </summary>
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { drawCount++; }
	}

	public enum DepthTextureMode { None, Depth, DepthNormals }

	public class Camera : Behaviour
	{
		public DepthTextureMode depthTextureMode;
		public RenderTexture targetTexture;
		public int cullingMask = -1;
		public float orthographicSize = 5;

		/// <summary>
		/// Paints the target black, then paints each enabled renderer in the culling mask as a flat
		/// disc seen from straight above. Each disc is centred on the renderer's position, has a
		/// radius of half its larger x or z scale and takes its shared material colour. Meshes,
		/// lighting and the camera's rotation are ignored, unlike Unity's render. For example, with
		/// orthographicSize 5 and a 100-pixel-wide target, each pixel covers 0.1 world units.
		/// </summary>
		public void Render()
		{
			RenderTexture target = targetTexture;
			if (target == null) return;
			Vector3 c = transform.position;
			float size = orthographicSize, perPixel = 2 * size / target.width;
			for (int i = 0; i < target.pixels.Length; i++) target.pixels[i] = Color.black;
			foreach (var r in FindObjectsOfType<Renderer>()) {
				if (!r.enabled || (cullingMask & (1 << r.gameObject.layer)) == 0) continue;
				Vector3 p = r.transform.position, s = r.transform.lossyScale;
				float radius = Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)) / 2;
				Color colour = r.sharedMaterial == null ? Color.white : r.sharedMaterial.color;
				for (int y = 0; y < target.height; y++) {
					for (int x = 0; x < target.width; x++) {
						float wx = c.x - size + (x + 0.5f) * perPixel, wz = c.z - size + (y + 0.5f) * perPixel;
						if ((wx - p.x) * (wx - p.x) + (wz - p.z) * (wz - p.z) <= radius * radius) target.pixels[y * target.width + x] = colour;
					}
				}
			}
		}
	}
}
