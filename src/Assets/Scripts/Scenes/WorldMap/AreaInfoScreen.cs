/*
 * Fills an area detail screen for one area: the title, up to three mission texts with clear marks,
 * the enemy units and drop items gathered from the area's enemy groups, the AP and party
 * requirements, and a detail window for one enemy. Initialize stores the region, area and tower
 * and skips mission data for area kind 2. It then calls SetAreaWindow, which builds the enemy and
 * drop lists that SetEnemyWindow and the arrow buttons read, so it must run before them. Clicking
 * an enemy swaps the detail window, the next button opens party select with the same data, and the
 * drop-count toggle is saved and pushed to every drop icon.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Shared;

namespace Scenes.WorldMap {
    public class AreaInfoScreen : ScreenBase {
        [SerializeField]
        private Text _title;
        [SerializeField]
        private GameObject _enemyIconGO;
        [SerializeField]
        private GameObject _missionListGO;
        [SerializeField]
        private GameObject _enemyListGO;
        [SerializeField]
        private GameObject _dropListGO;
        [SerializeField]
        private GameObject _requirementGO;
        [SerializeField]
        private GameObject _enemyWindowGO;
        [SerializeField]
        private GameObject _iconListItemPrefab;
        [SerializeField]
        private GameObject _partySelectScreenPrefab;
        [SerializeField]
        private GameObject _dispDropNumButton;
        [SerializeField]
        private Text _dispDropNumText;

        /// <summary>
        /// Holds the drop icons made by SetDropList; the drop-count toggle walks this list to
        /// refresh each one.
        /// </summary>
        private List<AreaInfoIconListItem> _itemIconList = new List<AreaInfoIconListItem>();
        /// <summary>
        /// Holds the enemy icons made by SetEnemyList; each enemy click clears the cursors through
        /// this list.
        /// </summary>
        private List<AreaInfoIconListItem> _enemyIconList = new List<AreaInfoIconListItem>();
        GameObject _enemyListArrowRight;
        GameObject _dropListArrowRight;

        RegionMasterVO _regionMasterVO;
        AreaMasterVO _areaMasterVO;
        TowerVO _towerVO;
        AreaVO _areaVO;
        MissionMasterVO _missionMasterVO;
        List<EnemyUnitMasterVO> _enemyUnitMasterVOs;
        List<DropItem> _dropItems;
        

        System.Action _closeWindowAction;
        System.Action _useSpeedTicketCallBack;

        /// <summary>
        /// Number of icons a list shows before its right arrow is needed.
        /// </summary>
        const int LIST_COUNT = 5;

        public void Initialize(RegionMasterVO regionMasterVO, AreaMasterVO areaMasterVO, TowerVO towerVO, System.Action closeWindowAction, System.Action useSpeedTicketCallBack = null) {

            _regionMasterVO = regionMasterVO;
            _areaMasterVO = areaMasterVO;
            _towerVO = towerVO;

            if (regionMasterVO.kind == 3) {
                // キャラマップはドロップ数は非表示
                _dispDropNumButton.SetActive(false);
            }
         
            // For kind 2 areas, _areaVO and _missionMasterVO stay null and the hidden mission list
            // makes SetAreaWindow skip SetMissionList.
            if (areaMasterVO.kind == 2) {
                _missionListGO.SetActive(false);
            } else {
                _areaVO =
                    App.core.playerVO.areas.Where(
                        a => a.area_code == _areaMasterVO.code).FirstOrDefault();

                // TryGetValue leaves _missionMasterVO null for an unknown mission code, which
                // SetMissionList shows as empty text.
                App.core.missionMasters.TryGetValue(_areaMasterVO.mission_code, out _missionMasterVO);
            }
            
            SetAreaWindow ();
            // _enemyUnitMasterVOs is only filled inside SetAreaWindow, so this call must follow
            // it; Last throws if the area's groups yield no units.
            SetEnemyWindow (_enemyUnitMasterVOs.Last ());
            _closeWindowAction = closeWindowAction;
            _useSpeedTicketCallBack = useSpeedTicketCallBack;
        
            _dispDropNumText.text = (SavableSingleton<DispDropItemNum>.Instance.is_disp ? "ON": "OFF");
        }

        void SetAreaWindow () {
           
            _title.text = _regionMasterVO.name + " " + _areaMasterVO.name;
            // Widens the title rect to the text's preferred width and keeps its height.
            _title.GetRectTransform().sizeDelta = new Vector2(_title.preferredWidth, _title.GetRectTransform().sizeDelta.y);

            if (_missionListGO.activeSelf) {
                SetMissionList ();                
            }

            var enemyGroupVOs = App.core.enemyGroupMasterVOs.Where( a => _areaMasterVO.enemy_group_codes.Contains(a.Key)).Select(a => a.Value).ToList();
                       
            // Keeps every unit whose key appears in any of the area's groups; the order follows
            // enumeration of enemyUnitMasterDic, not the groups.
            _enemyUnitMasterVOs = App.core.enemyUnitMasterDic
				.Where (a => enemyGroupVOs.SelectMany (__ => __.enemy_unit_codes).Distinct ().Contains(a.Key)).Select(a => a.Value).ToList();
                
            // Distinct removes only entries equal under DropItem's own equality; the loop below
            // then reduces to one entry per item_code.
            _dropItems = enemyGroupVOs.SelectMany(a => a.drop_item_array).Distinct().ToList();

            
            // For each item_code this keeps the entry with the highest drop_ratio. Example: A(code
            // 5, ratio 0.2) at index 0 and B(code 5, 0.5) at index 1. Since 0.2 is not greater, A
            // is removed, i drops to -1 and the break restarts at index 0, which is now B. On
            // equal ratios the earlier entry is the one removed.
            for (int i = 0; i < _dropItems.Count; i++) {
                for (int j = i+1; j < _dropItems.Count; j++) {
                    if (_dropItems[i].item_code == _dropItems [j].item_code) {
                        if (_dropItems [i].drop_ratio > _dropItems [j].drop_ratio) {

                            // j-- so the entry shifted into slot j is still compared.
                            _dropItems.RemoveAt (j);
                            j--;
                        } else {
                            // i-- with break restarts the outer pass at the same index, which now
                            // holds the next entry.
                            _dropItems.RemoveAt (i);
                            i--;
                            break;
                        }
                    }
                }
            }

            // The main enemy icon and its click handler both use the last unit in the list, the
            // same unit Initialize shows in the detail window.
            _enemyIconGO.GetComponent<EnemyUnitIcon> ().Initialize (_enemyUnitMasterVOs.Last ());
            _enemyIconGO.GetComponent<Button> ().onClick.AddListener (() => {
                OnClickEnemyIcon (_enemyUnitMasterVOs.Last ());
            });

            
            SetEnemyList ( _enemyUnitMasterVOs );

            SetDropList (_dropItems);
            // isActiveIgnore lets FindDeep find the arrows while they are hidden; both start
            // hidden and SetArrowButton decides.
            _enemyListArrowRight = _enemyListGO.FindDeep ("Right", isActiveIgnore: true);
            _enemyListArrowRight.SetActive (false);
            
            _dropListArrowRight = _dropListGO.FindDeep ("Right", isActiveIgnore: true);
            _dropListArrowRight.SetActive (false);
            
            SetArrowButton ();

            var apGO = _requirementGO.FindDeep ("Ap");
            var partyGO = _requirementGO.FindDeep ("Party");
            apGO.FindDeep ("Value").GetComponent<Text> ().text = _areaMasterVO.required_ap.ToString ();
            partyGO.FindDeep ("Value").GetComponent<Text> ().text = _areaMasterVO.party_num.ToString ();
        }

        void SetMissionList () {
            
            // Mission slots are fixed at three, named Mission1 to Mission3. Each gets its text and
            // a cherry mark when the player's area record shows that mission finished.
            for (int missionCode = 1; missionCode <= 3; missionCode++) {
                var missionGO = _missionListGO.FindDeep ("Mission" + missionCode);            

                var text = _missionMasterVO == null ? string.Empty : _missionMasterVO.MissionText(missionCode);
                var finishActive = _areaVO != null && _areaVO.IsFinishedMission(missionCode);

                missionGO.FindDeep("Text").GetComponent<Text>().text = text;
                missionGO.FindDeep("CherryIcon", isActiveIgnore: true).SetActive (finishActive);
            }

        }

        void SetEnemyList (List<EnemyUnitMasterVO> enemyUnitMasterVOs) {
            
            // Unity defers Destroy to the end of the frame, so the old rows are still children
            // while the new ones are added.
            foreach (Transform transform in _enemyListGO.FindDeep("Content").transform) {
                GameObject.Destroy (transform.gameObject);
            }

            foreach (EnemyUnitMasterVO vo in enemyUnitMasterVOs) {
                var itemGO = GameObject.Instantiate (_iconListItemPrefab).transform;
                // The local copy gives each click handler its own unit to show.
                EnemyUnitMasterVO enemyVO = vo;
                itemGO.GetComponent<AreaInfoIconListItem> ().Initialize (vo, () => {
                            OnClickEnemyIcon (enemyVO);    
                        });
                
                itemGO.transform.SetParent (_enemyListGO.FindDeep ("Content").transform, false);
                _enemyIconList.Add (itemGO.GetComponent<AreaInfoIconListItem> ());
            }
            // The cursor starts on the last unit, the one shown in the detail window.
            _enemyIconList.Last().SelectedCursorActive(true);
        }

        void SetDropList (List<DropItem> dropItems) {
            foreach (Transform transform in _dropListGO.FindDeep("Content").transform) {
                GameObject.Destroy (transform.gameObject);
            }
            foreach (DropItem vo in dropItems) {
                
                var itemGO = GameObject.Instantiate (_iconListItemPrefab).transform;
                _itemIconList.Add (itemGO.GetComponent<AreaInfoIconListItem> ());
                
                itemGO.GetComponent<AreaInfoIconListItem> ().Initialize (vo);
                itemGO.SetParent (_dropListGO.FindDeep ("Content").transform, false);
            }
        }

        void SetArrowButton () {
            // Example: with 6 units and LIST_COUNT 5 the enemy arrow shows; with 5 or fewer it
            // stays hidden.
            _enemyListArrowRight.SetActive (_enemyUnitMasterVOs.Count > LIST_COUNT);
            _dropListArrowRight.SetActive (_dropItems.Count > LIST_COUNT);
        }

        void SetEnemyWindow (EnemyUnitMasterVO vo) {

            var statusGO = _enemyWindowGO.FindDeep ("Status");
            var infoGO = _enemyWindowGO.FindDeep ("Info");

            _enemyWindowGO.FindDeep ("EnemyIcon").GetComponent<EnemyUnitIcon> ().Initialize (vo);

            statusGO.FindDeep ("Name").GetComponent<Text> ().text = vo.name;
            if(GameInfoVO.TRIBE_KIND_LABEL.Count >= vo.tribe_kind)
                statusGO.FindDeep ("Kind").GetComponent<Text> ().text = "種族：" + GameInfoVO.TRIBE_KIND_LABEL[vo.tribe_kind];
            statusGO.FindDeep ("EnemyResistance").GetComponent<EnemyResistance> ().Initialize (vo);
            infoGO.FindDeep ("Body").GetComponent<Text> ().text = vo.description;
        }

        // icon@click
        public void OnClickEnemyIcon (EnemyUnitMasterVO vo) {
            // Every cursor goes off, including the clicked row's; only the detail window changes.
            foreach (AreaInfoIconListItem item in _enemyIconList) {
                item.SelectedCursorActive(false);
            }
            SetEnemyWindow (vo);
        }

        // nextbutton@click
        public void OnClickNextButton () {
            var partyGO = GameObject.Instantiate (_partySelectScreenPrefab).GetComponent<PartySelectScreen> ();
            // Passes the tower and the speed-ticket callback through unchanged to party select.
            partyGO.Initialize (_regionMasterVO, _areaMasterVO, _useSpeedTicketCallBack, _towerVO);
            
            ScreenManager.Open (partyGO);
        }

        public void OnClickCloseEnemyWindowButton () {
            _enemyWindowGO.SetActive (false);
        }

        public void OnClickDispDropNumButton() {
            // Flips and saves the shared drop-count setting. Only drop icons are asked to redraw;
            // enemy icons are left as they are.
            SavableSingleton<DispDropItemNum>.Instance.is_disp = !SavableSingleton<DispDropItemNum>.Instance.is_disp;
            SavableSingleton<DispDropItemNum>.Instance.Save ();

            _dispDropNumText.text = (SavableSingleton<DispDropItemNum>.Instance.is_disp ? "ON": "OFF");

            foreach(var item in _itemIconList) {
                item.SetDropItemNum ();
            }
        }

       protected override void Dispose () {
            // Runs the close callback stored by Initialize before the base cleanup; it is invoked
            // without a null check, so Initialize must be given one.
            _closeWindowAction();
            base.Dispose ();
        }
    }
}
