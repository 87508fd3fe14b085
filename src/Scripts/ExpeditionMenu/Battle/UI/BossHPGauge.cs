/*
 * Shows a boss's HP bar, name and active buff icons. Init stores the boss data and shows the
 * gauge, and UpdateBossHPGauge then redraws the fill, the HP number and the icons from the stored
 * references. MaskSetting greys or restores the bar according to the kind of the current battle
 * target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Jalriren.VO;
using Jalriren.Battle.Unit;

namespace Jalriren.Battle.UI
{
    public class BossHPGauge : MonoBehaviour
    {
        [SerializeField] Scenes.ExpeditionMenu.Battle.BuffIconAsset buffIconAsset;
        private EnemyUnitVO bossUnit;
        private EnemyBattleUnit bossBattleUnit;

        [SerializeField] GameObject gauge;
        [SerializeField] Image hp;
        [SerializeField] Image gaugeFrame;
        [SerializeField] Text num;
        [SerializeField] Text unitName;

        [SerializeField] GameObject content;
        [SerializeField] RawImage icon;

        public void Init(EnemyUnitVO vo, EnemyBattleUnit unit)
        {
            bossUnit = vo;
            bossBattleUnit = unit;

            SetShow();

            unitName.text = bossUnit.name;
        }

        /// <summary>
        /// Swaps the boss references only. Unlike Init, it leaves the displayed name and the
        /// visibility unchanged.
        /// </summary>
        public void SetBoss(EnemyUnitVO vo, EnemyBattleUnit unit)
        {
            bossUnit = vo;
            bossBattleUnit = unit;
        }

        public void SetShow()
        {
            gameObject.SetActive(true);
        }

        public void SetHide()
        {
            gameObject.SetActive(false);
        }

        public bool IsShow()
        {
            return gameObject.activeSelf;
        }

        public void MaskSetting(BattleTarget battleTarget)
        {
            // Kinds 1, 2, 4, 6 and 7 grey the gauge. Kind 0 leaves its colors as they are. Kind 10
            // and any other kind restore white.
            switch (battleTarget.GetTargetKind())
            {
                case 10:
                    StopMask_Boss();
                    break;
                case 1:
                case 2:
                case 4:
                case 6:
                case 7:
                    StartMask_Boss();
                    break;
                case 0:
                    break;
                default:
                    StopMask_Boss();
                    break;
            }
        }

        public void UpdateBossHPGauge()
        {
            if (bossUnit != null)
            {
                // Casting to float first avoids integer division. For example, 250 of 1000 HP
                // gives a fill of 0.25 instead of 0.
                hp.fillAmount = (float)bossUnit.battle_real_hp / bossUnit.max_hp;
                num.text = string.Empty + bossUnit.battle_real_hp;
            }
            // The buff icons are rebuilt even when no boss data is set.
            UpdateBuff();
        }

        // ゲージをグレー表示に
        private void StartMask_Boss()
        {
            hp.color          = Color.gray;
            gaugeFrame.color  = Color.gray;
            unitName.color    = Color.gray;
        }

        // ゲージをグレー解除
        public void StopMask_Boss()
        {
            hp.color         = Color.white;
            gaugeFrame.color = Color.white;
            unitName.color   = Color.white;
        }

        private void UpdateBuff()
        {
            if (bossBattleUnit != null)
            {
                foreach (Transform child in content.transform)
                {
                    // Only active children are destroyed. Inactive children stay and are never
                    // rebuilt.
                    if (child.gameObject.activeSelf)
                    {
                        Destroy(child.gameObject);
                    }
                }

                if (bossBattleUnit._buffFrame != null)
                {
                    List<BattleBuffIcon> iconList = bossBattleUnit._buffFrame.buffIconList;
                    foreach (BattleBuffIcon i in iconList)
                    {
                        // The icon field acts as a template. Each copy is activated and gets the
                        // texture for its buff.
                        RawImage instantiatedIcon = Instantiate(icon);
                        string dummy = string.Empty;
                        // The name returned through the out parameter is discarded.
                        Texture2D tex = buffIconAsset.GetIcon(i.buff, out dummy);
                        instantiatedIcon.gameObject.SetActive(true);
                        // Passing false keeps the copy's local layout values when it is attached
                        // under the content.
                        instantiatedIcon.transform.SetParent(content.transform, false);
                        instantiatedIcon.texture = tex;
                    }
                }
            }
        }
    }
}
