/*
 * Lets the player pick a target level for one unit, shows the money it costs and the power it
 * would reach, and reports the choice through callbacks. Initialize stores the callbacks and binds
 * the buttons. Every level change goes through UpdateData, which refreshes the texts, button
 * states and power preview before the caller's level-change callback runs. Holding the left or
 * right button repeats the step on a shrinking Invoke delay until the button is released. Decide
 * passes the unit and the cost to the caller and then returns to the previous screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using Jalriren.Util;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Sound;
using Jalriren.UI;

namespace Jalriren.SceneController
{
	public class LevelUpScreen: ScreenBase
	{
		[SerializeField]
		private Text _levelText;
		[SerializeField]
		private Text _requireMoneyText;
		[SerializeField]
		private Text _beforPowerText;
		[SerializeField]
		private Text _afterPowerText;
		[SerializeField]
		private ShadingButton _rightButton;
		/// <summary>
		/// True only between press and release of the right button; OnRight checks it so that a
		/// pending repeat stops after release.
		/// </summary>
		private bool _pushingRightButton = false;
		[SerializeField]
		private ShadingButton _leftButton;
		private bool _pushingLeftButton = false;
		[SerializeField]
		private Button _decideButton;

		private ReactiveProperty<int> _level = new ReactiveProperty<int>(1);
		private ReactiveProperty<int> _requireMoney = new ReactiveProperty<int>(1);
		private Action<int> _onChangeLevel;
		private Action<UnitVO, int> _onClickDecide;
		private Action _onClose;

		private UnitVO _unitVO;
		private const float FIRST_UPDATE_TIME = 0.5f;
		private const float MAX_UPDATE_TIME = 0.1f;
		/// <summary>
		/// Delay before the next repeat step while a button is held; it starts at FIRST_UPDATE_TIME
		/// on each press and drops by 0.2 per step down to MAX_UPDATE_TIME.
		/// </summary>
		private float _updateTime = FIRST_UPDATE_TIME;
		private Transform _LevelUpScreenModal;

		/// <summary>
		/// Shows the "Image" child of a scene object named LevelUpScreenModal while this screen
		/// exists, and OnDestroy hides it again; if either lookup finds nothing, both steps are
		/// skipped.
		/// </summary>
		private void Awake ()
		{
			GameObject toggle = GameObject.Find ("LevelUpScreenModal");
		
			if (toggle != null) {
				_LevelUpScreenModal = toggle.transform.Find ("Image");
			}
		
			if (_LevelUpScreenModal != null) {
				_LevelUpScreenModal.gameObject.SetActive (true);
			}
		}

		private void OnDestroy ()
		{
			if (_LevelUpScreenModal != null) {
				_LevelUpScreenModal.gameObject.SetActive (false);
			}
		}

		public void Initialize (UnitVO unitVO, Action<int> onChangeLevel, Action<UnitVO, int> onClickDecide, Action onClose)
		{
			_onClickDecide = onClickDecide;
			_onChangeLevel = onChangeLevel;
			_onClose = onClose;

			_level.SubscribeToText (_levelText);			
		
			InitializeUnit (unitVO);

			_beforPowerText.text = unitVO.power.ToString ();

			// Turns the cost red whenever the player's money is below it; AbleToDecide reads the
			// level, which UpdateData sets before it changes _requireMoney, so the colour matches
			// the new level.
			_requireMoney.Subscribe (a => {
				_requireMoneyText.text = a.ConvertIntegerToCommaString ();
				if (AbleToDecide ()) {
					_requireMoneyText.color = Color.white;
				} else {
					_requireMoneyText.color = Color.red;
				}
			});

			onChangeLevel (_level.Value);
			
			_rightButton.onPressed = OnClickRight;
			_rightButton.onReleased = UpRight;
			_pushingRightButton = false;			
			_leftButton.onPressed = OnClickLeft;
			_leftButton.onReleased = UpLeft;
			_pushingLeftButton = false;
		}

		private void InitializeUnit (UnitVO unitVO)
		{
			_unitVO = unitVO;
			// The starting target is one level above the unit's current job level, the lowest
			// value AbleToLeft allows.
			UpdateData (unitVO.job_level + 1);
		}

		public void OnClickUnitsListItem (UnitVO unit)
		{
			InitializeUnit (unit);
			_beforPowerText.text = unit.power.ToString ();
			if (_onChangeLevel != null) {
				_onChangeLevel (_level.Value);
			}
		}

		private void UpdateData (int toLevel)
		{
			_level.Value = toLevel;
			_levelText.text = "Lv" + _level.Value;
			_requireMoney.Value = RequireMoney (_level.Value);

			_rightButton.interactable = AbleToRight ();
			_leftButton.interactable = AbleToLeft ();
			_decideButton.interactable = AbleToDecide ();

			// The unit's power above the table value for its current level is kept as a bonus and
			// added to the table power at the target level; with power 120, table 100 now and 130
			// at the target, it shows 150.
			var currentEvoluteMaster = App.core.jobAttributeMasters [_unitVO.base_job_attribute_code] [_unitVO.job_level];
			var currentBonusPower = _unitVO.power - currentEvoluteMaster.power;

			var nextEvolutionMaster = App.core.jobAttributeMasters [_unitVO.base_job_attribute_code] [toLevel];
			var nextPower = nextEvolutionMaster.power;

			_afterPowerText.text = (currentBonusPower + nextPower).ToString ();
		}

		/// <summary>
		/// Adds what remains of the current level's requirement to the full requirement of each
		/// level in between; for job_level 2 and toLevel 4 this is table[2] - exp + table[3], and
		/// with toLevel equal to job_level + 1 the loop adds nothing.
		/// </summary>
		private int RequireMoney (int toLevel)
		{	
			var nextJobExpMasters = App.core.nextJobExpMasters;
			var requireMoney = nextJobExpMasters [_unitVO.exp_code] [_unitVO.job_level] - _unitVO.exp;
			for (int i = _unitVO.job_level + 1; i < toLevel; i++) {
				requireMoney += nextJobExpMasters [_unitVO.exp_code] [i];
			}
			return requireMoney;
		}

		#region ボタン
	
		public void OnClickMax ()
		{
			// Steps up one level at a time while the cap allows it and the cost of the next level
			// stays below the player's money, firing the level-change callback on each step.
			while (AbleToRight () && RequireMoney (_level.Value + 1) < App.core.playerVO.money) {
			
				UpdateData (_level.Value + 1);
				if (_onChangeLevel != null) {
					_onChangeLevel (_level.Value);
				}
			}
		}

		public void OnClickRight ()
		{
			_pushingRightButton = true;
			_updateTime = FIRST_UPDATE_TIME;
			OnRight ();
		}
		
		public void OnRight ()
		{		
			if (!AbleToRight ()) {
				return;
			}

			if (!_pushingRightButton) {
				return;
			}

			UpdateData (_level.Value + 1);
			if (_onChangeLevel != null) {
				_onChangeLevel (_level.Value);
			}			

			// Schedules the next step by method name; the delay goes 0.5, then 0.3, then about
			// 0.1, and stays clamped at 0.1 after that.
			Invoke ("OnRight", _updateTime);

			_updateTime -= 0.2f;
			if (MAX_UPDATE_TIME > _updateTime) {
				_updateTime = MAX_UPDATE_TIME;
			}
		}

		public void UpRight ()
		{
			// Cancels any pending repeat so that releasing the button stops the stepping at once.
			if (IsInvoking ("OnRight")) {
				CancelInvoke ("OnRight");
			}
			_pushingRightButton = false;
		}

		public void OnClickLeft ()
		{
			_updateTime = FIRST_UPDATE_TIME;
			_pushingLeftButton = true;
			OnLeft ();
		}
		
		/// <summary>
		/// Mirror of OnRight that steps down and stops at the floor set by AbleToLeft.
		/// </summary>
		public void OnLeft ()
		{
			if (!AbleToLeft ()) {
				return;
			}

			if (!_pushingLeftButton) {
				return;
			}

			UpdateData (_level.Value - 1);
			if (_onChangeLevel != null) {
				_onChangeLevel (_level.Value);
			}
						
			Invoke ("OnLeft", _updateTime);

			_updateTime -= 0.2f;
			if (MAX_UPDATE_TIME > _updateTime) {
				_updateTime = MAX_UPDATE_TIME;
			}
		}

		public void UpLeft ()
		{
			if (IsInvoking ("OnLeft")) {
				CancelInvoke ("OnLeft");
			}
			_pushingLeftButton = false;
		}
		
		public void OnClickDecide ()
		{
			// 操作できないタイミングでいろんなボタン押されて、ランクオーバーしたやつがいた時に対応
			if (!AbleToDecide ()) {
				return;
			}
			if (_onClickDecide != null) {
				_onClickDecide (_unitVO, _requireMoney.Value);
			}
			ScreenManager.Return ();
		}

		#endregion ボタン

		/// <summary>
		/// Runs the caller's close callback before the base class hides and disposes the screen.
		/// </summary>
		public override void Close ()
		{
			if (_onClose != null) {
				_onClose ();
			}

			base.Close ();
		}

		// 右のボタンが押せるかどうか	
		private bool AbleToRight ()
		{
			if (MaxLevel () <= _level.Value) {
				return false;
			}

			return true;
		}
		
		// 左のボタンが押せるかどうか
		private bool AbleToLeft ()
		{
			if (_level.Value <= _unitVO.job_level + 1) {
				return false;
			}
			
			return true;
		}

		// 決定が押せるかどうか
		private bool AbleToDecide ()
		{
			if (RequireMoney (_level.Value) > App.core.playerVO.money) {
				return false;
			}

			return true;
		}

		// 上限までいけるか
		private int MaxLevel ()
		{	
			// The cap is the lower of the unit's own max level and the player's rank; with
			// max_level 50 and rank 30, the right button stops at 30.
			int maxLevel = _unitVO.max_level;
			if (maxLevel > App.core.playerVO.rank) {
				maxLevel = App.core.playerVO.rank;
			}
			return maxLevel;
		}


	}
}
