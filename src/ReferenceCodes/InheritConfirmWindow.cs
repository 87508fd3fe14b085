/*
 * Confirmation window for an inheritance. It shows each unit passed in. On confirmation it sends
 * the inherit code and the units' shikihime codes through the inherit proxy, runs the caller's
 * callback, then closes itself.
 */
using Jalriren.Core;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Shared;

namespace Jalriren.SceneController
{
	public class InheritConfirmWindow : WindowBase
	{
		[SerializeField]
		private GameObject _units;

		private string _inheritCode;
		private Action _callback;
		private List<UnitVO> _unitVOs = new List<UnitVO>();

		public void Initialize(string inheritCode, List<UnitVO> unitVOs, Action callback)
		{
			_inheritCode = inheritCode;
			_unitVOs = unitVOs;
			_callback = callback;
			SetUnits();
		}

		private void SetUnits()
		{
			foreach(var unitVO in _unitVOs)
			{
				// Each rarity has one slot, named "Unit" plus the rarity. A later unit with the
				// same rarity therefore overwrites the earlier unit's slot.
				var unitGO = _units.FindDeep("Unit" + unitVO.rarity, true);
				unitGO.SetActive(true);
				var iconRT = unitGO.FindDeep("UnitFaceIcon", false).GetComponent<UnitFaceIcon>();
				iconRT.Initialize(unitVO);

				var nameText = unitGO.FindDeep("Text", false).GetComponent<Text>();
				nameText.text = unitVO.shikihime_master.name;
			}
		}

		public void OnClickExecutionButton()
		{
			var list = _unitVOs.Select(a => a.shikihime_code).ToList();
			// The callback and the close happen only in the proxy's completion callback.
			// Cancelling only closes the window.
			App.proxy.inheritProxy.Inherit(_inheritCode, list, () => { 
				_callback();
				AnimationClose(null); 
			});
		}

		public void OnClickCancelButton()
		{
			AnimationClose(null);
		}

		protected override void Dispose()
		{
			base.Dispose();
			Destroy(gameObject);
		}
	}

}
