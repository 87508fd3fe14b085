/*
 * Lists the units that have fallen inside a tower and lets the player pick one to revive.
 * Initialize stores the tower data and the close callback, then builds one list item per dead
 * unit. Choosing an item opens a modal confirmation window. Confirming re-enters the tower through
 * the proxy, then runs the callback and returns from this screen.
 */
using Jalriren.SceneController;
using Jalriren.VO;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using Jalriren.UI;

namespace Scenes.WorldMap
{
	public class SelectReviveUnitScreen : ScreenBase
	{
		[SerializeField]
		private Text _countValueText = null;
		[SerializeField]
		private Transform _content = null;
		[SerializeField]
		private GameObject _noUnitTextGO = null;
		[SerializeField]
		private GameObject _reviveUnitListItemPrefab = null;
		[SerializeField]
		private GameObject _confirmReviveUnitWindowPrefab = null;

		private System.Action _closeScreenCallback = null;
		private TowerVO _towerVO = null;

		public void Initialize(TowerVO towerVO, System.Action closeScreenCallback)
		{
			_towerVO = towerVO;
			_closeScreenCallback = closeScreenCallback;

			CreateReviveUnitList();
		}

		private void CreateReviveUnitList()
		{
			// A unit counts as dead only when its tower record has hp of exactly 0. This query is
			// lazy, so each Contains call below evaluates it again.
			var deadTowerUnitIDs = _towerVO.units.Where(a => a.hp == 0).Select(a => a.unit_id);
			var deadUnits = App.core.unitVOs.Where(a => deadTowerUnitIDs.Contains(a.id)).ToList();

			// Shows the dead count over the total number of owned units; for example, 3 dead out
			// of 10 gives "3／10".
			_countValueText.text = string.Empty + deadUnits.Count + "／" + App.core.unitVOs.Count;

			if (deadUnits.Count == 0)
			{
				_noUnitTextGO.SetActive(true);
				return;
			}

			foreach (var unitVO in deadUnits)
			{
				var towerUnitVO = _towerVO.units.FirstOrDefault(a => a.unit_id == unitVO.id);
				var item = Object.Instantiate<GameObject>(_reviveUnitListItemPrefab, _content, false).GetComponent<ReviveUnitListItem>();
				item.Initialize(unitVO, towerUnitVO, (unit, towerUnit) =>
				{
					var window = Object.Instantiate<GameObject>(_confirmReviveUnitWindowPrefab).GetComponent<ConfirmReviveUnitWindow>();
					window.Initialize(unit, towerUnit, () =>
					{
						App.proxy.towerProxy.EnterTower(_towerVO.tower_code, tower =>
						{
							_closeScreenCallback();
							ScreenManager.Return();
						});
					});
					WindowManager.OpenWithModal(window);
				});
			}
		}

		protected override void Dispose()
		{
			_closeScreenCallback();
			base.Dispose();
		}
	}
}
