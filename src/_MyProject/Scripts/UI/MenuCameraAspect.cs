/*
 * On Start, sets this camera's viewport to full width, with height = window aspect / (16 / 15) and
 * y = 0.5 - 0.75 * window aspect.
 */
using UnityEngine;
using Jalriren.Util;

namespace Jalriren.UI
{
	public class MenuCameraAspect : MonoBehaviour {

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		void Start () {
			float aspect = 16.0f / 15.0f;
			float window_aspect = (float)Screen.width/(float)Screen.height;
			float scale_height = window_aspect / aspect;

			Camera camera = GetComponent<Camera>();
			if(camera == null) {
				return;
			}

			Utils.Log("windowaspect:" + window_aspect);
			Utils.Log("scaleheight:" + scale_height);

			var rect = camera.rect;
			rect.width = 1.0f;
			rect.height = scale_height;
			rect.x = 0.0f;
			// For a 16:9 window the height is about 1.667 and y = 0.5 - 1.333, about -0.833.
			rect.y = 0.5f - 0.75f * window_aspect;
			camera.rect = rect;
		}
	}
}//Jalriren.UI
