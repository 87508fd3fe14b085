/*
 * Shows one unit's face icon and the value it puts toward the chosen wall kind.
 */
using UnityEngine.UI;
using Jalriren.VO;
using UnityEngine;
using Scenes.Shared;

namespace Scenes.WorldMap {
    // 城壁の攻撃に参加させる式姫 1 体分 (顔アイコンと捧げる値)
    public class AttackUnitListItem : MonoBehaviour {
        [SerializeField] UnitFaceIcon _unitFaceIcon;
        [SerializeField] Text _valueText;

        public void Initialize(UnitVO unitVO, TowerUnitVO towerUnitVO, int wallKind) {
            _unitFaceIcon.Initialize (unitVO, 0, null, towerUnitVO);
            switch (wallKind) {
                case (int)WallKinds.Physical:
                    // Physical shows the tower unit's hp when a TowerUnitVO is given and the
                    // unit's max_hp otherwise; Jpunch shows physical_offence, Magic shows
                    // magical_offence, and any other wallKind leaves the text unchanged.
                    _valueText.text = (towerUnitVO == null ? unitVO.max_hp : towerUnitVO.hp).ToString ();
                    break;
                case (int)WallKinds.Jpunch:
                    _valueText.text = unitVO.physical_offence.ToString ();
                    break;
                case (int)WallKinds.Magic:
                    _valueText.text = unitVO.magical_offence.ToString ();
                    break;
            }
        }
    }
}
