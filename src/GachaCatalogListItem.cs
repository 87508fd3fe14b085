/*
 * Fills one row of a gacha catalog list with the entry's drop rate as a percentage, its name, and
 * an icon chosen by the item kind. Child objects are found by name on first use and cached.
 * Initialize writes every visible value and stores an optional callback, which OnClickDetailButton
 * runs later. Entries of the ShikihimeExp kind show a unit face icon and a detail button. All
 * other kinds show an item icon and hide the detail button.
 */
using System;
using System.Linq;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using Scenes.Shared;

namespace Scenes.Gacha {
    public class GachaCatalogListItem : MonoBehaviour {
        private GameObject _unitFaceIconGO;
        private GameObject _itemIconGO;
        private GameObject _nameGO;
        private GameObject _valueGO;
        private GameObject _detailButtonGO;

        private System.Action _onClickDetailButton;

        /// <summary>
        /// Each accessor here searches the children with FindDeep on first use and caches the
        /// result; a child that is not found stays null and is searched for again on every access.
        /// </summary>
        private GameObject unitFaceIconGO {
            get {
                if (_unitFaceIconGO == null) {
                    _unitFaceIconGO = this.FindDeep ("UnitFaceIcon");
                }
                return _unitFaceIconGO;
            }
        }
        private GameObject itemIconGO {
            get {
                if (_itemIconGO == null) {
                    _itemIconGO = this.FindDeep ("ItemIcon");
                }
                return _itemIconGO;
            }
        }
        private GameObject nameGO {
            get {
                if (_nameGO == null) {
                    _nameGO = this.FindDeep ("Name");
                }
                return _nameGO;
            }
        }
        private GameObject valueGO {
            get {
                if (_valueGO == null) {
                    _valueGO = this.FindDeep ("Value");
                }
                return _valueGO;
            }
        }
        private GameObject detailButtonGO {
            get {
                if (_detailButtonGO == null) {
                    _detailButtonGO = this.FindDeep ("DetailButton");
                }
                return _detailButtonGO;
            }
        }

        public void Initialize(GachaItemMasterVO vo, int total_weight, System.Action onClickDetailButton = null) {
            var name = nameGO.GetComponent<Text> ();
            var value = valueGO.GetComponent<Text> ();
            // The rate is weight divided by total_weight, and the "0.000%" format multiplies by
            // 100: weight 25 of total 1000 gives 0.025, shown as "2.500%".
            value.text = ((float)vo.weight / (float)total_weight).ToString ("0.000%");

            _onClickDetailButton = onClickDetailButton;
            switch (vo.item_master.kind) {
            case GachaKinds.ShikihimeExp: // 式姫の食事
                name.text = vo.shikihime_master.name;

                // Uses the first job master whose shikihime_code matches this entry's shikihime.
                // Its job and attribute kinds complete the display-only UnitVO built below, and
                // the rarity comes from first_rarity.
                var jobMaster = App.core.jobMasters.First(a => a.Value.shikihime_code == vo.shikihime_master.code).Value;
                if (unitFaceIconGO != null) {
                    unitFaceIconGO.SetActive (true);
                    var unit = new UnitVO ();
                    unit.rarity = vo.shikihime_master.first_rarity;
                    unit.appearance_code = vo.shikihime_master.appearance_code;
                    unit.job_kind = jobMaster.kind;
                    unit.attribute_kind = jobMaster.attribute_kind;
                    var iconorButton = unitFaceIconGO.GetComponent<UnitFaceIcon> ();
                    iconorButton.Initialize(unit, 0);
                }
                // Only this kind shows the detail button, so only these rows can reach the stored
                // callback through it.
                detailButtonGO.SetActive(true);
                break;
            default:
                name.text = vo.item_master.name;
                if (itemIconGO != null) {
                    itemIconGO.SetActive (true);
                    itemIconGO.GetComponent<ItemIcon> ().Initialize (vo.item_master);
                }
                detailButtonGO.SetActive (false);
                break;
            }
        }
        /// <summary>
        /// Runs the callback stored by the last Initialize; if none was passed, a click does
        /// nothing.
        /// </summary>
        public void OnClickDetailButton() {
            if (_onClickDetailButton != null) {
                _onClickDetailButton ();
            }
        }
    }
}
