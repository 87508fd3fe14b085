/*
 * Pulses the object's scale between _fromScale and _toScale, either along a sine curve or as a
 * linear ping-pong, chosen by _sinCurve each frame.
 */
using UnityEngine;
namespace Jalriren.UI
{
	public class ScalingObject : MonoBehaviour
	{
		// 実際にオブジェクトを大きさを変更する
		[SerializeField] private Vector2 _fromScale = Vector2.zero;
		[SerializeField] private Vector2 _toScale = Vector2.one;
		[SerializeField] private float _cycleTime = 1.0f;
		[SerializeField] private bool _sinCurve = true;
		private float _elapsedTime;
		private bool _isScaleDown;

		void Update () {
			// Sin曲線で移動させるかの選択
			if(_sinCurve){
				ScalingForSinCurve();
			}else{
				ScalingForConstant();
			}
		}

		// sin曲線を用いて変化させる
		private void ScalingForSinCurve(){
			_elapsedTime += Time.deltaTime;
			// sin曲線用に調整　引数がラジアン 曲線が何週して欲しいか(cycleTime)も入力
			float drt = (_elapsedTime * Mathf.PI / _cycleTime);
			float sinDrt = Mathf.Sin (drt);

			//sin値を用いて 大きさを求める
			Vector2 scale = (_toScale - _fromScale)*0.5f;
			// A full oscillation takes 2 * _cycleTime. With from 0 and to 1, the scale is 0.5 at t
			// = 0, 1 at T/2 and 0 at 3T/2.
			scale = _fromScale + scale + scale * sinDrt ;

			transform.localScale = new Vector3(scale.x, scale.y, 1);
		}

		private void ScalingForConstant(){
			if (_isScaleDown == false) {
				_elapsedTime += Time.deltaTime;
			} else {
				_elapsedTime -= Time.deltaTime;
			}
			// Covers from to to in half a cycle and comes back in the other half; Lerp clamps any
			// overshoot past either end.
			float rate = (_elapsedTime / (_cycleTime / 2.0f));
			transform.localScale =  Vector2.Lerp(_fromScale, _toScale, rate);

			if(_elapsedTime > _cycleTime / 2.0f) _isScaleDown = true;
			if (_elapsedTime < 0) _isScaleDown = false;
		}
	}
}
