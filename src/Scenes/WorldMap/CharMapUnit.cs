/*
 * Fills one world-map cell for a region's unit. It shows the face icon, the job name, the katagami
 * count against required_soul_num_to_evolve, a frame and three counter icons chosen by
 * enterable_count, and the katagami icon. It also turns on the badge when an area of the region
 * has positive reward_power, no received reward on record, and ableToEnter set. Initialize is the
 * only entry point and keeps the region in _regionVO. With no unitVO it logs an error and leaves
 * the UI as it was.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Scenes.WorldMap
{
    public class CharMapUnit : MonoBehaviour
    {
        /// <summary>
        /// Number of counter icons filled in Initialize, so _counters needs at least this many
        /// entries.
        /// </summary>
        static int MAX_SHIKIHIME_AREA_ENTERABLE_COUNT = 3;
        /// <summary>
        /// 式姫のアイコン画像
        /// </summary>
        [SerializeField]
        UnitFaceIcon _unitFaceIcon;
        /// <summary>
        /// 式姫の名前
        /// </summary>
        [SerializeField]
        Text _jobNameText;
        /// <summary>
        /// 型紙の取得枚数
        /// </summary>
        [SerializeField]
        Text _katagamiNumText;
        /// <summary>
        /// 型紙枠
        /// </summary>
        [SerializeField]
        KatagamiIcon _katagamiIcon;
        /// <summary>
        /// バッジ
        /// </summary>
        [SerializeField]
        GameObject _badge;
        /// <summary>
        /// 4種類の枠が作成可能な枠の背景
        /// </summary>
        [SerializeField]
        Image _frame;
        /// <summary>
        /// └ 枠内にある小さいアイコン3つ（3色）
        /// </summary>
        [SerializeField]
        List<RawImage> _counters;

        public RegionVO _regionVO;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="regionVO">領域Vo.</param>
        public void Initialize(RegionVO regionVO)
        {
            // Set before the null check, so _regionVO holds the region even when the rest of the
            // setup is skipped.
            _regionVO = regionVO;
            UnitVO unitVO = regionVO.unitVO;
            if (unitVO == null)
            {
                Debug.LogError("指定された式姫を所持してません: region_code=" + regionVO.master.code);
                return;
            }

            this._unitFaceIcon.Initialize(unitVO, 0, null, null);
            this._jobNameText.text = unitVO.job_name;
            // For example, 12 katagami with 30 required shows "12／30".
            this._katagamiNumText.text = regionVO.katagami_num + "／" + unitVO.required_soul_num_to_evolve;

            // A count of zero picks frame sprite 0, and any other count picks sprite 1.
            if (regionVO.enterable_count == 0)
            {
                // 攻略不可
                this._frame.sprite = SceneLoader.Instance.uiAssets._charMapFrame[0];
            }
            else
            {
                // 攻略可能
                this._frame.sprite = SceneLoader.Instance.uiAssets._charMapFrame[1];
            }

            for (int i = 0; i < MAX_SHIKIHIME_AREA_ENTERABLE_COUNT; i++)
            {
                // Counters 0 to enterable_count-1 get texture 1 and the rest get texture 0. With
                // enterable_count 2 the three icons read 1, 1, 0, and counts of 3 or more fill all
                // three.
                if (i + 1 > regionVO.enterable_count)
                {
                    this._counters[i].texture = SceneLoader.Instance.uiAssets._enterableCounterIcon[0];
                }
                else
                {
                    this._counters[i].texture = SceneLoader.Instance.uiAssets._enterableCounterIcon[1];
                }
            }

            this._katagamiIcon.Initialize(unitVO);

            if (this._badge != null)
            {
                // Reset first so a reused cell does not keep a badge from an earlier region.
                this._badge.SetActive(false);// 初期化

                // 攻略可能エリアを探す
                List<AreaMasterVO> ableToEnterAreaVO = App.core.areaMasterDic.Values
                .Where(vo => vo.region_code == regionVO.master.code)
                .ToList();

                foreach (AreaMasterVO vo in ableToEnterAreaVO)
                {
                    // Areas without positive reward_power never light the badge.
                    if (vo.reward_power <= 0)
                    {
                        continue;
                    }

                    // 報酬を受け取ったことがあるかのチェック
                    AreaVO areaVO = App.core.playerVO.areas.Find(a => a.area_code == vo.code);
                    // An area missing from playerVO.areas counts as not yet rewarded.
                    if (areaVO != null && areaVO.is_received_reward)
                    {
                        continue;
                    }

                    // The first area that passes every check lights the badge and stops the
                    // search.
                    if (vo.ableToEnter)
                    {
                        _badge.SetActive(true);
                        break;
                    }
                }
            }
        }
    }
}
