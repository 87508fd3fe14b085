/*
 * Shows one unit's report line: three totals and three averages, each printed with ToString, plus
 * the unit's face icon. The data arrives in the nested ReportUnitListItemVO, which is filled by
 * the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Scenes.Shared;

namespace Scenes.ExpeditionMenu.Result
{
    public class ReportUnitListItem : MonoBehaviour
    {
        [SerializeField]
        Text _takeDamageText;
        [SerializeField]
        Text _giveDamageText;
        [SerializeField]
        Text _healText;
        [SerializeField]
        Text _averageTakeDamageText;
        [SerializeField]
        Text _averageGiveDamageText;
        [SerializeField]
        Text _averageHealText;
        [SerializeField]
        UnitFaceIcon _unitFaceIcon;

        /// <summary>
        /// The values are shown exactly as given; no sums or averages are worked out here, so the
        /// caller must have computed the averages already.
        /// </summary>
        public void Initialize(ReportUnitListItemVO vo)
        {
            _takeDamageText.text = vo.takeDamage.ToString();
            _giveDamageText.text = vo.giveDamage.ToString();
            _healText.text = vo.heal.ToString();
            _averageTakeDamageText.text = vo.averageTakeDamage.ToString();
            _averageGiveDamageText.text = vo.averageGiveDamage.ToString();
            _averageHealText.text = vo.averageHeal.ToString();
            _unitFaceIcon.Initialize(vo.unitVO);
        }

        /// <summary>
        /// Plain holder with public fields, filled in by whoever builds the report; the integers
        /// are totals and averages in the same units as shown.
        /// </summary>
        public class ReportUnitListItemVO
        {
            public UnitVO unitVO;
            public int takeDamage;
            public int giveDamage;
            public int heal;
            public int averageTakeDamage;
            public int averageGiveDamage;
            public int averageHeal;
        }
    }
}
