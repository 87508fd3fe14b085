/*
 * Compares a unit's stats with a key ring's stat changes. It fills unit stats and ring deltas,
 * colors each stat's background by the sign of its delta, and shows the face and job name. It also
 * rebuilds a soul icon row from enhancement master tables. A null ring is replaced by a new
 * KeyRingVO, so every call draws all parts.
 */
using Jalriren.Core;
using Jalriren.VO;
using Scenes.Shared;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu
{
    public class KeyRingStatusModule : MonoBehaviour
    {
        [SerializeField] StatusAssignment _unitStatus;
        [SerializeField] StatusAssignment _diffUnitStatus;
        [SerializeField] Image _hpBg;
        [SerializeField] Image _mpBg;
        [SerializeField] Image _atkBg;
        [SerializeField] Image _magicAtkBg;
        [SerializeField] Image _defBg;
        [SerializeField] Image _magicDefBg;
        [SerializeField] Image _mindBg;
        [SerializeField] Image _agilityBg;
        [SerializeField] Image _doubleRatioBg;
        /// <summary>
        /// Red for positive deltas, blue for negative ones.
        /// </summary>
        [SerializeField] Sprite _redLine;
        [SerializeField] Sprite _blueLine;
        /// <summary>
        /// Used when a stat's delta is exactly zero.
        /// </summary>
        [SerializeField] Sprite _invinsible;
        [SerializeField] UnitFaceIcon _faceIcon;
        [SerializeField] Text _jobNameText;
        [SerializeField] Transform _soulIconParent;
        [SerializeField] GameObject _soulIconPrefab;

        public void SetData(UnitVO unitVO, KeyRingVO keyRingVO)
        {
            _unitStatus.SetData(unitVO);
            // Both the delta display and the colors get the same null fallback, so they stay
            // consistent.
            _diffUnitStatus.SetData(keyRingVO ?? new KeyRingVO());
            SetLine(keyRingVO ?? new KeyRingVO());
            _faceIcon.Initialize(unitVO);
            SetSoulLine(unitVO);
            _jobNameText.text = unitVO.job_name;
        }
        void SetLine(KeyRingVO keyRingVO)
        {
            // The same three-way rule repeats for every stat. For example, hp +20 is red, agility
            // -3 is blue, and mind 0 uses _invinsible.
            if (keyRingVO.hp > 0) _hpBg.sprite = _redLine;
            else if (keyRingVO.hp < 0) _hpBg.sprite = _blueLine;
            else _hpBg.sprite = _invinsible;

            if (keyRingVO.mp > 0) _mpBg.sprite = _redLine;
            else if (keyRingVO.mp < 0) _mpBg.sprite = _blueLine;
            else _mpBg.sprite = _invinsible;

            if (keyRingVO.physical_offence > 0) _atkBg.sprite = _redLine;
            else if (keyRingVO.physical_offence < 0) _atkBg.sprite = _blueLine;
            else _atkBg.sprite = _invinsible;

            if (keyRingVO.magical_offence > 0) _magicAtkBg.sprite = _redLine;
            else if (keyRingVO.magical_offence < 0) _magicAtkBg.sprite = _blueLine;
            else _magicAtkBg.sprite = _invinsible;

            if (keyRingVO.physical_defence > 0) _defBg.sprite = _redLine;
            else if (keyRingVO.physical_defence < 0) _defBg.sprite = _blueLine;
            else _defBg.sprite = _invinsible;

            if (keyRingVO.magical_defence > 0) _magicDefBg.sprite = _redLine;
            else if (keyRingVO.magical_defence < 0) _magicDefBg.sprite = _blueLine;
            else _magicDefBg.sprite = _invinsible;

            if (keyRingVO.mind > 0) _mindBg.sprite = _redLine;
            else if (keyRingVO.mind < 0) _mindBg.sprite = _blueLine;
            else _mindBg.sprite = _invinsible;

            if (keyRingVO.agility > 0) _agilityBg.sprite = _redLine;
            else if (keyRingVO.agility < 0) _agilityBg.sprite = _blueLine;
            else _agilityBg.sprite = _invinsible;

            if (keyRingVO.double_ratio > 0) _doubleRatioBg.sprite = _redLine;
            else if (keyRingVO.double_ratio < 0) _doubleRatioBg.sprite = _blueLine;
            else _doubleRatioBg.sprite = _invinsible;

        }
        void SetSoulLine(UnitVO unitVO)
        {
            // Old icons are destroyed first so repeated calls do not stack rows.
            foreach (Transform child in _soulIconParent)
            {
                Destroy(child.gameObject);
            }
            // Two lookups: enhancement_code gives a level, and that level gives the grade entry. A
            // missing key throws KeyNotFoundException.
            var nowEnhancementGrade = App.core.enhancemetnGradeMasterDic[App.core.enhancementMasterDic[unitVO.enhancement_code].level];

            // One icon per grade entry that shares the unit's current grade.
            var enhancementGrades = App.core.enhancemetnGradeMasterDic.Values
                                                                           .Where(vo => vo.grade == nowEnhancementGrade.grade)
                                                                           .ToList();
            var loader = SceneLoader.Instance;
            foreach (var enhancementGrade in enhancementGrades)
            {
                var enhancemetnGradeIcon_go = Instantiate(_soulIconPrefab);
                // Index 6 is the default. Entries at or below the current level switch to the
                // index equal to the current grade. For example, at grade 2 level 3, levels up to
                // 3 get iconSoul[2] and the rest keep iconSoul[6].
                var icon = loader.uiAssets.iconSoul[6];
                if (nowEnhancementGrade.level >= enhancementGrade.level)
                {
                    icon = loader.uiAssets.iconSoul[nowEnhancementGrade.grade];
                }
                enhancemetnGradeIcon_go.FindDeep("Image").GetComponent<RawImage>().texture = icon;
                enhancemetnGradeIcon_go.transform.SetParent(_soulIconParent, false);
            }
        }
    }
}
