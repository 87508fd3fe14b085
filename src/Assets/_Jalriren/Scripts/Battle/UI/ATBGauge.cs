/*
 * Draws a unit's ATB gauge as a partial ring fill with a rotating needle. Initialize binds the
 * unit info and shows both parts, UpdateGauge reads the unit's state each time it is called, and
 * Clear hides both parts at zero. All of these go through SetATBGauge, which maps a 0–1 value onto
 * the fill and the needle angle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Jalriren.Core;
using Jalriren.VO;
using Jalriren.Util;
using Jalriren.SceneController;
using Jalriren.Battle.Unit;

namespace Jalriren.Battle.UI
{
    public class ATBGauge : MonoBehaviour
    {
        [SerializeField]
        private Image _gaugeImage;
        [SerializeField]
        private RectTransform _stickRT;
        [SerializeField]
        private Image _flashImage;

        private GoTweenConfig _flashConfig;
        private PlayerBattleUnitInfo _unitInfo;

        private void Awake()
        {
            _flashConfig = new GoTweenConfig();
            _flashConfig.colorProp("color", Color.white, false);
        }

        // Init
        public void Initialize(PlayerBattleUnitInfo a_unitInfo)
        {
            _unitInfo = a_unitInfo;

            _stickRT.gameObject.SetActive(true);
            _gaugeImage.gameObject.SetActive(true);
        }

        // Clear
        public void Clear()
        {
            SetATBGauge(0.0f);
            _stickRT.gameObject.SetActive(false);
            _gaugeImage.gameObject.SetActive(false);
        }

        // Refresh
        public void UpdateGauge()
        {
            // A dead unit shows an empty gauge, and a stunned unit shows a full gauge whatever its
            // real charge.
            if (_unitInfo.alive)
            {
                if (_unitInfo.hasStun)
                {
                    SetATBGauge(1.0f);
                }
                else
                {
                    SetATBGauge(_unitInfo.nowATBPercent);
                }
            }
            else
            {
                SetATBGauge(0.0f);
            }
        }
        
        private void SetATBGauge(float percent)
        {
            // Only a quarter to three quarters of the image is filled. A value of 0 gives 0.25,
            // 0.5 gives 0.5 and 1 gives 0.75. The needle turns from 45° at 0, through 0° at 0.5,
            // to -45° at 1.
            _gaugeImage.fillAmount = 0.25f + 0.5f * percent;
            _stickRT.localRotation = Quaternion.Euler(0, 0, 45 - 90 * percent);
        }

        public void Flash()
        {
            return;
        }
    }
}
