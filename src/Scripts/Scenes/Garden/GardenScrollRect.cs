/*
 * A ScrollRect that stops the GardenManager's background lerp on every drag and stops scrolling
 * once a second touch appears.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scenes.Garden
{
	public class GardenScrollRect : ScrollRect
	{
		GardenManager gardenManager
		{
			get
			{
				if(_gardenManager == null)
				{
					// Found lazily on the parent the first time it is needed.
					_gardenManager = transform.parent.GetComponent<GardenManager>();
				}
				return _gardenManager;
			}
		}

		public override void OnBeginDrag(PointerEventData eventData)
		{
			base.OnBeginDrag(eventData);
			enableDrag = true;
			gardenManager.StopBGLerp();
		}

		public override void OnDrag(PointerEventData eventData)
		{
			// Once two touches are seen, scrolling stays off until the next drag begins, even if
			// one finger lifts.
			if(enableDrag && 2 <= Input.touchCount) {
				enableDrag = false;
			}
			if(enableDrag) {
				base.OnDrag(eventData);
			}
			gardenManager.StopBGLerp();
		}

		private bool enableDrag;
		private GardenManager _gardenManager;
	}
}
