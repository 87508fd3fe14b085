/*
 * Shows the status screen after evolution: fills the stat panel with the pre-evolution unit,
 * animates the stat difference between the two units' master rows, plays the loaded voice, and
 * fades to black on a tap. Initialize hides the main overlay, and taps are ignored for the first 2
 * s. A later tap tweens _alpha to 1 over 0.4 s; the subscription made in Initialize copies each
 * value into the filter colour, and when the tween completes the overlay is shown again and the
 * screen returns.
 */
using System.Collections;
using Jalriren.Core;
using Jalriren.Sound;
using Jalriren.VO;
using UnityEngine;
using Scenes.Shared;
using Scenes.UnitMenu;
using UnityEngine.UI;
using UniRx;
using Jalriren.SceneController;

namespace Jalriren.SceneController
{
    public class EvolveStatusModule : MonoBehaviour
    {
        const float MOVE_UNIT_TIME = 0.4f;
        const float MOVE_DIFF_STATUS_TIME = 0.1f;
        UnitVO _unitVO;
        UnitVO _afterUnitVO;
        //------------------
        //ステータス表示
        [SerializeField] Text _jobName;
        [SerializeField] StatusAssignment _statusValues;
        [SerializeField] StatusAllocation _diffValues;
        //------------------
        [SerializeField] Image _blackFilterImage;
        bool _ableToClose;

        //------------------
        ReactiveProperty<float> _alpha = new ReactiveProperty<float>(0f);

        //  Methods
        //------------------
        public void Initialize(UnitVO unitVO, UnitVO afterUnitVO, string loadedVoicePath)
        {
            _unitVO = unitVO;
            _afterUnitVO = afterUnitVO;

            //  "unitVO"の情報をセットする。
            App.sceneLoader.mainOverlayGO.SetActive(false);
            _statusValues.SetData(unitVO);
            _jobName.text = unitVO.job_name;

            StartCoroutine(WaitAbleToClose());

            SoundManager.Instance.PlayVoice(loadedVoicePath);

            Animation();

            // A ReactiveProperty pushes its current value on subscribe, so the filter is set to
            // alpha 0 at once and then follows every tween step.
            _alpha.Subscribe((float a) =>
            {
                _blackFilterImage.color = new Color(0, 0, 0, a);
            });
        }

        //------------------
        private void Animation()
        {
            // Both rows come from master data, indexed first by base job attribute code and then
            // by job level, not from the unit objects' own stats.
            StatusVO before = App.core.jobAttributeMasters[_unitVO.base_job_attribute_code][_unitVO.job_level].statusVO;
            StatusVO after = App.core.jobAttributeMasters[_afterUnitVO.base_job_attribute_code][_afterUnitVO.job_level].statusVO;

            StatusVO diffStatusVO = StatusVO.GetDiffStatusVO(before, after);

            // The same 0.1 s value is passed for both timing arguments of the diff display.
            _diffValues.Initialize(diffStatusVO, MOVE_DIFF_STATUS_TIME, MOVE_DIFF_STATUS_TIME);
        }

        //------------------
        GoTween FadeAlpha(float alpha)
        {
            var config = new GoTweenConfig();
            // The tween drives the property named Value on _alpha toward the given alpha over
            // MOVE_UNIT_TIME.
            config.floatProp("Value", alpha);

            return Go.to(_alpha, MOVE_UNIT_TIME, config);
        }

        IEnumerator WaitAbleToClose()
        {
            yield return new WaitForSeconds(2f);
            _ableToClose = true;
        }

        public void OnClickScreen()
        {
            if (!_ableToClose)
            {
                // fade中はbackするのを防ぐ
                return;
            }
            // Cleared before the tween starts, so a second tap during the fade neither starts
            // another tween nor returns twice.
            _ableToClose = false;

            // 背景黒
            GoTween tween = FadeAlpha(1f);

            // 遷移先のシーンに移動
            tween.setOnCompleteHandler((t) =>
            {
                // The finished tween is destroyed before the screen is left.
                t.destroy();
                App.sceneLoader.mainOverlayGO.SetActive(true);
                ScreenManager.Return();
            });

            tween.play();
        }
    }
}
