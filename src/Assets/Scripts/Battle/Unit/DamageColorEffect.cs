/*
 * Tints an enemy's clip or mesh each frame by writing _OffsetColor and _Color on its material.
 * Callers toggle states with the Start and Stop methods. Update advances only one state per frame:
 * a hit fade comes before poison, and poison before near-death. It then writes either a flat mask
 * gray or the current offset. All states share _offsetColor, so values left by one state remain
 * until another state or ResetColor overwrites them.
 */
using UnityEngine;
using Jalriren.SwfMovieClip;

namespace Jalriren.Battle.Unit
{
	public class DamageColorEffect : MonoBehaviour
	{
		private	bool	_isHit;
		private bool	_isPoison;
		private bool	_isNearDeath;
		private bool	_maskEnable;
		/// <summary>
		/// Oscillates between 0.4 and 0.9 to scale the poison purple; _poisonUp starts true, so the
		/// first leg brightens.
		/// </summary>
		private float	_poisonRate;
		private	bool	_poisonUp	= true;
		private	bool	_deadRedUp;
		private Color		_offsetColor	= new Color(0, 0, 0, 0);									// 現在の色シフト
	
		private static Color _maskColor		= new Color(0.5f, 0.5f, 0.5f, 1.0f);					// マスク状態の時に使用する色
		private static Color _AllOneColor	= new Color(1, 1, 1, 1);									// _Colorにセットする
		private static Color _AllZeroColor	= new Color(0, 0, 0, 0);									// _OffsetColorにセットする
	
		private const float recoverColorElement	= 1;												// (1/元の色からオフセット色になるまでの時間)
		private	const float poisonUpDownElement	= 0.3f;												// 毒色点滅変化割合
		private	const float deadRedElement		= 1/2.125f;											// 瀕死時の赤色の点滅変化割合
	
		// Update is called once per frame
		void Update()
		{
			// カラー補正更新処理
			if (_isHit) {
				UpdateHit();
			} else if (_isPoison) {
				UpdatePoison();
			} else if (_isNearDeath) {
				UpdateNearDeath();
			}
			
			// カラー計算
			if (_maskEnable) {
				SetMaskColor();
			} else {
				SetOffsetColor();
			}
		}

		/*-----------------------------------------------------
			更新処理
		-----------------------------------------------------*/
		// 攻撃を食らった時の色変換計算処理
		void UpdateHit()
		{
			// 色を暗い方にシフトして行く
			float calc = recoverColorElement * Time.deltaTime;
			// At 1 per second, red falls from StartHit's 1 to 0 in about one second; green and
			// blue start lower and reach 0 sooner.
			_offsetColor.r -= calc;
			if (_offsetColor.r <= 0) {
				_offsetColor.r = 0;
			}
			_offsetColor.g -= calc;
			if (_offsetColor.g <= 0) {
				_offsetColor.g = 0;
			}
			_offsetColor.b -= calc;
			if (_offsetColor.b <= 0) {
				_offsetColor.b = 0;
			}
			
			// 色がなくなったら処理終了
			if (_offsetColor.r <= 0 && _offsetColor.g <= 0 && _offsetColor.b <= 0) {
				_isHit = false;
				Debug.Log ("[DamageColorEffect] hit = false");
			}
		}

		// 色を計算してマテリアルにセットする処理
		void SetMaskColor()
		{
			// メッシュレンダラーを持っている場合（背景など）は_MainTexのColorを変更
			MeshRenderer renderer = GetComponent<MeshRenderer>();
			// A MeshRenderer on the object wins over an EnemyMovieClip; with neither component
			// present, nothing is written.
			if (renderer != null) {
				renderer.material.SetColor("_OffsetColor", _AllZeroColor);
				renderer.material.SetColor("_Color", _maskColor);
			} else {
				EnemyMovieClip clip = GetComponent<EnemyMovieClip>();
				if (clip != null && clip.material != null) {
					clip.material.SetColor("_OffsetColor", _AllZeroColor);
					clip.material.SetColor("_Color", _maskColor);
				}
			}		
		}
		// 色を計算してマテリアルにセットする処理
		void SetOffsetColor()
		{
			// メッシュレンダラーを持っている場合（背景など）は_MainTexのColorを変更
			MeshRenderer renderer = GetComponent<MeshRenderer>();
			if (renderer != null) {
				// Written through sharedMaterial, so the change lands on the shared material
				// asset, unlike the mask path which uses the per-renderer material.
				renderer.sharedMaterial.SetColor("_OffsetColor", _offsetColor);
				renderer.sharedMaterial.SetColor("_Color", _AllOneColor);
			} else {
				EnemyMovieClip clip = GetComponent<EnemyMovieClip>();
				if (clip != null && clip.material != null) {
					clip.material.SetColor("_OffsetColor", _offsetColor);
					clip.material.SetColor("_Color", _AllOneColor);
				}			
			}
		}

		// 通常色にリセットする
		void ResetColor()
		{			
			_offsetColor.r	= 0;
			_offsetColor.g	= 0;
			_offsetColor.b	= 0;
			SetOffsetColor ();
		}

		// 毒状態の色変換計算
		void UpdatePoison()
		{
			// 濃い紫(r0.75686276, g0.14901961, b0.9843137)
			// オフセット色を濃い紫色を超えない範囲で点滅させる
			float calc = poisonUpDownElement * Time.deltaTime;
			
			// 毒色の濃さを点滅させる
			if (_poisonUp) {
				_poisonRate += calc;
				if (_poisonRate >= 0.9f) {
					_poisonRate	= 0.9f;
					_poisonUp	= false;
				}
			} else {
				_poisonRate -= calc;
				if (_poisonRate <= 0.4f) {
					_poisonRate	= 0.4f;
					_poisonUp	= true;
				}
			}
			
			// 色計算
			_offsetColor.r	= 0.75686276f * _poisonRate;
			_offsetColor.g	= 0.14901961f * _poisonRate;
			_offsetColor.b	= 0.9843137f * _poisonRate;
		}

		// 瀕死状態の色計算
		void UpdateNearDeath()
		{
			// Only red changes. Each leg spans 0.2509804 at 1/2.125 per second, about 0.53
			// seconds. Starting from red 0 with _deadRedUp false, the first frame clamps red to
			// the lower bound and turns upward.
			float calc = deadRedElement* Time.deltaTime;
			if (_deadRedUp) {
				_offsetColor.r += calc;
				if (_offsetColor.r >= 0.5019608f) {
					_offsetColor.r	= 0.5019608f;
					_deadRedUp		= false;
				}
			} else {
				_offsetColor.r -= calc;
				if (_offsetColor.r <= 0.2509804f) {
					_offsetColor.r	= 0.2509804f;
					_deadRedUp		= true;
				}
			}
		}
		
		// 攻撃をくらった時の色変化開始
		public void StartHit()
		{
			// オフセットカラー(1, 0.019607844, 0.1882353)
			_isHit					= true;
			_offsetColor.r			= 1;
			_offsetColor.g			= 0.019607844f;
			_offsetColor.b			= 0.1882353f;
		}

		// 毒状態の色変換開始
		public void StartPoison()
		{
			_isPoison			= true;
		}
		// 毒状態の色変化終了
		public void StopPoison()
		{
			// An inactive state returns without resetting; otherwise ResetColor zeroes the offset
			// at once, which also cuts short any running hit fade.
			if (!_isPoison) {
				return;
			}
			_isPoison			= false;
			ResetColor ();
		}

		// 瀕死状態の色変換開始
		public void StartNearDeath()
		{
			_isNearDeath		= true;
		}
		// 瀕死状態の色変化終了
		public void StopNearDeath()
		{
			if (!_isNearDeath) {
				return;
			}
			_isNearDeath		= false;
			ResetColor ();
		}

		// カラー処理でマスクをかける
		public void StartMask()
		{
			// While masked, Update still advances the active state but shows only the flat gray;
			// the offset reappears on the frame after StopMask.
			_maskEnable			= true;
		}
		public void StopMask()
		{
			_maskEnable			= false;
		}
	}
}
