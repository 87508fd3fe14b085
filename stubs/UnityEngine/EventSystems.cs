// Stand-in for the Unity engine: UnityEngine.EventSystems (pointer data, handler interfaces, EventSystem).
using System;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void Start() { }
	}

	/// <summary>
	/// This stub builds pointer data with no EventSystem argument, unlike Unity, whose constructor
	/// requires one.
	/// </summary>
	public class PointerEventData
	{
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	public class EventSystem : UIBehaviour
	{
		public int pixelDragThreshold { get; set; } = 5;
	}

	/// <summary>
	/// This stub's EventTrigger has an empty body, so it holds no triggers and passes on no pointer
	/// events.
	/// </summary>
	public class EventTrigger : MonoBehaviour { }
}
