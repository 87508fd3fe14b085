/*
 * On Start, sizes this camera's viewport against 16:9: full width, with height = window aspect /
 * (16 / 9).
 */
using UnityEngine;
using Jalriren.Util;

namespace Jalriren.UI
{
	public class MainCameraAspect : MonoBehaviour {
		
		/// <summary>
		/// Initialize this instance.
		/// </summary>
		void Start () {
			// アスペクトの大きさ
			float aspect = 16.0f / 9.0f;
			// アスペクトの幅 / 高さ
			float window_aspect = (float)Screen.width/(float)Screen.height;
			// スケールの高さ
			float scale_height = window_aspect / aspect;

			Camera camera = GetComponent<Camera>();
			if(camera == null) {
				return;
			}

			Utils.Log("windowaspect:" + window_aspect);
			Utils.Log("scaleheight:" + scale_height);

			// アスペクトを維持したまま拡張
			var rect = camera.rect;
			rect.width = 1.0f;
			rect.height = scale_height;
			rect.x = 0.0f;
			// For a 16:9 window the height is 1 and y = 0.5 + 0.75 * 1.778 - 1, about 0.83.
			rect.y = 0.5f + 0.75f * window_aspect - scale_height;
			camera.rect = rect;
		}
	}
}
