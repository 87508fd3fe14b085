/*
 * Lets the player hold a button to pour money into a unit's experience and preview level-ups
 * before anything is committed. While the button is held, a per-frame subscription moves money
 * into _tmpExp and totals it in _totalUseMoney. Two reactive subscriptions keep the gauge and the
 * remaining-money text in step with those values. On release, the preview is tweened back and the
 * cost of the completed level-ups is reported through the onReleased callback. Initialize must run
 * before any press, because the per-frame code uses the unit and delegates it stores.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalriren.UI;
using UnityEngine.UI;
using System.Linq;

namespace Scenes.UnitMenu
{
	public class LevelUpModule : MonoBehaviour
	{
		[SerializeField] private ParticleSystem _moneyParticle;
		[SerializeField] private ParticleSystem _levelUpPerticle;
		[SerializeField] private ShadingButton _shadingButton;
		[SerializeField] private Image _gauge;
		[SerializeField] private Text _moneyText;
		[SerializeField] private Text _levelText;
		
		private UnitVO _unitVO;
		/// <summary>
		/// Preview experience toward the next level; it starts at the unit's own exp and restarts
		/// from 0 after each previewed level-up.
		/// </summary>
		private ReactiveProperty<float> _tmpExp = new ReactiveProperty<float>();
		private ReactiveProperty<float> _totalUseMoney = new ReactiveProperty<float>();
		/// <summary>
		/// Levels gained in the preview; job_level + _levelUpCnt is the level whose requirement
		/// drives the gauge and the spending.
		/// </summary>
		private int _levelUpCnt;
		private Action<UnitVO, int> _onReleased;
		private Action<int> _onLevelUpEffect;
		private IDisposable _gaugeSubscription;
		private IEnumerator _popLevelEnumerator;
		private IEnumerator _scaleEnumerator;
		
		void Awake()
		{
			_shadingButton.onPressed = OnPressed;
			_shadingButton.onReleased = OnReleased;
			_moneyParticle.Stop();
			_levelUpPerticle.Stop();
		}
		
		public void Initialize(UnitVO unitVO, Action<int> onLevelUpEffect, Action<UnitVO, int> onReleased)
		{
			_unitVO = unitVO;
			_tmpExp.Value = _unitVO.exp;
			_totalUseMoney.Value = 0;
			_levelUpCnt = 0;
			
			_onReleased = onReleased;
			_onLevelUpEffect = onLevelUpEffect;

			_tmpExp
				.Subscribe((value) =>
			{
				// Gauge fill is progress over the requirement for the previewed level, e.g. 250 of
				// 1000 gives 0.25.
				_gauge.fillAmount = (float)value / (float)App.core.nextJobExpMasters[_unitVO.exp_code][_unitVO.job_level + _levelUpCnt];
			});

			_totalUseMoney
				.Select((value) => string.Format("{0:#,0}", App.core.playerVO.money - value))
				.SubscribeToText(_moneyText);

			_levelText.text = "Lv" + unitVO.job_level;
		}

		public void UpdateData(UnitVO unitVO)
		{
			_unitVO = unitVO;
			_tmpExp.Value = _unitVO.exp;
			_totalUseMoney.Value = 0;
			_levelUpCnt = 0;
			
			_levelText.text = "Lv" + unitVO.job_level;
		}

		private void OnPressed()
		{
			_moneyParticle.Play();
			// Clears any earlier hold first, so a second press never stacks a second per-frame
			// subscription or scaling coroutine.
			Dispose();

			_gaugeSubscription = this.UpdateAsObservable().Subscribe(_ =>
			{
				var nextJobExpMasters = App.core.nextJobExpMasters;

				// Spending stops once the previewed level reaches the player's rank, when the next
				// level has no requirement, or when the money runs out.
				if (_unitVO.job_level + _levelUpCnt >= App.core.playerVO.rank) return;
				if (!nextJobExpMasters[_unitVO.exp_code].ContainsKey(_unitVO.job_level + _levelUpCnt)) return;
				if (App.core.playerVO.money - _totalUseMoney.Value <= 0) return;

				var usePlusMoney = UseMoneyPerSec() * Time.deltaTime;

				bool isLevelUp = false;
				// Caps this frame's spend at what finishes the level, so no surplus carries into
				// the next level.
				if (usePlusMoney >= nextJobExpMasters[_unitVO.exp_code][_unitVO.job_level + _levelUpCnt] - _tmpExp.Value)
				{
					usePlusMoney = nextJobExpMasters[_unitVO.exp_code][_unitVO.job_level + _levelUpCnt] - _tmpExp.Value;
					isLevelUp = true;
				}

				// Money wins over levelling: if the capped amount can't be afforded, only the
				// remaining money is spent and no level-up happens.
				if (App.core.playerVO.money - (_totalUseMoney.Value + usePlusMoney) < 0)
				{
					usePlusMoney = App.core.playerVO.money - _totalUseMoney.Value;
					isLevelUp = false;
				}

				if (isLevelUp)
				{
					// The count rises before _tmpExp resets, so the gauge subscription computes 0
					// against the new level's requirement.
					_levelUpCnt++;
					_tmpExp.Value = 0;
					_levelUpPerticle.Play();

					if (_popLevelEnumerator != null) StopCoroutine(_popLevelEnumerator);
					_popLevelEnumerator = PopLevel();
					StartCoroutine(_popLevelEnumerator);

					if (_onLevelUpEffect != null) _onLevelUpEffect(_levelUpCnt);
				}
				else
				{
					_tmpExp.Value += usePlusMoney;
				}
				_totalUseMoney.Value += usePlusMoney;
			});

			_scaleEnumerator = Scaling();
			StartCoroutine(_scaleEnumerator);
		}
		
		/// <summary>
		/// Pulses the money text vertically through 1.0, 1.2, 1.4, then 1.4, 1.2, 1.0 in 0.04 s
		/// steps, pauses 0.1 s, and loops until Dispose stops it.
		/// </summary>
		private IEnumerator Scaling()
		{
			var wait1 = new WaitForSeconds(0.1f);
			var wait2 = new WaitForSeconds(0.04f);
			
			for (;;)
			{
				for (int i = 0; i < 3; i++)
				{
					var scale = 1f + 0.2f * i;
					_moneyText.transform.localScale = new Vector3(1f, scale, 1f);
					yield return wait2;
				}
				
				for (int i = 0; i < 3; i++)
				{
					var scale = 1.4f - 0.2f * i;
					_moneyText.transform.localScale = new Vector3(1f, scale, 1f);
					yield return wait2;
				}
				yield return wait1;
			}
		}

		/// <summary>
		/// Shows the previewed level, then squashes the label to x 0.8 while stretching y to 3, and
		/// brings both back, ending at normal scale.
		/// </summary>
		private IEnumerator PopLevel()
		{
			var wait = new WaitForSeconds(0.02f);
			
			_levelText.text = "Lv" + (_unitVO.job_level + _levelUpCnt);
			for (int i = 0; i < 3; i++)
			{
				var scaleY = 1f + 1f * i;
				var scaleX = 1f - 0.1f * i;

				_levelText.transform.localScale = new Vector3(scaleX, scaleY, 1f);
				yield return wait;
			}

			for (int i = 0; i < 3; i++)
			{
				var scaleX = 0.8f + 0.1f * i;
				var scaleY = 3f - 1f * i;

				_levelText.transform.localScale = new Vector3(scaleX, scaleY, 1f);
				yield return wait;
			}
		}

		private void OnReleased()
		{
			Dispose();
			_moneyParticle.Stop();
			
			var moveMoney = 0f;
			var moveExp = 0;
			
			// With no completed level-up nothing is charged, and the gauge returns to the unit's
			// stored exp.
			if (_levelUpCnt == 0)
			{
				moveMoney = 0;
				moveExp = _unitVO.exp;
			}
			else
			{
				// Partial progress toward the next level is left out of the charge, e.g. 2500
				// spent with 300 in _tmpExp charges 2200, the cost of the completed levels.
				moveMoney = _totalUseMoney.Value - _tmpExp.Value;
				moveExp = 0;
			}
			
			var config = new GoTweenConfig();
			config.floatProp("Value", moveMoney);
			// Tweens the Value property over 0.1 s, so the money text and gauge animate back to
			// the committed figures.
			Go.to(_totalUseMoney, 0.1f, config);
			
			var config2 = new GoTweenConfig();
			config2.floatProp("Value", moveExp);
			Go.to(_tmpExp, 0.1f, config2);
			
			_onReleased(_unitVO, (int)moveMoney);
		}

		/// <summary>
		/// Spend per second is the next level's requirement times 1.0 plus 0.4 per previewed
		/// level-up, capped at 6; e.g. a 1000 requirement after 2 level-ups gives 1800, and the cap
		/// applies from the 13th. Returns 0 when the next level has no requirement.
		/// </summary>
		private float UseMoneyPerSec()
		{
			var nextJobExpMasters = App.core.nextJobExpMasters;
			
			if (!nextJobExpMasters[_unitVO.exp_code].ContainsKey(_unitVO.job_level + _levelUpCnt)) return 0;
			
			var level = (100f + 40f * _levelUpCnt) * 0.01f;
			if (level > 6f) level = 6f;

			return nextJobExpMasters[_unitVO.exp_code][_unitVO.job_level + _levelUpCnt] * level;
		}

		/// <summary>
		/// Stops the per-frame spending and both animations and resets both labels to normal scale;
		/// called on press and on release.
		/// </summary>
		private void Dispose()
		{
			if (_gaugeSubscription != null)
			{
				_gaugeSubscription.Dispose();
				_gaugeSubscription = null;
			}
			if (_scaleEnumerator != null) {
				StopCoroutine(_scaleEnumerator);
				_scaleEnumerator = null;
			}
			if (_popLevelEnumerator != null)
			{
				StopCoroutine(_popLevelEnumerator);
				_popLevelEnumerator = PopLevel();
			}
			_levelText.transform.localScale = new Vector3(1f, 1f, 1f);
			_moneyText.transform.localScale = new Vector3(1f, 1f, 1f);
		}
	}
}
