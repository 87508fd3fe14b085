/*
 * Feeds a list of items into the table view and gives every cell the same fixed size, 128 by 128
 * unless the inspector changes it.
 */
using System.Collections.Generic;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;

namespace Scenes.Shop
{
    public class KatagamiListScrollView : TableViewController<ItemVO>
    {
        [SerializeField] private float _cellWidthAtIndex = 128;
        [SerializeField] private float _cellHeightAtIndex = 128;

        public void Init(List<ItemVO> vos, bool fixPos = true)
        {
            // The data must be assigned before UpdateContents so that the rebuild uses the new
            // list.
            tableData = vos;
            UpdateContents(fixPos);
        }

        protected override float CellWidthAtIndex(int index)
        {
            return _cellWidthAtIndex;
        }

        protected override float CellHeightAtIndex(int index)
        {
            return _cellHeightAtIndex;
        }
    }
}
