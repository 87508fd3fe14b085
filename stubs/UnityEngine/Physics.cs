// Stand-in for the Unity engine: colliders, Rigidbody, Rigidbody2D, Ray, RaycastHit, Physics (rays hit nothing; box colliders
// send trigger messages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public sealed class BoxCollider : Collider
	{
		public BoxCollider() { Physics.boxes.Add(this); }
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public sealed class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
	}

	public sealed class SphereCollider : Collider { }
	public sealed class MeshCollider : Collider { }
	public sealed class CapsuleCollider : Collider { }

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		// ForceMode2D.Force on a body of mass 1 over one fixed step (0.02 s)
		public void AddForce(Vector2 force) { velocity += force * 0.02f; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Transform transform { get; internal set; }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		internal static readonly List<BoxCollider> boxes = new List<BoxCollider>();
		internal static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

		// The physics step: OnTriggerEnter/OnTriggerExit(other) to both objects of a pair of box colliders whose boxes (position
		// and center, scale times size) begin or cease to overlap. As in the engine a pair gets them when one of the two is a
		// trigger and one has a Rigidbody (on its object or above), both enabled on active objects of two bodies; a pair that
		// ends because one is disabled or destroyed gets no exit.
		internal static void Step()
		{
			boxes.RemoveAll(b => b.destroyed);
			var live = boxes.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();
			var now = new HashSet<(BoxCollider, BoxCollider)>();
			for (var i = 0; i < live.Count; i++)
				for (var j = i + 1; j < live.Count; j++)
					if (Pair(live[i], live[j]) && Overlap(live[i], live[j])) now.Add((live[i], live[j]));
			var was = touching;
			touching = now;
			foreach (var p in was.Where(p => !now.Contains(p) && live.Contains(p.Item1) && live.Contains(p.Item2))) Send(p, "OnTriggerExit");
			foreach (var p in now.Where(p => !was.Contains(p))) Send(p, "OnTriggerEnter");
		}

		static bool Pair(BoxCollider a, BoxCollider b)
		{
			var body = a.GetComponentInParent<Rigidbody>();
			return (a.isTrigger || b.isTrigger) && (body != null || b.GetComponentInParent<Rigidbody>() != null) && body != b.GetComponentInParent<Rigidbody>();
		}

		static bool Overlap(BoxCollider a, BoxCollider b)
		{
			float[] p = Box(a), q = Box(b);
			for (var i = 0; i < 3; i++) if (Math.Abs(p[i] - q[i]) >= p[i + 3] + q[i + 3]) return false;
			return true;
		}

		// the box's center x, y, z and its half sizes
		static float[] Box(BoxCollider c)
		{
			// Rotation is ignored and only the object's own localScale counts, while Unity's box
			// colliders turn with the object and take the scale of its parents.
			Vector3 at = c.transform.position, s = c.transform.localScale;
			return new[] { at.x + c.center.x * s.x, at.y + c.center.y * s.y, at.z + c.center.z * s.z,
				Math.Abs(c.size.x * s.x) / 2, Math.Abs(c.size.y * s.y) / 2, Math.Abs(c.size.z * s.z) / 2 };
		}

		static void Send((BoxCollider, BoxCollider) pair, string message)
		{
			foreach (var (to, other) in new[] { pair, (pair.Item2, pair.Item1) })
				foreach (var b in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
				{
					MethodInfo m = null;
					for (var t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
						m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { typeof(Collider) }, null);
					try { m?.Invoke(b, new object[] { other }); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
				}
		}
	}
}
