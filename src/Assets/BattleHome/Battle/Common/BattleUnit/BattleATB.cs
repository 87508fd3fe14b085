/*
 * Turns a unit's ATB timing fields into a charge fraction (nowPer, 0 to 1) and seconds charged
 * (nowSec). UpdateATBTimer must run first to set the reference time that UpdateATB measures from.
 */
using LitJson;
using Jalriren.Util;
using Jalriren.VO;
using Jalriren.Core;


namespace Jalriren.Battle.Unit
{
	//=========================================================
	public class BattleATB
	{
		//=====================================================
		//		パブリック変数
		//=====================================================
		public float nowPer { get{ return _nowPer; } }
		public float nowSec { get{ return _nowSec; } }

		//=====================================================
		//		プライベート変数
		//=====================================================
		private UnitVO _unitVO;

		/// <summary>
		/// A Utils.GetTimer reading moved back by the charge already done, so that the time since
		/// it equals the time charged.
		/// </summary>
		private int _waitTimeTimer = 0;

		private float _nowSec;
		private float _nowPer;

		//=====================================================
		//		根幹関数
		//=====================================================
		//=========================
		//		Init
		//=========================
		//初期化
		public BattleATB( UnitVO a_unitVO  )
		{
			_unitVO = a_unitVO;
		}

		//=========================
		//		Dispose
		//=========================
		//破棄
		public void Dispose()
		{
			_unitVO = null;
		}

		//=====================================================



		//WaitTimeを計算するための変数
		public void UpdateATBTimer()
		{
			// Example: atb_total_msec 5000 and until_next_turn 3000 at timer 10000 give 10000 -
			// 2000 = 8000.
			_waitTimeTimer = Jalriren.Util.Utils.GetTimer() - ( _unitVO.atb_total_msec - _unitVO.until_next_turn );
		}

		//スキル選択後からのWaitTime分を得る
		public void UpdateATB()
		{
			//残り時間を求める。
			int waitTime = _unitVO.atb_total_msec - ( Util.Utils.GetTimer() - _waitTimeTimer );

			//０を最小の数にしておく
			if( waitTime < 0 )
			{
				waitTime = 0;
			}

			//ATBがチャージされた状態なら０にしておく
			if( _unitVO.until_next_turn == 0 )
			{
				waitTime = 0;
			}

			//スタンしていたら waitTime は全タイム
			if( _unitVO.hasStun == true )
			{
				// Stun sets waitTime to the full time, which gives nowPer 0 and nowSec 0.
				waitTime = _unitVO.atb_total_msec;
			}

			// This check comes before the others, so a negative until_next_turn always gives
			// nowPer 0 and leaves nowSec unchanged.
			if( _unitVO.until_next_turn < 0 )
			{
				//時間が足りていないのに行動確定された状態。
				_nowPer = 0.0f;
			}
			else if( waitTime == 0 )
			{
				//チャージ完了
				
				_nowSec = _unitVO.atb_total_msec/1000.0f;

				_nowPer = 1.0f;
			}
			else
			{
				//待ち時間算出
				
				_nowPer = (float)( _unitVO.atb_total_msec-waitTime ) / (float)_unitVO.atb_total_msec;

				_nowSec = _unitVO.atb_total_msec * _nowPer/1000.0f;
			}
		}
	}
}
