// Stands in for the Unity engine's physics (UnityEngine), written for this project: sphere, box and character
// controller shapes, trigger messages between overlapping colliders, line, sphere-cast and sphere queries, and a
// character controller that solid colliders stop.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		static int count;
		internal readonly int id = ++count;
		public bool enabled = true;
		public bool isTrigger;

		internal virtual Vector3 WorldCenter { get { return transform.position; } }
		internal virtual float WorldRadius { get { return 0; } }
		internal float MaxScale { get { Vector3 s = transform.lossyScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }

		// Whether p lies inside the shape grown by r
		internal virtual bool Contains(Vector3 p, float r)
		{
			return (p - WorldCenter).magnitude < WorldRadius + r;
		}

		internal virtual bool Ray(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
		{
			Vector3 c = WorldCenter, m = origin - c;
			float r = WorldRadius + inflate, b = Vector3.Dot(m, dir), q = Vector3.Dot(m, m) - r * r;
			distance = 0;
			normal = Vector3.zero;
			float disc = b * b - q;
			if (disc < 0) return false;
			distance = -b - Mathf.Sqrt(disc);
			if (distance < 0) return false;
			normal = (origin + dir * distance - c).normalized;
			return true;
		}

		// How far a sphere at p of radius r must move to just touch this shape, or zero when it does not overlap it
		internal virtual Vector3 PushOut(Vector3 p, float r)
		{
			Vector3 d = p - WorldCenter;
			float depth = WorldRadius + r - d.magnitude;
			return depth > 0 ? (d == Vector3.zero ? Vector3.right : d.normalized) * depth : Vector3.zero;
		}

		// Sphere with sphere, sphere with box; box with box as box with the other's bounding sphere
		internal bool Overlaps(Collider other) { return this is BoxCollider ? Contains(other.WorldCenter, other.WorldRadius) : other.Contains(WorldCenter, WorldRadius); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal override float WorldRadius { get { return radius * MaxScale; } }
	}

	/// <summary>
	/// Treated as a sphere whose radius is multiplied by the largest absolute scale axis, with no
	/// height, unlike Unity's capsule-shaped controller. Move returns nothing here, where Unity
	/// returns CollisionFlags. It pushes the controller out of each solid collider in turn.
	/// </summary>
	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal override float WorldRadius { get { return radius * MaxScale; } }

		// Moves, then stands clear of every enabled solid Sphere or Box collider of another object on a colliding layer
		public void Move(Vector3 motion)
		{
			if (!enabled) return;
			transform.position += motion;
			foreach (var c in Host.colliders) {
				if (!c.enabled || c.isTrigger || c is CharacterController || c.gameObject == gameObject || Physics.Ignored(gameObject.layer, c.gameObject.layer)) continue;
				transform.position += c.PushOut(WorldCenter, WorldRadius);
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		Vector3 Half { get { Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
		internal override float WorldRadius { get { return Half.magnitude; } }
		Vector3 Local(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - WorldCenter); }
		Vector3 Closest(Vector3 l) { Vector3 h = Half; return new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z)); }

		internal override bool Contains(Vector3 p, float r)
		{
			Vector3 l = Local(p), closest = Closest(l);
			return (l - closest).magnitude < r || r == 0 && l == closest;
		}

		internal override Vector3 PushOut(Vector3 p, float r)
		{
			Vector3 l = Local(p), h = Half, d = l - Closest(l);
			if (d != Vector3.zero) return d.magnitude < r ? transform.rotation * (d.normalized * (r - d.magnitude)) : Vector3.zero;
			// the centre is inside: out through the nearest face
			Vector3 gap = h - new Vector3(Mathf.Abs(l.x), Mathf.Abs(l.y), Mathf.Abs(l.z)) + Vector3.one * r;
			Vector3 push = gap.x <= gap.y && gap.x <= gap.z ? new Vector3(Mathf.Sign(l.x) * gap.x, 0, 0) : gap.y <= gap.z ? new Vector3(0, Mathf.Sign(l.y) * gap.y, 0) : new Vector3(0, 0, Mathf.Sign(l.z) * gap.z);
			return transform.rotation * push;
		}

		internal override bool Ray(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
		{
			Vector3 o = Local(origin), d = Quaternion.Inverse(transform.rotation) * dir, h = Half + Vector3.one * inflate;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			int axis = 0;
			distance = 0;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++) {
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z, hi = i == 0 ? h.x : i == 1 ? h.y : h.z;
				if (Mathf.Abs(di) < 1e-8f) {
					if (oi < -hi || oi > hi) return false;
					continue;
				}
				float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > near) { near = t1; axis = i; }
				far = Mathf.Min(far, t2);
				if (near > far) return false;
			}
			if (near < 0) return false;
			distance = near;
			float side = -Mathf.Sign(axis == 0 ? d.x : axis == 1 ? d.y : d.z);
			normal = transform.rotation * (axis == 0 ? new Vector3(side, 0, 0) : axis == 1 ? new Vector3(0, side, 0) : new Vector3(0, 0, side));
			return true;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		public static int NameToLayer(string name) { return System.Array.IndexOf(Host.layers, name); }
		public static int GetMask(params string[] names)
		{
			int mask = 0;
			foreach (string n in names) if (NameToLayer(n) >= 0) mask |= 1 << NameToLayer(n);
			return mask;
		}
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

		// The project's layer collision settings: a controller passes through a collider on a layer ignored with its own
		public static void IgnoreLayerCollision(int layer1, int layer2) { ignoredLayers.Add(LayerPair(layer1, layer2)); }
		internal static bool Ignored(int layer1, int layer2) { return ignoredLayers.Contains(LayerPair(layer1, layer2)); }
		static (int, int) LayerPair(int a, int b) { return (System.Math.Min(a, b), System.Math.Max(a, b)); }

		internal static void Reset() { contacts.Clear(); }

		static Collider[] Active() { return Host.colliders.Where(c => c.enabled).ToArray(); }

		static Collider[] InMask(int mask) { return Host.colliders.Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0).ToArray(); }

		/// <summary>
		/// Sends trigger messages for every enabled overlapping pair, whether or not either
		/// collider is a trigger and with no Rigidbody needed. Unity sends them only when one
		/// collider is a trigger and a Rigidbody is involved. Layers passed to IgnoreLayerCollision
		/// still meet here, and pairs on one object or where one is a child of the other are
		/// skipped.
		/// </summary>
		internal static void Step()
		{
			var all = Active();
			var centers = all.Select(c => c.WorldCenter).ToArray();
			var radii = all.Select(c => c.WorldRadius).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++) {
				for (int j = i + 1; j < all.Length; j++) {
					Collider a = all[i], b = all[j];
					if ((centers[i] - centers[j]).sqrMagnitude > (radii[i] + radii[j]) * (radii[i] + radii[j])) continue;
					if (a.gameObject == b.gameObject || a.transform.IsChildOf(b.transform) || b.transform.IsChildOf(a.transform) || !a.Overlaps(b)) continue;
					now.Add(a.id < b.id ? (a, b) : (b, a));
				}
			}
			foreach (var pair in now) Send(pair, contacts.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var pair in contacts) if (!now.Contains(pair)) Send(pair, "OnTriggerExit");
			contacts = now;
		}

		static void Send((Collider, Collider) pair, string message)
		{
			// a contact whose collider was switched off by another contact's message of this step sends no more, but its exit
			if (message != "OnTriggerExit" && !(pair.Item1.enabled && pair.Item2.enabled)) return;
			foreach (var (self, other) in new[] { pair, (pair.Item2, pair.Item1) })
				foreach (var c in self.gameObject.components.ToArray()) if (c is MonoBehaviour && !self.Dead) Host.Message(c, message, other);
		}

		static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (var c in InMask(layerMask)) {
				if (c.Contains(origin, radius)) continue;
				if (!c.Ray(origin, dir, radius, out float d, out Vector3 n) || d > best) continue;
				best = d;
				found = true;
				hit = new RaycastHit { point = origin + dir * d - n * radius, normal = n, distance = d, collider = c };
			}
			return found;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return Linecast(start, end, out RaycastHit hit, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			return Cast(start, 0, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
		}
		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			return InMask(layerMask).Any(c => c.Contains(position, radius));
		}
	}
}
