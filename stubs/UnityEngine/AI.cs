// Stand-in for the Unity engine: UnityEngine.AI (no nav mesh: a destination gives a straight, complete path; agents do not move).
using System;

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}

	public sealed class NavMeshAgent : Behaviour
	{
		public Vector3 velocity { get; set; }
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public NavMeshPath path { get; private set; } = new NavMeshPath();
		/// <summary>
		/// Always false in this stub; in Unity it is true while a requested path is still being
		/// computed.
		/// </summary>
		public bool pathPending { get { return false; } }
		public NavMeshPathStatus pathStatus { get; private set; } = NavMeshPathStatus.PathInvalid;
		public bool SetDestination(Vector3 target)
		{
			path = new NavMeshPath { corners = new[] { transform.position, target } };
			pathStatus = NavMeshPathStatus.PathComplete;
			return true;
		}
		public void Stop() { velocity = Vector3.zero; }
		public void Resume() { }
		public void ResetPath() { path = new NavMeshPath(); pathStatus = NavMeshPathStatus.PathInvalid; }
	}

	public sealed class NavMeshObstacle : Behaviour
	{
		public Vector3 center { get; set; }
	}
}
