// Stand-in for the Unity engine: GameObject (components, activity, Find, CreatePrimitive).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> all = new List<GameObject>();   // live objects, in creation order
		internal readonly List<Component> components = new List<Component>();    // [0] is the transform
		internal bool keepOnLoad;              // DontDestroyOnLoad
		internal int placeholderDepth = -1;    // >= 0: a blank placeholder (see EngineHost.MarkPlaceholder)
		internal bool active = true;
		internal bool isAsset;                 // a loaded prefab: outside every scene, never active in the hierarchy

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			components.Add(new RectTransform { go = this });   // every transform is a RectTransform
			all.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return !destroyed && active && !isAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { if (value != active) Frame.ChangeActivity(this, () => active = value); }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent: cannot add " + type); return null; }
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in r.types)
					if (components.All(c => !t.IsInstanceOfType(c))) AddComponent(t);
			var comp = (Component)Activator.CreateInstance(type, true);
			comp.go = this;
			components.Add(comp);
			if (placeholderDepth >= 0) Placeholders.Fill(comp, this, placeholderDepth);
			Frame.Added(comp);
			return comp;
		}

		// A placeholder answers for a component it lacks by adding it (its prefab would have held it).
		internal Component GetComponent(Type type)
		{
			var found = components.FirstOrDefault(type.IsInstanceOfType);
			// an abstract engine kind (Graphic, MaskableGraphic ...): the first concrete engine component of that kind
			var add = type.IsAbstract && type.Assembly == typeof(GameObject).Assembly ? type.Assembly.GetTypes().FirstOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract) : type;
			if (found == null && placeholderDepth >= 0 && !destroyed && add != null && !add.IsAbstract && typeof(Component).IsAssignableFrom(add)) found = Placeholders.Joined(this, add) ?? (Placeholders.IsFrame(this) && add.Assembly != typeof(GameObject).Assembly ? null : AddComponent(add));
			return found;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		internal IEnumerable<GameObject> Subtree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var child in transform.children.ToArray())
				foreach (var g in child.gameObject.Subtree(includeInactive)) yield return g;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Subtree(includeInactive).SelectMany(g => g.components).OfType<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren<Component>().Where(type.IsInstanceOfType).ToArray(); }
		public T GetComponentInChildren<T>()
		{
			var found = Subtree(false).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
			if (found != null || placeholderDepth < 0 || destroyed) return found;
			if (typeof(T).IsAbstract || !typeof(Component).IsAssignableFrom(typeof(T))) return GetComponent<T>();
			// a placeholder answers from a new child object: the missing prefab held it below (deactivating it keeps this active)
			var child = new GameObject(typeof(T).Name);
			EngineHost.MarkPlaceholder(child, placeholderDepth + 1);
			child.transform.SetParent(transform, false);
			return child.GetComponent<T>();
		}

		// By name, or by path ("/Canvas" = a root named Canvas, "a/b" = child b of an object a); active objects only.
		public static GameObject Find(string name)
		{
			var parts = name.Split('/');
			var first = parts[0] == "" ? all.Where(g => g.transform.parent == null && g.name == parts[1]) : all.Where(g => g.name == parts[0]);
			var rest = string.Join("/", parts.Skip(parts[0] == "" ? 2 : 1));
			foreach (var g in first.Where(g => g.activeInHierarchy).ToArray())
			{
				var t = rest == "" ? g.transform : g.transform.FindPath(rest, false);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			// in the Awake/Start of a component on a placeholder: a blank child (its missing prefab would have held it)
			var owner = Frame.waking == null || Frame.waking.destroyed ? null : Frame.waking.gameObject;
			if (owner == null || owner.placeholderDepth < 0) return null;
			var child = new GameObject(parts[parts.Length - 1]);
			EngineHost.MarkPlaceholder(child, owner.placeholderDepth + 1);
			child.transform.SetParent(owner.transform, false);
			return child;
		}

		public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }
	}
}
