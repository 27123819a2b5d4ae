// Stand-in for the game engine's API: plain physics. Rigidbodies fall and are pushed, resting on
// the terrain; colliders are boxes along the axes; overlaps report triggers and collisions; rays
// hit collider bounds. There is no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	[Flags]
	public enum CollisionFlags { None = 0, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }

	public class Rigidbody : Component
	{
		public float mass = 1;
		public Vector3 velocity;
		public bool useGravity = true, isKinematic;
		[NonSerialized] Vector3 force, impulse;

		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
		public void AddForce(Vector3 force, ForceMode mode)
		{
			// This stub treats Acceleration and VelocityChange like Force, so they are divided by
			// mass and scaled by the step; in Unity they ignore mass, and VelocityChange alters
			// the velocity at once.
			if (mode == ForceMode.Impulse) impulse += force;
			else this.force += force;
		}

		public Vector3 worldCenterOfMass => collider ? collider.bounds.center : transform.position;

		internal void Step(float dt)
		{
			Vector3 gravity = useGravity ? Physics.gravity : Vector3.zero;
			if (!isKinematic) velocity += impulse / mass + (force / mass + gravity) * dt;
			force = impulse = Vector3.zero;
			if (isKinematic) return;
			transform.position += velocity * dt;
			var terrain = Terrain.activeTerrain;
			if (!terrain) return;
			float bottom = collider ? collider.bounds.min.y : transform.position.y;
			float ground = terrain.SampleHeight(transform.position);
			if (bottom < ground)
			{
				transform.position += Vector3.up * (ground - bottom);
				if (velocity.y < 0) velocity.y = 0;
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		protected Vector3 Scale
		{
			get
			{
				Vector3 s = Vector3.one;
				for (var t = transform; t != null; t = t.parent)
					s = new Vector3(s.x * Mathf.Abs(t.localScale.x), s.y * Mathf.Abs(t.localScale.y), s.z * Mathf.Abs(t.localScale.z));
				return s;
			}
		}
		/// <summary>A body moved by its transform (kinematic, or a character controller) has none.</summary>
		internal Vector3 Velocity => rigidbody && !rigidbody.isKinematic ? rigidbody.velocity : Vector3.zero;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Scale;
				return new Bounds(transform.TransformPoint(center), new Vector3(size.x * s.x, size.y * s.y, size.z * s.z));
			}
		}
	}

	/// <summary>Moves its transform and stops on the terrain.</summary>
	public class CharacterController : Collider
	{
		public float height = 2, radius = 0.5f;
		public Vector3 center = new Vector3(0, 1, 0);
		public override Bounds bounds => new Bounds(transform.position + center, new Vector3(radius * 2, height, radius * 2));

		/// <summary>
		/// This stub only checks the terrain and never reports CollidedSides or CollidedAbove;
		/// Unity's Move also slides the controller along other colliders.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 target = transform.position + motion;
			var flags = CollisionFlags.None;
			var terrain = Terrain.activeTerrain;
			if (terrain)
			{
				float bottom = target.y + center.y - height / 2;
				float ground = terrain.SampleHeight(target);
				if (bottom <= ground + 0.001f)
				{
					target.y += ground - bottom;
					flags |= CollisionFlags.CollidedBelow;
				}
			}
			transform.position = target;
			return flags;
		}
	}

	public class Collision
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public Collider collider;
		public Vector3 relativeVelocity;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform => collider ? collider.transform : null;
		public Rigidbody rigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
					if (t.gameObject.rigidbody) return t.gameObject.rigidbody;
				return null;
			}
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset() => touching = new HashSet<(Collider, Collider)>();

		static IEnumerable<Collider> Colliders() =>
			Scene.objects.Where(g => g.active).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();

		static bool Moves(Collider c) => c is CharacterController || c.rigidbody;

		/// <summary>One fixed step: move the rigidbodies, then report trigger and collision contacts.</summary>
		internal static void Step()
		{
			foreach (var body in Scene.objects.Where(g => g.active).SelectMany(g => g.components.OfType<Rigidbody>()).ToList())
				if (body) body.Step(Time.deltaTime);
			var colliders = Colliders().ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (a.transform.root == b.transform.root || !(Moves(a) || Moves(b)) || !a.bounds.Intersects(b.bounds)) continue;
					now.Add((a, b));
					bool trigger = a.isTrigger || b.isTrigger, entered = !touching.Contains((a, b));
					if (trigger) Contact(a, b, entered ? "OnTriggerEnter" : "OnTriggerStay");
					else if (entered) Collide(a, b);
				}
			foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
				if ((a.isTrigger || b.isTrigger) && a && b) Contact(a, b, "OnTriggerExit");
			touching = now;
		}

		static void Contact(Collider a, Collider b, string message)
		{
			a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
			if (a && b) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
		}

		static void Collide(Collider a, Collider b)
		{
			a.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = b.gameObject, collider = b, relativeVelocity = a.Velocity - b.Velocity }, SendMessageOptions.DontRequireReceiver);
			if (a && b)
				b.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = a.gameObject, collider = a, relativeVelocity = b.Velocity - a.Velocity }, SendMessageOptions.DontRequireReceiver);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			foreach (var c in Colliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.IntersectRay(ray, out float d) && d <= distance && d < hitInfo.distance)
					hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
			return hitInfo.collider != null;
		}
	}
}
