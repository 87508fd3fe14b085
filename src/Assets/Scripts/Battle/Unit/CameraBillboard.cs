/*
 * Copies the main camera's rotation each LateUpdate so the quad faces the view; without a main
 * camera nothing changes.
 */
using UnityEngine;

namespace Jalriren.Battle.Unit {
	/// <summary>
	/// ユニットの板ポリを常にカメラの向きに合わせる
	/// </summary>
	public class CameraBillboard : MonoBehaviour {

		void LateUpdate () {
			Camera camera = Camera.main;
			if (camera != null) {
				transform.rotation = camera.transform.rotation;
			}
		}
	}
}
