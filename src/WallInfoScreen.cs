/*
 * Screen for attacking a wall in a tower area. It shows the wall's HP and description and lists
 * the player's units, sorted and marked by whether they can attack. The player picks attackers and
 * sends the attack. Initialize fills the wall info, the unit list and the damage total in that
 * order, because the total reads the list that UpdateUnitScrollView builds. The decide button
 * sends the selected ids, enters the tower again, plays a cut-in and returns from the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using Jalriren.Sound;
using Jalriren.Util;
using Scenes.Shared;

using Scenes.UnitMenu.UnitsList;
using Jalriren.SceneController;

namespace Scenes.WorldMap {
    // 通路の情報を表示するScreen
    public class WallInfoScreen : ScreenBase {
        [SerializeField] GameObject _wallGO;
        [SerializeField] GameObject _hpGO;
        [SerializeField] Text _title;
        [SerializeField] Text _totalDamageText;
        [SerializeField] Transform _content;
        [SerializeField] GameObject _attackUnitListItemPrefab;
        [SerializeField] UnitsListScrollView _unitsListScrollView;
        [SerializeField] GameObject _wallResultWindowPrefab;
        [SerializeField] GameObject _attackWallCutInPrefab;

        // ソート用
        [SerializeField] Text _sortKindText;
        [SerializeField] Text _sortAcsendingText;
        [SerializeField] GameObject _sortWindowPrefab;

        AreaMasterVO _areaMasterVO;
        AreaVO _areaVO;
        TowerVO _towerVO;
        WallMasterVO _wallMasterVO;
        /// <summary>
        /// The unit list as last sorted for the scroll view; UpdateTotalDamage and the cut-in both
        /// read it.
        /// </summary>
        List<UnitVO> _unitVOs;
        /// <summary>
        /// Selected attackers keyed by unit id, each mapped to its row under _content; a unit
        /// counts as selected when its key is present.
        /// </summary>
        Dictionary<int, GameObject> _attackUnits = new Dictionary<int, GameObject>();
        Action _updateCallback;
        Action _closeScreenCallback;

        int _total_damage;
        [SerializeField] SEContainer _selectSE;
        public void Initialize (AreaMasterVO areaMasterVO, AreaVO areaVO, TowerVO towerVO, Action updateCallback, Action closeScreenCallback) {
            _areaMasterVO = areaMasterVO;
            _areaVO = areaVO;
            _towerVO = towerVO;
            _updateCallback = updateCallback;
            _closeScreenCallback = closeScreenCallback;

            _wallMasterVO = areaMasterVO.wall_master;
            _title.text = _wallMasterVO.name;

            // The wall kind overwrites the shared sort key: 1 sorts by HP, 2 by ATK and 3 by
            // MAG_ATK. Any other kind keeps the current setting.
            switch (_wallMasterVO.kind)
            {
            case 1: // 体力ソート
                SavableSingleton<SortStatus>.Instance.unit_sort_type =(int) UnitSortWindow.TYPE.HP;
                break;
            case 2: // 力ソート
                SavableSingleton<SortStatus>.Instance.unit_sort_type =(int) UnitSortWindow.TYPE.ATK;
                break;
            case 3: // 知恵ソート
                SavableSingleton<SortStatus>.Instance.unit_sort_type =(int) UnitSortWindow.TYPE.MAG_ATK;
                break;
            default:
                break;
            }

            SetWallInfo ();
            UpdateUnitScrollView (true);
            UpdateTotalDamage ();

        }

        private void SetWallInfo() {
            // With no area record the wall counts as undamaged. The gauge scales by the HP ratio,
            // so 300 of 1200 reads "300/1200" with the gauge at 0.25 of its width.
            var hp = _areaVO == null ? _wallMasterVO.hp : _areaVO.wall_hp;
            _hpGO.FindDeep("Value").GetComponent<Text> ().text = "" + hp + "/" + _wallMasterVO.hp;
            _hpGO.FindDeep ("Name").GetComponent<Text> ().text = _wallMasterVO.name;
            var per = (float)hp / (float)_wallMasterVO.hp;
            _hpGO.FindDeep ("Gauge").transform.localScale = new Vector3 (per,1f);

            _wallGO.FindDeep("Description").GetComponent<Text>().text = _wallMasterVO.description;
            _wallGO.FindDeep ("Icon").GetComponent<WallIcon> ().Initialize (_areaVO, _areaMasterVO.wall_master);
        }
        private void UpdateUnitScrollView(bool fixPos = true) {
            UnitSortWindow.SetSortText (_sortKindText, _sortAcsendingText);
            // Units that can attack come first. LINQ ordering is stable, so within each group the
            // sort window's order is kept.
            _unitVOs = UnitSortWindow.GetSortedList (App.core.unitVOs).OrderByDescending (a => CanUnitAttack(a) == 0).ToList ();
            var items = new List<UnitsListItemVO> ();
            foreach (var a in _unitVOs) {
                var item = new UnitsListItemVO ();
                item.unitVO = a;
                item.onClick = OnClickUnitsListItem;
                items.Add (item);

                // Code 0 leaves the row plain. Code 1 greys the row with a 戦闘不能 label in a
                // hex-coded colour, and code 2 greys it with a white 攻撃無効 label.
                switch (CanUnitAttack (a)) {
                    case 0:
                        item.color = Color.white;
                        item.overlayText = "";
                        break;
                    case 1:
                        item.color = Color.gray;
                        item.overlayText = "戦闘不能";
                        item.overlayTextColor = Utils.ConvertHexToColor (0xFA6565FF);
                        break;
                    case 2:
                        item.color = Color.gray;
                        item.overlayText = "攻撃無効";
                        item.overlayTextColor = Color.white;
                        break;
                    default:
                        break;
                }
            }
            _unitsListScrollView.Init (items, fixPos);
        }
        public void OnClickUnitsListItem (UnitVO vo) {
            // Units that cannot attack are ignored with no sound. Otherwise a tap adds the unit's
            // row, or removes it if the unit is already selected.
            if (CanUnitAttack (vo) != 0) {
                return;
            }
            _selectSE.PlaySE ();
            if (_attackUnits.Keys.Contains (vo.id)) {
                RemoveAttackUnit (vo);
            } else {
                CreateAttackUnit (vo);
            }
            UpdateTotalDamage ();
        }
        /// <summary>
        /// Returns 0 when the unit can attack, 1 when its tower record shows HP at or below zero,
        /// and 2 when its damage for this wall kind does not exceed required_power. Against a
        /// Physical wall the damage is the unit's current tower HP, or max_hp if it has no tower
        /// record. With required_power 500, an offence of 500 gives 2 and 501 gives 0. Any other
        /// wall kind leaves the damage at 0, which gives 2 whenever required_power is zero or more.
        /// </summary>
        private int CanUnitAttack(UnitVO unitVO) {
            var towerUnitVO = _towerVO.units.FirstOrDefault(a => a.unit_id == unitVO.id);
            if (towerUnitVO != null && towerUnitVO.hp <= 0) {
                return 1;
            }
            var damage = 0;
            switch (_wallMasterVO.kind)
            {
                case (int)WallKinds.Physical:
                    damage = towerUnitVO == null ? unitVO.max_hp : towerUnitVO.hp;
                    break;
                case (int)WallKinds.Jpunch:
                    damage = unitVO.physical_offence;
                    break;
                case (int)WallKinds.Magic:
                    damage = unitVO.magical_offence;
                    break;
            }


            if (damage <= _wallMasterVO.required_power) {
                return 2;
            }
            return 0;
        }
        private void CreateAttackUnit(UnitVO unitVO) {
            var towerUnitVO = _towerVO.units.FirstOrDefault(a => a.unit_id == unitVO.id);
            // The row is placed under _content relative to its parent and keyed by unit id, so
            // RemoveAttackUnit can find and destroy it.
            var go = Instantiate(_attackUnitListItemPrefab, _content, false);
            go.GetComponent<AttackUnitListItem> ().Initialize (unitVO, towerUnitVO, _wallMasterVO.kind);
            _attackUnits.Add (unitVO.id,go);
        }
        private void RemoveAttackUnit(UnitVO unitVO) {
            Destroy (_attackUnits [unitVO.id]);
            _attackUnits.Remove (unitVO.id);
        }
        private void UpdateTotalDamage() {
            // Sums each selected unit's stat minus required_power, with the stat chosen as in
            // CanUnitAttack: magical offences of 800 and 650 against 500 give 300 + 150 = 450.
            // Only units present in _unitVOs count, and any other wall kind leaves the total at 0.
            _total_damage = 0;
            switch (_wallMasterVO.kind)
            {
                case (int)WallKinds.Physical:
                    _total_damage = _unitVOs.Where(a => _attackUnits.Keys.Contains(a.id)).Select(_ => {
                        var towerUnitVO = _towerVO.units.FirstOrDefault(__ => __.unit_id == _.id);
                        // A unit without a tower record is converted from its UnitVO, and its HP
                        // is taken from that conversion.
                        if (towerUnitVO == null) {
                            towerUnitVO = TowerUnitVO.ConvertFromUnitVO (_);
                        }
                        return towerUnitVO;
                    }).Sum(a => a.hp - _wallMasterVO.required_power);
                    break;
                case (int)WallKinds.Jpunch:
                    _total_damage = _unitVOs.Where(a => _attackUnits.Keys.Contains(a.id)).Sum(a => a.physical_offence - _wallMasterVO.required_power);
                    break;
                case (int)WallKinds.Magic:
                    _total_damage = _unitVOs.Where(a => _attackUnits.Keys.Contains(a.id)).Sum(a => a.magical_offence - _wallMasterVO.required_power);
                    break;
            }
            _totalDamageText.text = _total_damage.ToString ();
        }
        public void OnClickDecideButton() {
            // With nothing selected, a confirm window asks the player to choose units and no
            // request is sent.
            if (_attackUnits.Count == 0) {
                WindowManager.OpenWithModal (ConfirmWindow.Build ("確認", "攻撃に参加させる式姫を選んでください。"));
                return;
            }

            var ids = _attackUnits.Keys.ToList ();
            App.proxy.towerProxy.AttackWall (_areaMasterVO.code, ids, vo => {
                // After the attack the tower is entered again. The cut-in then gets the unit for
                // the first sent id, the attack result and the total computed before sending, and
                // the screen returns.
                App.proxy.towerProxy.EnterTower (_towerVO.tower_code, towerVO => {
                    var cutin = Instantiate(_attackWallCutInPrefab, SceneLoader.Instance.cutInLayerGO.transform, false).GetComponent<AttackWallCutIn>();
                    var unit = _unitVOs.FirstOrDefault(a => a.id == ids.First());
                    cutin.Initialize(unit, _areaMasterVO, vo, _total_damage, _updateCallback);
                    ScreenManager.Return ();
                });
            });
        }
        public void OnClickSortButton() {
            var sortWindow = Instantiate(_sortWindowPrefab).GetComponent<UnitSortWindow>();
            // Choosing a sort in the window rebuilds the list in the new order.
            sortWindow.Initialize (() => {
                UpdateUnitScrollView ();
            });
            WindowManager.OpenWithModal(sortWindow);
        }
        public void OnClickSortAcsendingButton() {
            UnitSortWindow.SortAcsendingChange ();
            UpdateUnitScrollView ();

        }
        protected override void Dispose() {
            // The close callback runs before the base cleanup.
            _closeScreenCallback ();
            base.Dispose ();
        }
    }
}
