/*
 * Draws one party row: a label and frame chosen by the party's index, three unit face icons and
 * the summed unit power. Clicks on the row and its edit button go to callbacks that receive the
 * party. Initialize stores the two callbacks and then calls SetPartyData. SetPartyData can be
 * called again by itself to redraw the row for new data, replacing the previous icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.UI;
using Jalriren.Core;
using Scenes.Shared;

namespace Scenes.WorldMap
{
	public class PartyListItem : MonoBehaviour
	{
		PartyVO _partyVO;
		Action<PartyVO> _onClickEditButton;
		Action<PartyVO> _onClickListItem;
		/// <summary>
		/// Optional; when set, each face icon also receives tower-specific unit data.
		/// </summary>
		TowerVO _towerVO = null;

		[SerializeField]
		Text _partyText;
		[SerializeField]
		Image _powerFrameImage;
		[SerializeField]
		RawImage _partyTextFrame;
		[SerializeField]
		GameObject _unitFaceIconPrefab;
		[SerializeField]
		GameObject _freeUnitFaceIconPrefab;
		[SerializeField]
		Transform _unitFaceIconParent;
		[SerializeField]
		Text _totalPowerText;


		public void Initialize(PartyVO partyVO, Action<PartyVO> onClickListItem, Action<PartyVO> onClickEditButton, TowerVO towerVO = null)
		{
			_onClickEditButton = onClickEditButton;
			_onClickListItem = onClickListItem;
			this.SetPartyData(partyVO, towerVO: towerVO);
		}


		/// <summary>
		/// The party index selects entries from UIConstValues.PARTY_NUM_TEXT,
		/// PARTY_POWR_COLOR_TABLE and uiAssets.partyBase, so it must be within all three tables.
		/// </summary>
		public void SetPartyData(PartyVO partyVO, Action<UnitVO> onClickUnitFaceIcon = null, TowerVO towerVO = null)
		{
			_partyVO = partyVO;
			_towerVO = towerVO;

			int index = _partyVO.index;

			_partyText.text = UIConstValues.PARTY_NUM_TEXT[index];
			this.SetFrameColor(index);

			this.CreateUnitFaceIcons(onClickUnitFaceIcon);

			// Power is summed over unitVOs, while the icons below come from partyUnitVOs; a party
			// with no units shows 0.
			var totalPower = _partyVO.unitVOs.Sum(a => a.power);
			_totalPowerText.text = totalPower.ToString();
		}


		private void SetFrameColor(int index)
		{
			var assets = SceneLoader.Instance.uiAssets;
			Color color;
			ColorUtility.TryParseHtmlString(UIConstValues.PARTY_POWR_COLOR_TABLE[index], out color);
			_powerFrameImage.color = color;

			_partyTextFrame.texture = assets.partyBase[index];
		}
		

		private void CreateUnitFaceIcons(Action<UnitVO> onClickUnitFaceIcon)
		{
			this.ClearList();
			const int MAX_UNIT_NUM = 3;
			// Ordering by unit_index makes slot order follow each unit's position in the party.
			List<UnitVO> unitVOs = _partyVO.partyUnitVOs.OrderBy(a => a.unit_index).Select(a => a.unitVO).ToList();

			for (int i = 0; i < MAX_UNIT_NUM; i++)
			{
				// Slots beyond the unit count get the empty-slot prefab, so the row always has
				// three icons; two units give two face icons and one free icon.
				if (i >= unitVOs.Count)
				{
					GameObject unitFaceIconGO = GameObject.Instantiate(_freeUnitFaceIconPrefab) as GameObject;
					unitFaceIconGO.transform.SetParent(_unitFaceIconParent, false);
				}
				else
				{
					UnitVO unitVO = unitVOs[i];
					TowerUnitVO towerUnitVO = null;
					if (_towerVO != null)
					{
						towerUnitVO = _towerVO.units.FirstOrDefault(a => a.unit_id == unitVO.id);
						// A unit with no entry in the tower's unit list falls back to a
						// TowerUnitVO converted from the plain unit.
						towerUnitVO = towerUnitVO ?? TowerUnitVO.ConvertFromUnitVO(unitVO);
					}

					UnitFaceIcon unitFaceIcon = (GameObject.Instantiate(_unitFaceIconPrefab) as GameObject).GetComponent<UnitFaceIcon>();
					unitFaceIcon.Initialize(unitVO, 0, onClickUnitFaceIcon, towerUnitVO);
					unitFaceIcon.transform.SetParent(_unitFaceIconParent, false);
				}
			}

		}

		
		public void OnClickThis()
		{
			if (_onClickListItem != null)
				_onClickListItem(_partyVO);
		}

		public void OnClickEditButton()
		{
			if (_onClickEditButton != null)
				_onClickEditButton(_partyVO);
		}

		/// <summary>
		/// Empties the icon parent before new icons are added, so repeated SetPartyData calls do
		/// not pile up icons.
		/// </summary>
		void ClearList()
		{
			foreach (Transform trans in _unitFaceIconParent)
			{
				GameObject.Destroy(trans.gameObject);
			}
		}
	}


}
