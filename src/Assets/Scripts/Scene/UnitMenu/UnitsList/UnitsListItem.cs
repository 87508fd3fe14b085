/*
 * Fills one reusable list cell from its UnitsListItemVO. The face icon gets the unit, the current
 * sort type and the click callback, and the cell then applies tint, overlay text, the selection
 * frame and the badge. The unitVO property reads back the icon's unit, so it only holds a value
 * after UpdateContent or UpdateUnitVO has run.
 */
using UnityEngine;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;
using Scenes.Shared;
using UniRx;
using UniLinq;
using UnityEngine.UI;

namespace Scenes.UnitMenu.UnitsList
{
	public class UnitsListItem : TableViewCell<UnitsListItemVO>
	{
		[SerializeField]
		private Button _button;

		[SerializeField]
		private Texture2D _loadingImage;

		[SerializeField]
		private UnitFaceIcon _unitFaceIcon;

		[SerializeField]
		private UnitsListScrollView _unitListScrollView;

		[SerializeField]
		private Text _overlayText;

		[SerializeField]
		private CanvasGroup _badgeAlpha;

		public UnitVO unitVO
		{
			get
			{
				return _unitFaceIcon.unitVO;
			}
		}

		/// <summary>
		/// Cleared after the first UpdateContent, so a recycled cell is added to the scroll view's
		/// item list only once, however often it is refilled.
		/// </summary>
		private bool _isFirst = true;
		
		public override void UpdateContent (UnitsListItemVO unitsListItemVO)
		{
			var unitVO = unitsListItemVO.unitVO;
			_unitFaceIcon.Initialize(unitVO,SortStatus.Instance.unit_sort_type, unitsListItemVO.onClick);
			if (_isFirst && _unitListScrollView != null)
			{
				_unitListScrollView._unitsItemList.Add(this);
			}
			_unitFaceIcon.SetIconColor(unitsListItemVO.color);
			_isFirst = false;

			if (_overlayText != null)
			{
				_overlayText.text = unitsListItemVO.overlayText;
				_overlayText.color = unitsListItemVO.overlayTextColor;
			}

			// An unselected cell hides any frame found under it. A selected cell hands its
			// GameObject to onSelected, which the scene controller wires to SetSelectedUnitFrame
			// so the shared frame moves here.
			if (!unitsListItemVO.isSelected)
			{
				var selectedFrame = this.gameObject.FindDeep ("SelectUnitFrame",true);
				if(selectedFrame!=null){
					selectedFrame.SetActive (false);
				}
			}
			else if (unitsListItemVO.onSelected != null)
			{
				unitsListItemVO.onSelected(this.gameObject);
			}
			SetBadge();
		}

		public void UpdateUnitVO(UnitVO unitVO)
		{
			_unitFaceIcon.Initialize(unitVO);
			SetBadge();
		}

		private void SetBadge()
		{
			if (_badgeAlpha != null)
			{
				_badgeAlpha.alpha = (unitVO.CanEnhance() || unitVO.CanEvolve()) ? 1 : 0;
			}
		}
	}
}
