// Stand-in for the Unity engine: colliders, Rigidbody2D, Ray, RaycastHit, Physics (no physics world: rays hit nothing).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
	}

	public sealed class SphereCollider : Collider { }
	public sealed class MeshCollider : Collider { }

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
	}
}
