/*
 * Shows one owned garden item in the placement list: its icon, its name, and its count as unplaced
 * over owned. An item with every copy placed is greyed out and ignores clicks. Other clicks go to
 * the callback stored in the cell's data.
 */
using System;
using UnityEngine;
using Jalriren.VO;
using Scenes.Shared;
using Jalriren.UI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scenes.Garden {
    public class HaveBuildingIcon : TableViewCell<HaveBuildingIconVO>, IPointerClickHandler
    {
        [SerializeField] GardenObjectIcon _icon;
        [SerializeField] Text _numText;
        [SerializeField] Text _nameText;
        [SerializeField] Button _button;
        [SerializeField] GameObject _blackLayer;
        private HaveBuildingIconVO _haveBuildingIconVO;

        public override void UpdateContent(HaveBuildingIconVO haveBuildingIconVO)
        {
            _haveBuildingIconVO = haveBuildingIconVO;
            _nameText.text = haveBuildingIconVO.itemVO.master.name;
            // With 5 owned and 2 placed this shows "3/5".
            _numText.text = String.Format("{0}/{1}", haveBuildingIconVO.totalHaveNum - haveBuildingIconVO.setNum, haveBuildingIconVO.totalHaveNum);
            _icon.Initialize(haveBuildingIconVO.itemVO.master);
            _blackLayer.SetActive(_haveBuildingIconVO.setNum == _haveBuildingIconVO.totalHaveNum);
        }

        public void OnPointerClick(PointerEventData pointerEventData)
        {
            if (_haveBuildingIconVO.setNum == _haveBuildingIconVO.totalHaveNum) return;

            _haveBuildingIconVO.onClick(_haveBuildingIconVO.itemVO, pointerEventData);
        }
    }
}
