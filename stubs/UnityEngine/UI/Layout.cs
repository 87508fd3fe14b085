// Stand-in for the Unity engine: UnityEngine.UI scroll, mask, effect and layout components; state only.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		float vpos;
		[SerializeField] RectTransform m_Content;
		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public float verticalNormalizedPosition
		{
			get { return vpos; }
			set { if (vpos == value) return; vpos = value; onValueChanged.Invoke(new Vector2(0, value)); }
		}
		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }
		public virtual void OnBeginDrag(PointerEventData eventData) { }
		// a drag moves the content along the allowed axes
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (content == null) return;
			// The content moves by the raw delta with no clamp to the viewport and no elasticity,
			// unlike Unity, and the event reports the stored vertical position unchanged.
			content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
			onValueChanged.Invoke(new Vector2(0, vpos));
		}
		public virtual void OnEndDrag(PointerEventData eventData) { }
	}

	public class Mask : UIBehaviour { }

	public class Shadow : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}

	public class Outline : Shadow { }

	public class LayoutElement : UIBehaviour
	{
		public virtual float preferredWidth { get; set; } = -1;
		public virtual float preferredHeight { get; set; } = -1;
	}

	public class GridLayoutGroup : UIBehaviour
	{
		public int constraintCount { get; set; } = 2;
	}
}
