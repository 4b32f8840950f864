// Stand-in for Unity 4's physics in its plainest working form: colliders by their axis-aligned bounds, triggers and
// collisions sent when bounds start or stop overlapping, Raycast, OverlapSphere, CharacterController and Rigidbody.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Physics.Step moves each non-kinematic rigidbody, then pairs every trigger, body collider or
	/// controller with each overlapping active collider. It compares these pairs with those stored
	/// from the previous step and sends Enter or Exit to both sides. CharacterController.Move first
	/// pushes out of each solid overlap along the shortest axis, then moves one axis at a time.
	/// Raycast keeps the nearest box hit within the layer mask.
	/// </summary>
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Material material;
		internal abstract Vector3 LocalSize { get; }
		internal abstract Vector3 LocalCenter { get; }
		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				Vector3 size = Vector3.Scale(LocalSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(LocalCenter), size);
			}
		}
		public Rigidbody attachedRigidbody {
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		internal bool Active { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			float d;
			if (!Active || !Physics.Intersect(ray, bounds, out d) || d > distance) return false;
			// The hit's normal stays zero here, where Unity fills in the surface normal at the hit
			// point.
			hit = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalSize { get { return size; } }
		internal override Vector3 LocalCenter { get { return center; } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Vector3 LocalSize { get { return Vector3.one * radius * 2; } }
		internal override Vector3 LocalCenter { get { return center; } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); } }
		internal override Vector3 LocalCenter { get { return center; } }
	}

	public class MeshCollider : BoxCollider { }

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>
		/// Move never reads slopeLimit or stepOffset, so it neither climbs steps nor refuses steep
		/// slopes as Unity's controller does.
		/// </summary>
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;
		public bool detectCollisions = true;
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); } }
		internal override Vector3 LocalCenter { get { return center; } }
		public CollisionFlags collisionFlags { get; private set; }
		public bool isGrounded { get { return (collisionFlags & CollisionFlags.Below) != 0; } }
		public Vector3 velocity { get; private set; }

		bool Blocks(Collider other) { return !other.isTrigger && other.gameObject != gameObject && other.Active && !Physics.Ignored(this, other); }

		/// <summary>
		/// Moves by motion, stopping at the faces of solid colliders: x first, then y, then z. A controller that starts
		/// inside a solid collider (put there, as a respawn may put it a little into the ground) is first pushed out of it
		/// the shortest way, as the engine's controller recovers from an overlap, not stopped at a far face of it.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			CollisionFlags flags = CollisionFlags.None;
			foreach (Collider other in Physics.All()) {
				Bounds mine = bounds, b = other.bounds;
				if (!Blocks(other) || !Physics.Overlap(mine, b)) continue;
				Vector3 p = transform.position;
				int least = 0;
				float push = float.MaxValue;
				for (int i = 0; i < 3; i++) {
					float up = b.max[i] - mine.min[i], down = b.min[i] - mine.max[i], d = up < -down ? up : down;
					if (Math.Abs(d) < Math.Abs(push)) { push = d; least = i; }
				}
				p[least] += push;
				transform.position = p;
			}
			for (int axis = 0; axis < 3; axis++) {
				if (motion[axis] == 0f) continue;
				Vector3 step = Vector3.zero;
				step[axis] = motion[axis];
				transform.position += step;
				Bounds mine = bounds;
				foreach (Collider other in Physics.All()) {
					if (!Blocks(other)) continue;
					Bounds b = other.bounds;
					if (!Physics.Overlap(mine, b)) continue;
					Vector3 p = transform.position;
					if (motion[axis] > 0) p[axis] -= mine.max[axis] - b.min[axis];
					else p[axis] += b.max[axis] - mine.min[axis];
					transform.position = p;
					mine = bounds;
					if (axis == 1) flags |= motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
					else flags |= CollisionFlags.Sides;
				}
			}
			collisionFlags = flags;
			velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			return flags;
		}
		/// <summary>
		/// Unlike Unity's SimpleMove, the y of speed is not ignored here.
		/// </summary>
		public bool SimpleMove(Vector3 speed) { Move((speed + Physics.gravity) * Time.deltaTime); return isGrounded; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode) {
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
		}
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			if (isKinematic) return;
			angularVelocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? torque : torque * Time.fixedDeltaTime;
		}
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		internal void Integrate(float dt)
		{
			if (isKinematic || destroyed || !gameObject.activeInHierarchy) return;
			if (useGravity) velocity += Physics.gravity * dt;
			if (drag > 0) velocity *= Math.Max(0f, 1f - drag * dt);
			// Bodies move through other colliders here; unlike Unity, no collision pushes them
			// apart or changes their velocity.
			transform.position += velocity * dt;
			if (!freezeRotation && angularVelocity.sqrMagnitude > 0)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * dt, angularVelocity) * transform.rotation;
		}
	}

	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Vector3 relativeVelocity;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;
		public const int IgnoreRaycastLayer = 1 << 2;
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static List<Collider> All()
		{
			List<Collider> l = new List<Collider>();
			foreach (Object o in Engine.FindAll(typeof(Collider))) { Collider c = (Collider)o; if (c.Active) l.Add(c); }
			return l;
		}

		internal static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			const float e = 1e-4f;
			return amin.x < bmax.x - e && amax.x > bmin.x + e && amin.y < bmax.y - e && amax.y > bmin.y + e && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		internal static bool Intersect(Ray ray, Bounds b, out float distance)
		{
			// Starting tmin at 0 makes a ray that begins inside a box hit it at distance 0, where
			// Unity's raycast does not detect a collider the ray starts inside.
			float tmin = 0f, tmax = float.MaxValue;
			for (int i = 0; i < 3; i++) {
				float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
				if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) { distance = 0; return false; } continue; }
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
				if (tmin > tmax) { distance = 0; return false; }
			}
			distance = tmin;
			return true;
		}

		static bool InMask(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

		public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { return Raycast(ray, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			bool any = false;
			foreach (Collider c in All()) {
				if (!InMask(c, layerMask)) continue;
				RaycastHit h;
				if (c.Raycast(ray, out h, distance) && (!any || h.distance < hit.distance)) { hit = h; any = true; }
			}
			return any;
		}
		public static bool Raycast(Ray ray, float distance) { RaycastHit h; return Raycast(ray, out h, distance); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Raycast(new Ray(origin, direction), out hit, distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hit, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, layerMask); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> l = new List<RaycastHit>();
			foreach (Collider c in All()) { RaycastHit h; if (InMask(c, layerMask) && c.Raycast(ray, out h, distance)) l.Add(h); }
			return l.ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> l = new List<Collider>();
			foreach (Collider c in All()) {
				if (!InMask(c, layerMask)) continue;
				Bounds b = c.bounds;
				Vector3 min = b.min, max = b.max;
				Vector3 nearest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
				if ((nearest - position).sqrMagnitude <= radius * radius) l.Add(c);
			}
			return l.ToArray();
		}

		/// <summary>
		/// Empty in this stub: the pair still collides and still gets contacts, where Unity would
		/// stop the two colliders touching.
		/// </summary>
		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }

		// The layer collision matrix (the editor's project settings): pairs of layers whose colliders pass through each other.
		static readonly bool[,] ignoredLayers = new bool[32, 32];
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { ignoredLayers[layer1, layer2] = ignoredLayers[layer2, layer1] = ignore; }
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredLayers[layer1, layer2]; }
		internal static bool Ignored(Collider a, Collider b) { return ignoredLayers[a.gameObject.layer, b.gameObject.layer]; }

		/// <summary>One physics step: bodies move, then triggers and collisions that began or ended are sent.</summary>
		internal static void Step(float dt)
		{
			foreach (Object o in Engine.FindAll(typeof(Rigidbody))) ((Rigidbody)o).Integrate(dt);
			List<Collider> all = All();
			// Only a trigger or a body (a rigidbody or a character controller) gets contacts, so each pair holds one.
			List<Collider> movers = all.FindAll(c => c.isTrigger || c is CharacterController || c.attachedRigidbody != null);
			List<Bounds> bounds = all.ConvertAll(c => c.bounds);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in movers) {
				Bounds ab = a.bounds;
				for (int j = 0; j < all.Count; j++) {
					Collider b = all[j];
					if (a == b || a.gameObject == b.gameObject || Ignored(a, b) || !Overlap(ab, bounds[j])) continue;
					now.Add(a.id < b.id ? (a, b) : (b, a));
				}
			}
			// Only Enter and Exit are sent; Unity also sends OnTriggerStay and OnCollisionStay
			// each step while a pair keeps touching.
			foreach ((Collider a, Collider b) p in now)
				if (!touching.Contains(p)) Contact(p.a, p.b, "Enter");
			foreach ((Collider a, Collider b) p in new List<(Collider, Collider)>(touching))
				if (!now.Contains(p) && !p.a.destroyed && !p.b.destroyed) Contact(p.a, p.b, "Exit");
			touching.Clear();
			foreach ((Collider, Collider) p in now) touching.Add(p);
		}

		static void Contact(Collider a, Collider b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			Notify(a, b, trigger, phase);
			Notify(b, a, trigger, phase);
		}

		static void Notify(Collider self, Collider other, bool trigger, string phase)
		{
			if (self.destroyed || other.destroyed) return;
			// This Collision has no contact points, and relativeVelocity is only the other body's
			// velocity, where Unity gives the difference of both bodies' velocities.
			object arg = trigger ? (object)other : new Collision { collider = other, relativeVelocity = other.attachedRigidbody == null ? Vector3.zero : other.attachedRigidbody.velocity };
			string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
			Engine.Send(self.gameObject, message, arg);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) Engine.Send(rb.gameObject, message, arg);
		}
	}
}
