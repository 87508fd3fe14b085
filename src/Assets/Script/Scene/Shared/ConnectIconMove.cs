/*
 * Keeps a UI icon bouncing. Start records the icon's anchored Y as a base, and whenever the icon
 * drops below that base it is snapped back, its velocity is cleared and an upward force is
 * applied.
 */
using UnityEngine;

namespace Jalriren.SceneController{
	public class ConnectIconMove : MonoBehaviour {

		float _basePosY;
		float _power = 50;

		RectTransform _rectTransform;
		Rigidbody2D _rigidBody;

		void OnEnable()
		{
			// On the first enable Start has not yet cached the transform, so this is null; on
			// later enables the icon is reset to its base height.
			if (_rectTransform != null) {
				_rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x, _basePosY);
			}
		}

		void Start () {
			_rectTransform = this.GetRectTransform();
			_basePosY = _rectTransform.anchoredPosition.y;

			_rigidBody = GetComponent<Rigidbody2D>();

		}

		void Update()
		{
			Vector2 anchoredPosition = _rectTransform.anchoredPosition;
			if (anchoredPosition.y < _basePosY) {
				_rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x, _basePosY);
				// The velocity is zeroed first, so every bounce starts from rest and gets the same
				// push of _power (50).
				_rigidBody.velocity = Vector2.zero;
				_rigidBody.AddForce(Vector2.up * _power);
			}
		}
	}
}
