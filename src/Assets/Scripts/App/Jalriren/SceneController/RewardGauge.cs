/*
 * Shows progress as a fill fraction and a "value/maxValue" label; for example, 3 of 4 fills 0.75
 * and reads 3/4.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController {
    public class RewardGauge : MonoBehaviour {
        [SerializeField]
        private Text rewardText;

        [SerializeField]
        private Image fillArea;

        public void SetRewardGauge (int value, int maxValue) {
            fillArea.fillAmount = (float) value / (float) maxValue;
            rewardText.text = value + "/" + maxValue;
        }
    }
}
