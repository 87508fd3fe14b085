/*
 * Plays a one-second squash cycle: over the first 0.1 s x shrinks and y grows by up to 0.05, the
 * next 0.1 s moves back toward the base scale, and z is always 1. Nothing runs until Initialize
 * sets a non-zero base scale.
 */
using UnityEngine;

namespace Jalriren.UI
{
	public class ConvulsionsMove : MonoBehaviour {

		private float _sec;

		private Vector3 _baseScale;

		public void Initialize(Vector3 baseScale){
			_baseScale = baseScale;
		}

		// Update is called once per frame
		void Update () 
		{
			if (_baseScale == default(Vector3))
				return;
				
			// 0~0.1 で x-0.05 y+0.05まで拡縮
			if (_sec < 0.1f) {
				transform.localScale = new Vector3 (_baseScale.x - _sec * 0.5f, _baseScale.y + _sec * 0.5f, 1f);
			// 0.1~0.2 で元の大きさまで拡縮
			} else if (_sec < 0.2f) {
				transform.localScale = new Vector3 (_baseScale.x - 0.05f + _sec * 0.25f, _baseScale.y + 0.05f - _sec * 0.25f, 1f);
			} 
			_sec += Time.deltaTime;

			if (_sec > 1f) {
				_sec = 0;
			}
		}
	}
}
