/*
 * Shows one unit's face, job colour frame, HP and MP gauges and a dead marker in a party-list row.
 * The gauges and marker are redrawn every frame from the bound unit.
 */
using Jalriren.UI;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
    public class PartyInfoFace : MonoBehaviour
    {
        public RawImage faceImage;
        public Image hpGauge;
        public Image mpGauge;
        public RawImage colorFrame;
        public GameObject deadIcon;

        private UnitVO _unitVO;

        public void Init(GameObject faceGO, PartyInfo partyInfo, UnitVO unitVO)
        {
            _unitVO = unitVO;

            // アイコン画像があれば差し替える
            Texture2D tex = BattleAssets.Instance.GetAsset<Texture2D>(unitVO.face_icon_image_path);
            // If the texture is not found, the image set on the prefab is kept.
            if(tex != null)
            {
                faceImage.texture = tex;
            }

            // カラーフレーム
            colorFrame.color = UIConstValues.COLOR_JOB[unitVO.job_kind];
        }

        /// <summary>
        /// HP reads battle_real_hp while MP reads real_mp, both divided as floats, so a zero max
        /// gives infinity or NaN. The dead icon is flipped only when it disagrees with alive, so it
        /// shows exactly while the unit is dead.
        /// </summary>
        public void Update()
        {
            if(_unitVO == null)
            {
                return;
            }
            // hp
            hpGauge.fillAmount = (float)_unitVO.battle_real_hp / (float)_unitVO.max_hp;

            // mp
            mpGauge.fillAmount = (float)_unitVO.real_mp / (float)_unitVO.max_mp;

            // 生死チェック
            if (deadIcon.activeSelf == _unitVO.alive)
            {
                // 反転させる
                deadIcon.SetActive(!deadIcon.activeSelf);
            }
        }

        void OnDestroy()
        {
            _unitVO = null;
        }
    }

}
