// Part of the engine stand-in: stands in for Unity's physics, plainly: axis-aligned boxes in world space
// (rotation ignored), a character controller that lands on box tops, simple rigidbodies and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Collider : Component
	{
		internal static readonly List<Collider> all = new List<Collider>();
		public bool isTrigger;
		public bool enabled = true;
		public Collider() { all.Add(this); }
		internal virtual void Box(out Vector3 min, out Vector3 max) { min = max = transform.position; }
		internal bool Usable => !destroyed && enabled && go.active;

		// Live colliders overlapping the box, skipping the asking object's own hierarchy.
		internal static IEnumerable<Collider> Overlapping(Vector3 min, Vector3 max, Transform self)
		{
			all.RemoveAll(c => c.destroyed);
			foreach (var c in all.ToArray())
			{
				if (!c.Usable || Under(c.transform, self)) continue;
				c.Box(out var a, out var b);
				if (Overlap(min, max, a, b)) yield return c;
			}
		}
		// Boxes that only touch do not overlap (a controller standing on a top stays out of the box).
		internal static bool Overlap(Vector3 min, Vector3 max, Vector3 a, Vector3 b) =>
			min.x < b.x - 1e-3f && max.x > a.x + 1e-3f && min.y < b.y - 1e-3f && max.y > a.y + 1e-3f && min.z < b.z - 1e-3f && max.z > a.z + 1e-3f;
		static bool Under(Transform t, Transform root) { for (; t != null; t = t.parent) if (t == root) return true; return false; }

		// Unity sends trigger/collision messages to the scripts of both objects.
		internal static void Touch(Collider a, Collider b, bool stay)
		{
			if (a.isTrigger || b.isTrigger)
			{
				Engine.Broadcast(a.go, stay ? "OnTriggerStay" : "OnTriggerEnter", b, true);
				if (!b.destroyed) Engine.Broadcast(b.go, stay ? "OnTriggerStay" : "OnTriggerEnter", a, true);
			}
			else if (!stay)
			{
				Engine.Broadcast(a.go, "OnCollisionEnter", new Collision { gameObject = b.go, rigidbody = b.rigidbody }, true);
				if (!b.destroyed) Engine.Broadcast(b.go, "OnCollisionEnter", new Collision { gameObject = a.go, rigidbody = a.rigidbody }, true);
			}
		}
	}

	// World box = position + center * scale, extents size * scale.
	public class BoxCollider : Collider
	{
		public Vector3 center, size = new Vector3(1, 1, 1);
		internal override void Box(out Vector3 min, out Vector3 max)
		{
			Vector3 s = transform.lossyScale, c = transform.position + new Vector3(center.x * s.x, center.y * s.y, center.z * s.z);
			var h = new Vector3(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2, Math.Abs(size.z * s.z) / 2);
			min = c - h; max = c + h;
		}
	}

	public class CharacterController : Collider
	{
		readonly HashSet<Collider> inside = new HashSet<Collider>();
		public float height = 2, radius = 0.5f, stepOffset = 0.3f;
		public Vector3 center;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }

		internal override void Box(out Vector3 min, out Vector3 max)
		{
			var c = transform.position + center;
			var h = new Vector3(radius, Math.Max(height / 2, radius), radius);
			min = c - h; max = c + h;
		}

		// Moves x/z, then y, stopping at solid (non-trigger) boxes: landing on a top sets isGrounded, a low ledge
		// (up to stepOffset) is stepped onto, a higher one blocks. Triggers entered on the way get OnTriggerEnter.
		public CollisionFlags Move(Vector3 motion)
		{
			var t = transform;
			var start = t.position;
			var flags = CollisionFlags.None;
			Box(out var min0, out var max0);
			var before = Overlapping(min0, max0, t).ToList();
			t.position = start + new Vector3(motion.x, 0, motion.z);
			foreach (var c in Solid())
			{
				Box(out var min, out var max);
				c.Box(out var a, out var b);
				if (before.Contains(c) || !Overlap(min, max, a, b)) continue;
				if (b.y - min.y <= stepOffset) t.position += new Vector3(0, b.y - min.y, 0);
				else
				{
					flags |= CollisionFlags.Sides;
					if (motion.x > 0) t.position -= new Vector3(max.x - a.x, 0, 0);
					else if (motion.x < 0) t.position += new Vector3(b.x - min.x, 0, 0);
				}
			}
			var lift = t.position.y - start.y;
			t.position += new Vector3(0, motion.y, 0);
			foreach (var c in Solid())
			{
				Box(out var min, out var max);
				c.Box(out var a, out var b);
				if (!Overlap(min, max, a, b)) continue;
				// Landing also lifts a controller sunk less than stepOffset into a box back onto its top.
				if (motion.y <= 0 && min0.y + lift >= b.y - stepOffset) { t.position += new Vector3(0, b.y - min.y, 0); flags |= CollisionFlags.Below; }
				else if (motion.y > 0 && max0.y + lift <= a.y + 0.01f) { t.position -= new Vector3(0, max.y - a.y, 0); flags |= CollisionFlags.Above; }
			}
			isGrounded = (flags & CollisionFlags.Below) != 0;
			velocity = Time.deltaTime > 0 ? (t.position - start) * (1f / Time.deltaTime) : Vector3.zero;

			Box(out var min1, out var max1);
			var now = Overlapping(Vector3Min(min0, min1), Vector3Max(max0, max1), t).Where(c => c.isTrigger).ToList();
			foreach (var c in now) Touch(this, c, !inside.Add(c));
			inside.IntersectWith(now);
			return flags;
		}

		IEnumerable<Collider> Solid()
		{
			Box(out var min, out var max);
			return Overlapping(min, max, transform).Where(c => !c.isTrigger).ToList();
		}
		static Vector3 Vector3Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		static Vector3 Vector3Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
	}

	// Integrated once per frame (gravity -9.81 unless kinematic); a new overlap of its object's collider
	// with another collider sends OnCollisionEnter (or OnTriggerEnter when either is a trigger).
	public class Rigidbody : Component
	{
		static readonly List<Rigidbody> all = new List<Rigidbody>();
		readonly HashSet<Collider> touching = new HashSet<Collider>();
		internal Vector3 angularVelocity;
		public Vector3 velocity;
		public bool useGravity = true, isKinematic;
		public float mass = 1;
		public Rigidbody() { all.Add(this); }

		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += mode == ForceMode.VelocityChange ? force : mode == ForceMode.Impulse ? force * (1f / mass)
				: mode == ForceMode.Acceleration ? force * Time.deltaTime : force * (Time.deltaTime / mass);
		}
		public void AddTorque(float x, float y, float z, ForceMode mode) { angularVelocity += new Vector3(x, y, z); }

		internal static void Step(float dt)
		{
			all.RemoveAll(r => r.destroyed);
			foreach (var r in all.ToArray())
			{
				if (r.destroyed || !r.go.active || r.isKinematic) continue;
				if (r.useGravity) r.velocity.y -= 9.81f * dt;
				r.transform.position += r.velocity * dt;
				var own = r.collider;
				if (own == null || !own.Usable) continue;
				own.Box(out var min, out var max);
				var now = Collider.Overlapping(min, max, r.transform).ToList();
				foreach (var c in now) if (r.touching.Add(c)) Collider.Touch(own, c, false);
				r.touching.IntersectWith(now);
			}
		}
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
	}

	public class ControllerColliderHit { }

	public static class Physics
	{
		// Nearest hit on a box collider of an active object; triggers are hit too (Unity 3 default).
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) => Raycast(ray, out hitInfo, distance, ~(1 << 2));   // all but "Ignore Raycast"
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			Collider.all.RemoveAll(c => c.destroyed);
			foreach (var c in Collider.all.ToArray())
			{
				if (!(c is BoxCollider) || !c.Usable || (layerMask & (1 << c.go.layer)) == 0) continue;
				c.Box(out var a, out var b);
				float t0 = 0, t1 = distance;
				if (!Slab(ray.origin.x, ray.direction.x, a.x, b.x, ref t0, ref t1) || !Slab(ray.origin.y, ray.direction.y, a.y, b.y, ref t0, ref t1)
					|| !Slab(ray.origin.z, ray.direction.z, a.z, b.z, ref t0, ref t1) || t0 >= hitInfo.distance) continue;
				hitInfo = new RaycastHit { distance = t0, point = ray.origin + ray.direction * t0, collider = c };
			}
			if (hitInfo.collider == null) hitInfo = new RaycastHit();
			return hitInfo.collider != null;
		}

		static bool Slab(float o, float d, float a, float b, ref float t0, ref float t1)
		{
			if (Math.Abs(d) < 1e-9f) return o >= a && o <= b;
			float u = (a - o) / d, v = (b - o) / d;
			t0 = Math.Max(t0, Math.Min(u, v)); t1 = Math.Min(t1, Math.Max(u, v));
			return t0 <= t1;
		}
	}
}
