/*
 * Shows a unit's face, gained exp, level and exp gauge. Initialize binds two reactive properties
 * to the gauge fill and the level text and sets their starting values. GetExpTween walks through
 * the gained exp level by level, building a GoTweenChain that animates _expRatio. Each fill to
 * full resets the gauge, raises the shown level, plays the sound and spawns a level-up effect. The
 * chain is returned unplayed, so the caller decides when it runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.Util;
using Scenes.Shared;
using Jalriren.VO;

namespace Scenes.ExpeditionMenu.Result
{
    /// <summary>
    /// Ps4_バトル_02_リザルト_キャラ
    /// キャラ画像とLVアップゲージ
    /// </summary>
    public class BattleResultUnitListItem : MonoBehaviour
    {
        [SerializeField]
        GameObject _levelUpEffectPrefab;
        [SerializeField]
        UnitFaceIcon _unitFaceIcon;
        [SerializeField]
        Text _gainExpText;
        [SerializeField]
        Image _expGauge;
        [SerializeField]
        Text _levelText;

        UnitVO _unitVO;
        /// <summary>
        /// Gauge fill from 0 to 1; ExpGaugeTween animates it through its "Value" property by name.
        /// </summary>
        ReactiveProperty<float> _expRatio = new ReactiveProperty<float>(0f);
        /// <summary>
        /// Displayed level, separate from _unitVO.job_level so it can rise step by step during the
        /// animation.
        /// </summary>
        ReactiveProperty<int> _tmpLevel = new ReactiveProperty<int>(0);
        int _gainExp;

	    GoTweenChain _expTweenChain;


        /// <summary>
        /// Each call adds new subscriptions to both properties.
        /// </summary>
        public void Initialize(UnitVO unitVO, int gainExp)
        {
            _expRatio.Subscribe(a => _expGauge.fillAmount = a );
            _tmpLevel.Select(a => "Lv" + a).SubscribeToText(_levelText);

            _unitFaceIcon.Initialize(unitVO);
            _gainExpText.text = "+" + gainExp;

            _unitVO = unitVO;
            _gainExp = gainExp;
            _tmpLevel.Value = unitVO.job_level;
            // The starting fill is exp divided by the exp table entry for the current level, for
            // example exp 30 with 120 needed gives 0.25.
            _expRatio.Value = (float)unitVO.exp / (float)App.core.nextJobExpMasters[_unitVO.exp_code][unitVO.job_level];
        }

        /// <summary>
        /// Works on local copies, so _unitVO is never changed. Example: level 5, exp 80, 100
        /// needed, gain 50. Since 50 ≥ 20 remaining, the gauge fills over 0.5 s, the level becomes
        /// 6, the gain left is 30 and exp is 0. If 60 is then needed, the gauge moves to 0.5 over 1
        /// s.
        /// </summary>
        public GoTweenChain GetExpTween(SEContainer se)
		{
			GoTweenChain chain = new GoTweenChain();

            var gainExp = _gainExp;
            var currentEXP = _unitVO.exp;
            var currentLv = _unitVO.job_level;
            var nextEXPMasters = App.core.nextJobExpMasters[_unitVO.exp_code];

            while (gainExp > 0)
            {
                var currNextExp = nextEXPMasters[currentLv];
                var remainEXP = currNextExp - currentEXP;;

                // MAXなのでとまる
                if (_unitVO.max_level <= currentLv)
                {
                    var toEXP = currentEXP + gainExp;

                    // MAX未満 の場合はくるくるしないように調整
                    if (toEXP > currNextExp)
                    {
                        // For example, 100 needed, exp 90 and gain 50 would give 140, which is
                        // capped at 99, so the gauge stops at 0.99.
                        toEXP = currNextExp - 1;
                    }

					var tween0 = ExpGaugeTween((float)toEXP / (float)currNextExp, 1f);
					chain.append(tween0);

                    currentEXP = toEXP;
                    gainExp = 0;
                    // gainExp is now 0, so this continue ends the loop.
                    continue;
                }

                // LVアップまでで足りる
                if (gainExp >= remainEXP) 
                {
                    // 経験値ゲージいっぱいにする
					var tween = ExpGaugeTween(1f, 0.5f, () => {
						// 経験値0にリセット
						_expRatio.Value = 0f;

						// レベル上げアニメーション
						_tmpLevel.Value += 1;

						// SE
						se.PlaySE();

						CreateLevelUpLabel();
					});
					// A gain exactly equal to the remaining exp also counts as a level-up and
					// leaves 0 to carry over.
					chain.append(tween);

                    // レベルアップ
                    currentLv += 1;

                    // 経験値を足して0スタート
                    gainExp -= remainEXP;
                    // The next pass reads the exp table at the new level.
                    currentEXP = 0;
                }
                else
                {
                    // 到達値
                    var toEXP = currentEXP + gainExp;

					Action action = null;
					// A partial fill ends the animation, so it needs no completion action.
					var tween = ExpGaugeTween((float)toEXP / (float)currNextExp, 1f, action);
					chain.append(tween);

                    // 終わったので経験値足して終了
                    currentEXP += gainExp;
					gainExp = 0;
                }
            }

			chain.setOnCompleteHandler((t) => {
				chain.destroy();
			});

			return chain;
        }


        /// <summary>
        /// Tweens _expRatio.Value to toRatio over sec seconds; onComplete is optional and is
        /// skipped when null.
        /// </summary>
        GoTween ExpGaugeTween(float toRatio, float sec, Action onComplete = null)
        {
			var tweenConfig = new GoTweenConfig()
	            .floatProp("Value", toRatio);

			var tween = new GoTween(_expRatio, sec, tweenConfig);
			tween.setOnCompleteHandler((tw) => {
				if (onComplete != null)
				{
					onComplete();
				}
			});

			return tween;
        }

        /// <summary>
        /// The effect is parented to this item and is not destroyed here.
        /// </summary>
        void CreateLevelUpLabel()
        {
            var go = Instantiate(_levelUpEffectPrefab).transform;
            go.transform.SetParent(transform, false);
        }
    }
}
