// Stand-in for the Unity engine: serialized fields, blank placeholders for prefab data the machine lacks, and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Placeholders
	{
		const int MaxDepth = 5;
		const int Table = 10;
		internal static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Type[] core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };
		static readonly object Keep = new object();

		// a field's blank frame (and its copies) is no prefab part: it answers for engine components only
		internal static bool IsFrame(GameObject go) { return go.transform.children.Count == 1 && go.name == go.transform.children[0].name + "Frame"; }

		// blanks made for serialized fields of a game component type
		internal static readonly List<Component> fieldBlanks = new List<Component>();

		// A field's blank that asks for a game component it lacks while another field's blank of that type sits in the same
		// scene root: in the prefab both are one object (a component that finds its partner by GetComponent), so that blank joins it.
		internal static Component Joined(GameObject go, Type t)
		{
			if (t.Assembly == engine || go.transform.Root.gameObject.keepOnLoad || !fieldBlanks.Any(b => b.gameObject == go)) return null;
			var c = fieldBlanks.FirstOrDefault(b => !b.destroyed && t.IsInstanceOfType(b) && b.gameObject != go && b.transform.Root == go.transform.Root);
			if (c == null) return null;
			fieldBlanks.Remove(c);
			c.go.components.Remove(c);
			c.go = go;
			go.components.Add(c);
			if (c is MonoBehaviour m && !m.awoken && go.activeInHierarchy) Frame.Wake(m);
			return c;
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		// The types Unity serializes.
		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			return t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (var t = type; t != null && t != typeof(object) && !core.Contains(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		// Serialized: public (not readonly, not [NonSerialized]) or [SerializeField], of a type Unity serializes.
		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic && !f.IsInitOnly || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType);
		}

		// A blank instance of an engine or [Serializable] type (its constructor with the fewest arguments, given defaults).
		internal static object Blank(Type t)
		{
			try
			{
				var ctor = t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length).FirstOrDefault();
				if (ctor != null) return ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
			}
			catch (Exception) { }
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// Each null serialized field gets a blank: an engine type a blank instance, a component a new child object carrying it,
		// a [Serializable] class a new instance, an array of objects a table of blanks, another array or a list
		// an empty one, a string "" (a few levels deep at most); a number below its [Range] the range's minimum.
		// With no host (a plain object read by JsonUtility) only classes, arrays, lists and strings: Unity leaves none null.
		internal static void Fill(object target, GameObject host, int depth)
		{
			foreach (var f in Fields(target.GetType()).Where(IsSerialized))
			{
				// a number with a [Range] lies within it in the prefab: below the range it gets the minimum
				if (f.GetCustomAttribute(typeof(RangeAttribute)) is RangeAttribute r && Convert.ToSingle(f.GetValue(target)) < r.min)
					f.SetValue(target, Convert.ChangeType(r.min, f.FieldType));
				// an array the class sizes itself (new GameObject[5]): each empty slot held an object in the prefab
				if (f.GetValue(target) is Array slots && host != null && (slots.GetType().GetElementType() == typeof(GameObject) || typeof(Component).IsAssignableFrom(slots.GetType().GetElementType())))
					for (int i = 0; i < slots.Length; i++) if (slots.GetValue(i) == null) slots.SetValue(BlankFor(slots.GetType().GetElementType(), f.Name, host, depth), i);
				if (f.GetValue(target) != null) continue;
				var v = BlankFor(f.FieldType, f.Name, host, depth);
				if (v != null) f.SetValue(target, v);
			}
		}

		static object BlankFor(Type t, string name, GameObject host, int depth, bool element = false)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray)
			{
				// an array of objects (GameObjects, components, art) is a table the code indexes by small numbers (slots, days,
				// ranks, digits): Table blanks (objects that carry components while the depth allows)
				var e = t.GetElementType();
				var scene = e == typeof(GameObject) || typeof(Component).IsAssignableFrom(e);
				var table = host != null && typeof(Object).IsAssignableFrom(e) && !e.IsAbstract && (!scene || depth < MaxDepth);
				var a = Array.CreateInstance(e, table ? Table : 0);
				for (int i = 0; i < a.Length; i++) a.SetValue(BlankFor(e, name, host, depth, true), i);
				return a;
			}
			if (IsList(t))
			{
				// a serialized list holds what an array of its elements would
				var list = (IList)Activator.CreateInstance(t);
				foreach (var e in (Array)BlankFor(t.GetGenericArguments()[0].MakeArrayType(), name, host, depth)) list.Add(e);
				return list;
			}
			if (t.IsAbstract || host == null && typeof(Object).IsAssignableFrom(t)) return null;
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				// Unity puts no generic class on an object: a field of a game's generic component type held its one concrete subclass
				if (t.IsGenericType && t.Assembly != engine && t.Assembly.GetTypes().Where(s => !s.IsAbstract && !s.IsGenericType && t.IsAssignableFrom(s)).ToArray() is var subs && subs.Length == 1) t = subs[0];
				// one scene's components refer to each other: a field of a game component type takes the blank of that type
				// already in the same scene root (not in the objects kept across loads)
				var root = host.transform.Root.gameObject;
				if (t != typeof(GameObject) && t.Assembly != engine && !root.keepOnLoad && !element)
				{
					var same = root.Subtree(true).Where(g => g.placeholderDepth >= 0).SelectMany(g => g.components).FirstOrDefault(t.IsInstanceOfType);
					if (same != null) return same;
				}
				if (depth >= MaxDepth) return null;
				// in a plain frame of its own: a prefab's element sits in a frame, so code that toggles an element's parent
				// (a label's lock frame) toggles that frame, not the host; the frame carries nothing
				var frame = new GameObject(name + "Frame");
				frame.transform.SetParent(host.transform, false);
				var child = new GameObject(name);
				EngineHost.MarkPlaceholder(child, depth + 1);
				child.transform.SetParent(frame.transform, false);
				if (t == typeof(GameObject)) return child;
				var blank = child.GetComponent(t);
				fieldBlanks.Add(blank);
				return blank;
			}
			// a loaded asset's media (its clip, sprite, texture) bear the asset's name
			if (typeof(Object).IsAssignableFrom(t)) { var o = (Object)Blank(t); o.name = host.isAsset ? host.name : name; return o; }
			if (depth >= MaxDepth || t.IsValueType) return null;
			var instance = Blank(t);
			Fill(instance, host, depth + 1);
			return instance;
		}

		// Instantiate: copies a GameObject with its components and children; references into the copied hierarchy are remapped.
		internal static Object Instantiate(Object original, Transform parent, bool worldSpace)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var clone = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				clone.name = original.name + "(Clone)";
				return clone;
			}
			// a blank placeholder that the code instantiates is a prefab: it leaves the scene (an asset), so that clearing
			// its host's children (a list the copies go into) keeps it
			if (source.placeholderDepth >= 0 && !source.isAsset && source.transform.parent != null)
				Frame.ChangeActivity(source, () => { source.transform.SetParent(null, false); source.isAsset = source.keepOnLoad = true; });
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = CopyTree(source, map);
			// a copy of a blank prefab is a prefab of its own: its placeholders' depth counts from it
			var depth0 = copy.placeholderDepth;
			if (depth0 > 0) foreach (var g in copy.Subtree(true)) if (g.placeholderDepth >= depth0) g.placeholderDepth -= depth0;
			foreach (var pair in map.ToList()) if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
			copy.name = source.name + "(Clone)";
			var t = copy.transform;
			t.localPosition = parent != null && !worldSpace ? source.transform.localPosition : source.transform.position;
			if (parent != null)
			{
				t._parent = parent;
				parent.children.Add(t);
				if (worldSpace) t.position = source.transform.position;
			}
			foreach (var g in copy.Subtree(true).ToList())
				foreach (var c in g.components.ToArray()) Frame.Added(c);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
		{
			var g = new GameObject(source.name) { tag = source.tag, placeholderDepth = source.placeholderDepth };
			g.active = source.active;
			map[source] = g;
			var st = (RectTransform)source.transform;
			var gt = (RectTransform)g.transform;
			gt.localPosition = st.localPosition; gt.localRotation = st.localRotation; gt.localScale = st.localScale;
			gt.sizeDelta = st.sizeDelta; gt.pivot = st.pivot;
			map[st] = gt;
			foreach (var c in source.components.Skip(1))
			{
				var d = (Component)Activator.CreateInstance(c.GetType(), true);
				d.go = g;
				if (c is Behaviour b) ((Behaviour)d)._enabled = b._enabled;
				g.components.Add(d);
				map[c] = d;
			}
			foreach (var child in source.transform.children)
			{
				var ct = CopyTree(child.gameObject, map).transform;
				ct._parent = gt;
				gt.children.Add(ct);
			}
			return g;
		}

		// Engine types: every field is copied (their own helper objects stay fresh); project types: serialized fields only.
		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (var f in Fields(source.GetType()))
			{
				var inEngine = f.DeclaringType.Assembly == engine;
				if (!inEngine && !IsSerialized(f)) continue;
				var v = CopyValue(f.GetValue(source), inEngine, map, depth);
				if (v != Keep) f.SetValue(target, v);
			}
		}

		static object Element(object e, bool inEngine, Dictionary<object, object> map, int depth)
		{
			var c = CopyValue(e, inEngine, map, depth);
			return c == Keep ? e : c;
		}

		static object CopyValue(object v, bool inEngine, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
			var t = v.GetType();
			if (t.IsArray)
			{
				var a = (Array)v;
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (var i = 0; i < a.Length; i++) n.SetValue(Element(a.GetValue(i), inEngine, map, depth), i);
				return n;
			}
			if (IsList(t))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) list.Add(Element(e, inEngine, map, depth));
				return list;
			}
			if (inEngine || t.Assembly == engine || depth > 7 || !Serializable(t)) return Keep;
			var copy = Blank(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}
	}
}
