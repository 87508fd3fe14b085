/*
 * Turns a two-finger pinch into a zoom factor between 1 and 2 and hands it to the GardenManager on
 * the same object.
 */
using UnityEngine;

namespace Scenes.Garden
{
	public class GardenPinchInOut : MonoBehaviour
	{
		private void Awake()
		{
			_gardenManager = GetComponent<GardenManager>();
		}
		private void Start()
		{
			_baseDist = 0.0f;
			_zoom = 1.0f;
		}
		private void Update()
		{
			EditorPinchInOutControl();
			MobilePinchInOutControl();
		}
		private void EditorPinchInOutControl()
		{}
		private void MobilePinchInOutControl()
		{
			if(2 <= Input.touchCount) {
				Touch touch0 = Input.GetTouch(0);
				Touch touch1 = Input.GetTouch(1);
				// When a second finger lands, the baseline distance is reset so the zoom keeps its
				// current value.
				if(touch1.phase == TouchPhase.Began) {
					_baseDist = Vector2.Distance(touch0.position, touch1.position);
				}
				else if(touch0.phase == TouchPhase.Moved && touch1.phase == TouchPhase.Moved) {
					float diff				= Vector2.Distance(touch0.position, touch1.position);
					// Each moved frame adds the change in distance divided by 1000, so spreading
					// from 300 to 400 pixels adds 0.1. The baseline is then moved so that change
					// is not counted again.
					_zoom	= Mathf.Clamp(_zoom + (diff - _baseDist) / 1000.0f, 1.0f, 2.0f);
					_baseDist = diff;
					_gardenManager.SetZoomValue(_zoom);
				}
			}
		}
		private GardenManager	_gardenManager;
		private float			_baseDist;
		private float			_zoom;
	}
}
