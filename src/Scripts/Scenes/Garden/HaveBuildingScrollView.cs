/*
 * A grid of owned-item cells with a fixed cell size.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.UI;

namespace Scenes.Garden {
    public class HaveBuildingScrollView : TableViewController<HaveBuildingIconVO>
	{
        [SerializeField] RectTransform _content;
        [SerializeField] float _cellWidthAtIndex = 138;
        [SerializeField] float _cellHeightAtIndex = 138;

        public void Init(List<HaveBuildingIconVO> vos, bool fixPos = true)
		{
            tableData = vos;
            UpdateContents(fixPos);
			// When the entries fit within constraintCount times raneNum cells, the content height
			// is set to zero.
			if (vos.Count <= constraintCount*raneNum) {
				_content.sizeDelta = new Vector2(_content.sizeDelta.x, 0);
			}
        }

        protected override float CellWidthAtIndex(int index) {
			return _cellWidthAtIndex;
        }

        protected override float CellHeightAtIndex(int index) {
			return _cellHeightAtIndex;
        }
	}
}
