// Stand-in for the Unity engine: Transform and RectTransform (hierarchy; plain position fields, world = parent's + local).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return _parent; } }
		internal Transform Root { get { return _parent == null ? this : _parent.Root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 position
		{
			// World position is the parent's world position plus localPosition, ignoring parent
			// rotation and scale, unlike Unity, which applies both: a parent at (10,0,0) turned
			// 90° still puts local (1,0,0) at (11,0,0).
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}
		/// <summary>
		/// Only localRotation here, while Unity's rotation composes every parent's rotation.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
		/// <summary>
		/// Adds the vector unrotated, where Unity's Translate moves along the object's own axes by
		/// default.
		/// </summary>
		public void Translate(Vector3 translation) { localPosition += translation; }
		public void Rotate(Vector3 eulerAngles) { localRotation = localRotation * Quaternion.Euler(eulerAngles); }
		/// <summary>
		/// Only subtracts the world position; Unity also undoes rotation and scale.
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 position) { return position - this.position; }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == _parent) return;
			for (var p = parent; p != null; p = p._parent) if (p == this) return; // as Unity: never a child of itself or its descendants
			var world = position;
			Frame.ChangeActivity(gameObject, () =>
			{
				_parent?.children.Remove(this);
				_parent = parent;
				parent?.children.Add(this);
			});
			if (worldPositionStays) position = world;
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
		public void SetSiblingIndex(int index)
		{
			if (_parent == null) return;
			_parent.children.Remove(this);
			_parent.children.Insert(Math.Clamp(index, 0, _parent.children.Count), this);
		}

		// Path "a/b" below this transform, inactive children included. A placeholder answers for a missing child by making it,
		// with one blank element inside (a named part of a prefab holds its content: code walks a part's children, e.g. sub windows).
		public Transform Find(string name) { return FindPath(name, true); }
		public Transform FindChild(string name) { return FindPath(name, true); }
		internal Transform FindPath(string name, bool placeholders)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				var next = t.children.FirstOrDefault(c => c.name == part);
				// a part named after a game component's class is the blank below that carries it (prefab objects bear their class's name)
				if (next == null && placeholders && t.gameObject.placeholderDepth >= 0)
					next = t.gameObject.Subtree(true).Where(g => g.placeholderDepth >= 0).SelectMany(g => g.components)
						.FirstOrDefault(c => c.GetType().Name == part && c.GetType().Assembly != typeof(Transform).Assembly)?.transform;
				if (next == null && placeholders && t.gameObject.placeholderDepth >= 0 && !t.gameObject.destroyed)
				{
					next = new GameObject(part).transform;
					EngineHost.MarkPlaceholder(next.gameObject, t.gameObject.placeholderDepth + 1);
					next.SetParent(t, false);
					var content = new GameObject(part + "Content");
					EngineHost.MarkPlaceholder(content, t.gameObject.placeholderDepth + 2);
					content.transform.SetParent(next, false);
				}
				if ((t = next) == null) return null;
			}
			return t;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			var r = rect;
			fourCornersArray[0] = new Vector3(r.x, r.y, 0);
			fourCornersArray[1] = new Vector3(r.x, r.y + r.height, 0);
			fourCornersArray[2] = new Vector3(r.x + r.width, r.y + r.height, 0);
			fourCornersArray[3] = new Vector3(r.x + r.width, r.y, 0);
		}
	}
}
