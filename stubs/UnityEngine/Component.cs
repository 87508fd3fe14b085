// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (life cycle driven by EngineHost, coroutines, Invoke).
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return go.GetComponentsInChildren<Component>().Where(type.IsInstanceOfType).ToArray(); }
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy)
					foreach (var c in t.gameObject.components) if (c is T found) return found;
			return default(T);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (value != _enabled) { _enabled = value; (this as MonoBehaviour)?.EnabledChanged(); } }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		internal void EnabledChanged()
		{
			if (awoken && gameObject.activeInHierarchy) Frame.Call(this, enabled ? "OnEnable" : "OnDisable");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Frame.coroutines.Add(co);
			co.Resume();
			return co;
		}
		/// <summary>
		/// A name with no matching parameterless method throws a NullReferenceException in this
		/// stub, where Unity logs an error instead.
		/// </summary>
		public Coroutine StartCoroutine(string methodName)
		{
			var m = Frame.FindMethod(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
		public void StopCoroutine(IEnumerator routine) { foreach (var co in Frame.coroutines.Where(c => c.owner == this && c.root == routine)) co.Stop(); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines() { foreach (var co in Frame.coroutines.Where(c => c.owner == this)) co.Stop(); }

		// Invoke calls a method of this object by name after 'time' seconds (scaled time).
		public void Invoke(string methodName, float time) { Frame.invokes.Add(Tuple.Create(this, methodName, Time.time + time)); }
		public bool IsInvoking(string methodName) { return Frame.invokes.Any(i => i.Item1 == this && i.Item2 == methodName); }
		public void CancelInvoke(string methodName) { Frame.invokes.RemoveAll(i => i.Item1 == this && i.Item2 == methodName); }
	}
}
