/*
 * Global extension helpers for finding objects by name, getting RectTransforms, passing UI events
 * to parent handlers and treating null sequences as empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// GameObject / Component などの拡張メソッド（どの名前空間からも使えるようにグローバル）
/// </summary>
public static class ExtensionMethods
{
	/// <summary>子孫（自身を含む）から名前で探す。isActiveIgnore が true なら非アクティブも対象。なければ Transform.Find（直下の子）</summary>
	public static GameObject FindDeep(this GameObject self, string name, bool isActiveIgnore = false)
	{
		// Searches this object and all its descendants in hierarchy order and returns the first
		// name match; with isActiveIgnore false, inactive objects are skipped.
		foreach (var t in self.GetComponentsInChildren<Transform>(isActiveIgnore)) {
			if (t.name == name) return t.gameObject;
		}
		// Reached when nothing matched, including a direct child skipped as inactive;
		// Transform.Find also finds inactive children, and a name containing slashes is read as a
		// path.
		var child = self.transform.Find(name);
		return child == null ? null : child.gameObject;
	}

	public static GameObject FindDeep(this Component self, string name, bool isActiveIgnore = false)
	{
		return self.gameObject.FindDeep(name, isActiveIgnore);
	}

	public static T FindDeep<T>(this GameObject self, string name, bool isActiveIgnore = false) where T : Component
	{
		var go = self.FindDeep(name, isActiveIgnore);
		return go == null ? null : go.GetComponent<T>();
	}

	public static RectTransform GetRectTransform(this GameObject self)
	{
		return self.GetComponent<RectTransform>();
	}

	public static RectTransform GetRectTransform(this Component self)
	{
		return self.GetComponent<RectTransform>();
	}

	/// <summary>親をたどり、T を実装するコンポーネントすべてに action を行う（イベントの親への受け渡し）</summary>
	public static void DoParentEventSystemHandler<T>(this Transform self, Action<T> action) where T : IEventSystemHandler
	{
		// Starts at the parent, so handlers on this object itself are not called; the matching
		// components of each ancestor run, nearest ancestor first.
		for (var parent = self.parent; parent != null; parent = parent.parent) {
			foreach (var handler in parent.GetComponents<Component>().OfType<T>()) action(handler);
		}
	}

	/// <summary>null なら空の列</summary>
	public static IEnumerable<T> AsSafeEnumerable<T>(this IEnumerable<T> self)
	{
		return self ?? Enumerable.Empty<T>();
	}
}
