/*
 * Narrows unit lists using two groups of toggles, one keyed by job kind and one by attribute kind,
 * with only one group's panel shown at a time. Initialize must run first: it shows the job panel,
 * switches every child toggle of both panels on and routes each toggle change to the caller's
 * callback so the caller can refilter. Both GetFilteredList overloads keep an entry only when the
 * toggles for its job and its attribute are both on. The change-filter button only swaps which
 * panel is visible and leaves every toggle's state as it was.
 */
using System;
using System.Collections.Generic;
using Jalriren.VO;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shared
{
	public class UnitFilterList : MonoBehaviour
	{
		private UnitFilterList.TYPE _currentShowType;

		[SerializeField]
		private Button _changeFilterButton;

		[SerializeField]
		private Text _currentTypeText;

		[SerializeField]
		private RectTransform _currentTypeMark;

		[SerializeField]
		private Transform _jobContent;

		[SerializeField]
		private Toggle _swordToggle;

		[SerializeField]
		private Toggle _spearToggle;

		[SerializeField]
		private Toggle _axeToggle;

		[SerializeField]
		private Toggle _bowToggle;

		[SerializeField]
		private Toggle _magicToggle;

		[SerializeField]
		private Toggle _healToggle;

		[SerializeField]
		private Transform _attrContent;

		[SerializeField]
		private Toggle _attr10Toggle;

		[SerializeField]
		private Toggle _attr11Toggle;

		[SerializeField]
		private Toggle _attr12Toggle;

		[SerializeField]
		private Toggle _attr20Toggle;

		[SerializeField]
		private Toggle _attr21Toggle;

		[SerializeField]
		private Toggle _attr0Toggle;

		private UnitFilterList.TYPE currentShowType
		{
			get
			{
				return this._currentShowType;
			}
			set
			{
				// Any value other than JOB shows the attribute panel, and the mark's x scale of -1
				// mirrors it so it faces the other way.
				if (value == UnitFilterList.TYPE.JOB)
				{
					this._jobContent.gameObject.SetActive(true);
					this._attrContent.gameObject.SetActive(false);
					this._currentTypeText.text = "職業";
					this._currentTypeMark.localScale = new Vector3(1f, 1f, 1f);
				}
				else
				{
					this._jobContent.gameObject.SetActive(false);
					this._attrContent.gameObject.SetActive(true);
					this._currentTypeText.text = "属性";
					this._currentTypeMark.localScale = new Vector3(-1f, 1f, 1f);
				}
				this._currentShowType = value;
			}
		}

		public void Initialize(Action onValueChanged)
		{
			this.currentShowType = UnitFilterList.TYPE.JOB;
			// Enumerating a Transform visits only its direct children, and children without a
			// Toggle are skipped.
			foreach (Transform toggleTra in this._jobContent)
			{
				this.SetOnValueChangeEvent(toggleTra, onValueChanged);
			}
			foreach (Transform toggleTra2 in this._attrContent)
			{
				this.SetOnValueChangeEvent(toggleTra2, onValueChanged);
			}
		}

		private void SetOnValueChangeEvent(Transform toggleTra, Action onValueChanged)
		{
			Toggle component = toggleTra.GetComponent<Toggle>();
			if (component != null)
			{
				// Because isOn is set before the listeners are replaced, any old listener may
				// fire, but the caller's callback is not invoked during initialization.
				component.isOn = true;
				component.onValueChanged.RemoveAllListeners();
				component.onValueChanged.AddListener((bool val) => {
					onValueChanged();
				});
			}
		}

		public void OnClickChangeFilterTypeButton()
		{
			if (this.currentShowType == UnitFilterList.TYPE.JOB)
			{
				this.currentShowType = UnitFilterList.TYPE.ATTR;
			}
			else
			{
				this.currentShowType = UnitFilterList.TYPE.JOB;
			}
		}

		public List<UnitVO> GetFilteredList(List<UnitVO> unitVOs)
		{
			// Builds a new list, so the input list is left unchanged.
			return (from vo in unitVOs
			where this.IsShowJob(vo.job_kind) && this.IsShowAttr(vo.attribute_kind)
			select vo).ToList<UnitVO>();
		}

		public List<RegionVO> GetFilteredList(List<RegionVO> charRegionVO)
		{
			return (from vo in charRegionVO
			where this.IsShowJob(vo.unitVO.job_kind) && this.IsShowAttr(vo.unitVO.attribute_kind)
			select vo).ToList<RegionVO>();
		}

		private bool IsShowJob(int jobKind)
		{
			switch (jobKind)
			{
			case 1:
				return this._swordToggle.isOn;
			case 2:
				return this._spearToggle.isOn;
			case 3:
				return this._axeToggle.isOn;
			case 4:
				return this._bowToggle.isOn;
			case 5:
				return this._magicToggle.isOn;
			case 6:
				return this._healToggle.isOn;
			}
			// Job kinds outside 1 to 6 have no toggle, so such units are always filtered out.
			return false;
		}

		private bool IsShowAttr(int attrKind)
		{
			switch (attrKind)
			{
			case 0:
				return this._attr0Toggle.isOn;
			case 10:
				return this._attr10Toggle.isOn;
			case 11:
				return this._attr11Toggle.isOn;
			case 12:
				return this._attr12Toggle.isOn;
			case 20:
				return this._attr20Toggle.isOn;
			case 21:
				return this._attr21Toggle.isOn;
			}
			// The same rule applies here, so an attribute of 13 matches no case and that unit is
			// hidden.
			return false;
		}

		private enum TYPE
		{
			JOB = 1,
			ATTR = 2,
		}
	}
}
