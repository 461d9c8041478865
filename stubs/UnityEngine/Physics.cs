// Stand-in for UnityEngine's physics (Unity cannot be had here): Rigidbody, box and sphere colliders,
// collision and trigger messages and ray casts, written from what the game's scripts call, not from
// Unity's source. Just enough for a kicked ball to fly, bounce, roll to a stop and touch pickups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse }

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public bool isKinematic;
		Vector3 _velocity, _angularVelocity; // not serialized, so a copy starts at rest
		public Vector3 velocity { get => _velocity; set => _velocity = value; }
		public Vector3 angularVelocity { get => _angularVelocity; set => _angularVelocity = value; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => velocity += Change(force, mode);
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => angularVelocity += Change(torque, mode);

		// Force acts for one fixed step; the inertia tensor is taken as 1.
		Vector3 Change(Vector3 f, ForceMode mode)
		{
			if (isKinematic) return Vector3.zero;
			switch (mode)
			{
				case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
				default: return f / mass; // Impulse
			}
		}
	}

	public class PhysicMaterial : Object
	{
		public float bounciness;
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;
		PhysicMaterial _material;

		/// <summary>This collider's own copy of its material, made on first use.</summary>
		public PhysicMaterial material
		{
			get
			{
				if (_material == null)
				{
					_material = new PhysicMaterial();
					if (sharedMaterial != null)
					{
						_material.name = sharedMaterial.name + " (Instance)";
						_material.bounciness = sharedMaterial.bounciness;
					}
					sharedMaterial = _material;
				}
				return _material;
			}
		}

		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

		/// <summary>World-space axis-aligned bounds.</summary>
		public abstract Bounds bounds { get; }

		internal float Bounciness => sharedMaterial != null ? sharedMaterial.bounciness : 0f;
		internal abstract bool Raycast(Vector3 origin, Vector3 dir, out float distance);

		internal static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
		internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal Vector3 WorldCenter => transform.position;
		internal float WorldRadius => radius * MaxAbs(transform.lossyScale);
		public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2 * WorldRadius));

		internal override bool Raycast(Vector3 o, Vector3 d, out float t)
		{
			Vector3 c = WorldCenter, oc = o - c;
			float r = WorldRadius, b = Vector3.Dot(oc, d), k = oc.sqrMagnitude - r * r, disc = b * b - k;
			t = -b - (float)Math.Sqrt(Math.Max(disc, 0));
			return k > 0 && disc >= 0 && t >= 0;
		}
	}

	/// <summary>A box placed by its transform; rotated boxes are treated as their world axis-aligned bounds.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				var t = transform;
				var e = Abs(Vector3.Scale(size * 0.5f, t.lossyScale));
				var q = t.rotation;
				var w = Abs(q * Vector3.right) * e.x + Abs(q * Vector3.up) * e.y + Abs(q * Vector3.forward) * e.z;
				return new Bounds(t.TransformPoint(center), w * 2f);
			}
		}

		internal override bool Raycast(Vector3 o, Vector3 d, out float t)
		{
			var b = bounds;
			Vector3 min = b.min, max = b.max;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float oi = Get(o, i), di = Get(d, i), lo = Get(min, i), hi = Get(max, i);
				if (Math.Abs(di) < 1e-9f)
				{
					if (oi < lo || oi > hi) { t = 0; return false; }
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) (t1, t2) = (t2, t1);
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
			}
			t = tmin;
			return tmin <= tmax && tmin >= 0; // false when missed, behind, or starting inside
		}

		internal static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
		internal static Vector3 Set(Vector3 v, int i, float f) { if (i == 0) v.x = f; else if (i == 1) v.y = f; else v.z = f; return v; }
	}

	/// <summary>The other side of a contact.</summary>
	public class Collision
	{
		public Collider collider { get; }
		public GameObject gameObject { get { var body = collider.attachedRigidbody; return body != null ? body.gameObject : collider.gameObject; } }
		public Transform transform => gameObject.transform;

		internal Collision(Collider other) { collider = other; }
	}

	public struct RaycastHit
	{
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		static readonly Vector3 DefaultGravity = new Vector3(0, -9.81f, 0);
		public static Vector3 gravity = DefaultGravity;

		const float ContactTolerance = 0.01f; // a pair this close still counts as touching
		const float BounceThreshold = 2f;     // slower approach speeds do not bounce

		static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

		/// <summary>Drops the contact state (the host's Clear calls it) and restores gravity.</summary>
		internal static void Reset()
		{
			_touching = new HashSet<(Collider, Collider)>();
			gravity = DefaultGravity;
		}

		static List<Collider> LiveColliders() =>
			GameObject.All.Where(g => g && g.activeInHierarchy)
				.SelectMany(g => g.GetComponents<Collider>()).Where(c => c).ToList();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			var hits = RaycastAll(origin, direction, maxDistance);
			hitInfo = hits.Length > 0 ? hits[0] : default;
			return hits.Length > 0;
		}

		/// <summary>Every collider the ray enters within maxDistance, nearest first; triggers included.</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity)
		{
			var d = direction.normalized;
			var hits = new List<RaycastHit>();
			if (d.sqrMagnitude == 0) return hits.ToArray();
			foreach (var c in LiveColliders())
				if (c.Raycast(origin, d, out float t) && t <= maxDistance)
					hits.Add(new RaycastHit { distance = t, collider = c });
			return hits.OrderBy(h => h.distance).ToArray();
		}

		/// <summary>One fixed step (the host calls it after each FixedUpdate): gravity, drag, motion, contacts.</summary>
		internal static void Simulate(float dt)
		{
			var colliders = LiveColliders();
			var owner = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
			var bodies = GameObject.All.Where(g => g && g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>())
				.Where(b => b && !b.isKinematic).ToList();
			var now = new HashSet<(Collider, Collider)>();
			var messages = new List<Action>();

			foreach (var body in bodies)
			{
				body.velocity += gravity * dt;
				body.velocity *= Math.Max(0f, 1f - body.drag * dt);
				var w = body.angularVelocity;

				var t = body.transform;
				if (w.sqrMagnitude > 0) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;

				var own = colliders.OfType<SphereCollider>().Where(c => owner[c] == body).ToList();
				float extent = own.Count > 0 ? own.Min(c => c.WorldRadius) : 0f;
				int steps = extent > 0 ? (int)Math.Min(64, Math.Ceiling(body.velocity.magnitude * dt / (0.5f * extent))) : 1;
				steps = Math.Max(1, steps);

				for (int s = 0; s < steps; s++)
				{
					t.position += body.velocity * (dt / steps);
					foreach (var a in own)
						foreach (var b in colliders)
						{
							if (owner[b] == body || !Contact(a, b, out Vector3 normal, out float gap)) continue;
							bool was = Touching(_touching, a, b) || Touching(now, a, b);
							if (gap < 0 || (gap < ContactTolerance && was)) now.Add((a, b));
							if (gap >= 0) continue;

							bool trigger = a.isTrigger || b.isTrigger;
							if (!trigger)
							{
								t.position += normal * -gap;
								float vn = Vector3.Dot(body.velocity, normal);
								if (vn < 0)
									body.velocity -= normal * (vn * (1f + (-vn >= BounceThreshold ? a.Bounciness : 0f)));
							}
							if (was) continue;
							Collider ca = a, cb = b;
							if (trigger)
								messages.Add(() => { Send(ca, owner[ca], "OnTriggerEnter", cb); Send(cb, owner[cb], "OnTriggerEnter", ca); });
							else
								messages.Add(() => { Send(ca, owner[ca], "OnCollisionEnter", new Collision(cb)); Send(cb, owner[cb], "OnCollisionEnter", new Collision(ca)); });
						}
				}
			}

			_touching = now;
			foreach (var m in messages) m();
		}

		static bool Touching(HashSet<(Collider, Collider)> set, Collider a, Collider b) => set.Contains((a, b)) || set.Contains((b, a));

		// To the collider's object and to its rigidbody's object, once each.
		static void Send(Collider c, Rigidbody body, string message, object arg)
		{
			if (!c) return;
			c.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			if (body && body.gameObject != c.gameObject)
				body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Separation of the moving sphere a from b (negative when overlapping) and the normal that pushes a out of b.</summary>
		static bool Contact(SphereCollider a, Collider b, out Vector3 normal, out float gap)
		{
			normal = Vector3.up;
			gap = 0;
			if (b is SphereCollider sb)
			{
				var d = a.WorldCenter - sb.WorldCenter;
				float dist = d.magnitude;
				gap = dist - a.WorldRadius - sb.WorldRadius;
				if (dist > 1e-6f) normal = d / dist;
				return true;
			}
			return b is BoxCollider bb && SphereBox(a, bb, out normal, out gap);
		}

		static bool SphereBox(SphereCollider s, BoxCollider box, out Vector3 normal, out float gap)
		{
			var b = box.bounds;
			Vector3 c = s.WorldCenter, min = b.min, max = b.max;
			float r = s.WorldRadius;
			var p = Vector3.Max(min, Vector3.Min(max, c));
			var d = c - p;
			float dist = d.magnitude;
			if (dist > 1e-6f)
			{
				normal = d / dist;
				gap = dist - r;
				return true;
			}
			// Centre inside the box: leave through the nearest face.
			float best = float.PositiveInfinity;
			normal = Vector3.up;
			for (int i = 0; i < 3; i++)
			{
				float toMin = BoxCollider.Get(c, i) - BoxCollider.Get(min, i), toMax = BoxCollider.Get(max, i) - BoxCollider.Get(c, i);
				if (toMin < best) { best = toMin; normal = BoxCollider.Set(Vector3.zero, i, -1); }
				if (toMax < best) { best = toMax; normal = BoxCollider.Set(Vector3.zero, i, 1); }
			}
			gap = -(best + r);
			return true;
		}
	}
}
