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
		const int MaxDepth = 3;
		internal static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Type[] core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(GameObject) };
		static readonly object Keep = new object();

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
		// a [Serializable] class a new instance, an array or list an empty one, a string "" (a few levels deep at most).
		internal static void Fill(object target, GameObject host, int depth)
		{
			foreach (var f in Fields(target.GetType()).Where(IsSerialized))
			{
				if (f.GetValue(target) != null) continue;
				var v = BlankFor(f.FieldType, f.Name, host, depth);
				if (v != null) f.SetValue(target, v);
			}
		}

		static object BlankFor(Type t, string name, GameObject host, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t)) return Activator.CreateInstance(t);
			if (t.IsAbstract) return null;
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				if (depth >= MaxDepth) return null;
				var child = new GameObject(name);
				EngineHost.MarkPlaceholder(child, depth + 1);
				child.transform.SetParent(host.transform, false);
				return t == typeof(GameObject) ? child : (object)child.GetComponent(t);
			}
			if (typeof(Object).IsAssignableFrom(t)) { var o = (Object)Blank(t); o.name = name; return o; }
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
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = CopyTree(source, map);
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
