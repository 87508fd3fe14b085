/*
 * Table cell for one character-map region, plus its data holder. UpdateContent creates the
 * CharMapUnit child on first use, reuses it on later updates, and reinitializes it with the
 * current region. Only on the first update does it pass itself to the VO's addAction, so each cell
 * registers once even when refilled with other regions.
 */
using UnityEngine;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine.Events;
using System;

namespace Scenes.WorldMap.CharMapsList
{
    public class CharMapListItem : Jalriren.UI.TableViewCell<CharMapListItemVO>
    {
        [SerializeField]
        GameObject _charMapUnitPrefab;

        [HideInInspector]
        public CharMapUnit _charMapUnit;

        /// <summary>
        /// Limits addAction to the first UpdateContent; later updates skip it.
        /// </summary>
        bool _isFirst = true;

        public override void UpdateContent(CharMapListItemVO charMapListItemVO)
        {
            if (_charMapUnit == null)
            {
                var charMapUnitGO = (GameObject.Instantiate(_charMapUnitPrefab) as GameObject);
                // Passing false keeps the prefab's local layout under the cell instead of its
                // world position.
                charMapUnitGO.transform.SetParent(transform, false);
                _charMapUnit = charMapUnitGO.GetComponent<CharMapUnit>();
            }
            _charMapUnit.Initialize(charMapListItemVO.regionVO);

            if (_isFirst)
            {
                charMapListItemVO.addAction(this);
                _isFirst = false;
            }
        }
    }

    public class CharMapListItemVO
    {
        public RegionVO regionVO;
        /// <summary>
        /// Receives the cell on its first fill only.
        /// </summary>
        public Action<CharMapListItem> addAction;
    }
}
