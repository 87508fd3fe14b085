/*
 * Keeps a scrollable list of party rows and a pull-out info panel in the battle HUD. Initialize
 * hands it the shared party list. After that, Update creates a PartyInfo row the first time each
 * joined party appears, refreshes the rows afterwards, and keeps the info button aligned with the
 * panel's vertical position. OnOpenButtonClick toggles the panel with short slide tweens, and
 * SlideOut deactivates the panel once its tween completes.
 */
using Jalriren.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.Battle.UI
{
    public class PartyInfoManager : MonoBehaviour
    {
        public GameObject partyInfoPanelGO;
        public ScrollRect scrollRect;
        public GameObject prefabPartyInfo;
        public GameObject infoButton;

        private List<BattlePartyVO> _battlePartyVOList;
        private List<PartyInfo> _partyInfoList = new List<PartyInfo>();

        //ドラッグ可能範囲取得の為にpartyInfoPanel描画下限ラインを決める係数
        private readonly static float INFO_PANEL_LIMIT = -500.0f;

        //infoButtonを引っ張ってくる係数
        private readonly static float INFO_BUTTON_OFFSET = 183.0f;

        //infoButtonが戻ってくる位置
        private readonly static float INFO_BUTTON_BASE_POS_Y = -317.0f;

		public void Initialize(List<BattlePartyVO> battlePartyVOList)
		{
            // Until this is called, Update does nothing.
            this._battlePartyVOList = battlePartyVOList;
		}

        void Update()
        {
            //パーティー情報が設定されていなかったら処理終了
            if(this._battlePartyVOList == null)
            {
                return;
            }

            //設定されているパーティー情報数分ループ
            foreach(var vo in _battlePartyVOList)
            {
                //参加しているパーティーのみ表示
                if(vo.bBattleJoinParty)
                {
                    //すでにパーティー情報が作成されているかを取得
                    var existPlayerNames = from x in _partyInfoList
                                           select x.battlePartyVO.player_id;

                    //仮になければPartyInfoを作る
                    if (!existPlayerNames.Contains(vo.player_id))
                    {
                        // The query above collects player ids, so a row is built only for a player
                        // id that has no row yet, and each player gets at most one row.
                        var partyInfo = BuildPartyInfo(vo);
                        _partyInfoList.Add(partyInfo);
                        // worldPositionStays false keeps the prefab's local layout values under
                        // the scroll content.
                        partyInfo.transform.SetParent(scrollRect.content.transform, false);
                    }
                    //あればPartyInfoを更新する
                    else
                    {
                        foreach(var info in _partyInfoList)
                        {
                            // Every row is refreshed once for each joined party that already has a
                            // row, so with three such parties each row is checked three times per
                            // frame.
                            info.UpdatePartyInfo();
                        }
                    }
                }
            }

            {
                // mainPanelのposYを取得
                var panelRT = partyInfoPanelGO.GetComponent<RectTransform>();

                // 引っ張っていい範囲を制限
                if(panelRT.localPosition.y >= INFO_PANEL_LIMIT)
                {
                    // infoButtonを引っ張る
                    var infoButtonPos = infoButton.transform.localPosition;
                    // The button tracks the panel: a panel at y = -200 puts it at -200 + 183 =
                    // -17. At the limit, -500 + 183 = -317, which equals the base position used
                    // below.
                    infoButtonPos.y = panelRT.localPosition.y + INFO_BUTTON_OFFSET;
                    infoButton.transform.localPosition = infoButtonPos;
                }
                else if (panelRT.localPosition.y < INFO_PANEL_LIMIT)
                {
                    // infoButtonの返しアニメ
                    if (infoButton.transform.localPosition.y > INFO_BUTTON_BASE_POS_Y)
                    {
                        var infoButtonPos = infoButton.transform.localPosition;
                        infoButtonPos.y = INFO_BUTTON_BASE_POS_Y;
                        infoButton.transform.localPosition = infoButtonPos;
                    }
                }
            }
        }

        /// <summary>
        /// PartyInfoを作る
        /// </summary>
        /// <param name="battlePartyVO"></param>
        /// <returns></returns>
        public PartyInfo BuildPartyInfo(BattlePartyVO battlePartyVO)
        {
            // The prefab must carry a PartyInfo component, or GetComponent returns null and
            // Initialize throws.
            var loaded_pi = UnityEngine.Object.Instantiate(prefabPartyInfo);

            var partyInfo = loaded_pi.GetComponent<PartyInfo>();
            partyInfo.Initialize(battlePartyVO);

            return partyInfo;
        }

        /// <summary>
        /// このギミックが破棄されたとき
        /// </summary>
        void OnDestroy()
        {
            _battlePartyVOList = null;
            // Clearing the list drops the references only; the row objects are not destroyed here.
            _partyInfoList.Clear();
        }

        /// <summary>
        /// 隠す
        /// </summary>
        public void SlideOut()
        {
            if(!partyInfoPanelGO.activeSelf)
            {
                return;
            }

            //スライドアウト
            var panelRT = partyInfoPanelGO.GetComponent<RectTransform>();

            // The slide targets use opposite offsets of the panel height: below for sliding out,
            // above for sliding in.
            var panelOutPos = new Vector3(0,panelRT.rect.height * -1);

            panelRT.localPositionTo(0.1f, panelOutPos, true).setOnCompleteHandler( tween =>
            {
                // The panel is deactivated only after the 0.1 second tween finishes, so activeSelf
                // stays true during the slide.
                partyInfoPanelGO.SetActive(false);                
            });
        }

        /// <summary>
        /// 表示する
        /// </summary>
        private void SlideIn()
        {
            if(partyInfoPanelGO.activeSelf)
            {
                return;
            }

            // Activated before tweening so the slide is visible and further clicks slide it out.
            partyInfoPanelGO.SetActive(true);

            //スライドイン
            var panelRT = partyInfoPanelGO.GetComponent<RectTransform>();

            var panelInPos = new Vector3(0, panelRT.rect.height);

            panelRT.localPositionTo(0.1f, panelInPos, true);
        }

        public void OnOpenButtonClick()
        {
            if (partyInfoPanelGO.activeSelf)
            {
                SlideOut();
            }
            else
            {
                SlideIn();
            }
        }
    }
}
