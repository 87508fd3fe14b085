/*
 * A ScrollRect that hands a drag to its parent handlers when the drag starts along an axis this
 * rect does not scroll. OnBeginDrag picks the route from the first delta and stores it in
 * routeToParent. OnDrag and OnEndDrag follow that stored route, and OnEndDrag clears it.
 * Potential-drag setup always goes to both the parent handlers and the base ScrollRect.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Jalriren.UI
{
	public class EventBubblingScrollRect : ScrollRect
	{
		/// <summary>
		/// Set once per drag by OnBeginDrag and read by OnDrag and OnEndDrag, so every event of one
		/// drag goes the same way.
		/// </summary>
		bool routeToParent;

		public override void OnInitializePotentialDrag(PointerEventData eventData)
		{
			transform.DoParentEventSystemHandler<IInitializePotentialDragHandler>(parent =>
				{
					parent.OnInitializePotentialDrag(eventData);
				});
			base.OnInitializePotentialDrag(eventData);
		}

		public override void OnDrag(PointerEventData eventData)
		{
			if (routeToParent)
			{
				transform.DoParentEventSystemHandler<IDragHandler>(parent =>
					{
						parent.OnDrag(eventData);
					});
			} else {
				base.OnDrag(eventData);
			}
		}

		public override void OnBeginDrag(PointerEventData eventData)
		{
			// Example: with horizontal off, a first delta of (5, 2) has a larger x and goes to the
			// parent; with vertical off, (1, 4) goes to the parent. Equal magnitudes stay here.
			if(
				(!horizontal && Math.Abs(eventData.delta.x) > Math.Abs(eventData.delta.y)) ||
				(!vertical && Math.Abs(eventData.delta.x) < Math.Abs(eventData.delta.y))
			) {
				routeToParent = true;
			} else {
				routeToParent = false;
			}

			if (routeToParent)
			{
				transform.DoParentEventSystemHandler<IBeginDragHandler>(parent =>
					{
						parent.OnBeginDrag(eventData);
					});
			} else {
				base.OnBeginDrag(eventData);
			}
		}

		public override void OnEndDrag(PointerEventData eventData)
		{
			if (routeToParent)
			{
				transform.DoParentEventSystemHandler<IEndDragHandler>(parent =>
					{
						parent.OnEndDrag(eventData);
					});
			} else {
				base.OnEndDrag(eventData);
			}

			routeToParent = false;
		}
	}
}// Jalriren.UI
