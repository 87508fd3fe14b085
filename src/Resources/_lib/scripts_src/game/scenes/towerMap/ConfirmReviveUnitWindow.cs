/*
 * Asks whether to revive a unit, showing its face icon and name. Yes sends the tower unit's id to
 * towerProxy.ReviveUnit, and only in that call's completion callback closes the window and runs
 * onRevived. No just closes, and Dispose destroys the window.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.WorldMap
{
	/// <summary>
	/// 式姫を復活させるか確認するウィンドウ。はいで復活させて onRevived
	/// </summary>
	public class ConfirmReviveUnitWindow : WindowBase
	{
		[SerializeField]
		private UnitFaceIcon _unitFaceIcon = null;
		[SerializeField]
		private Text _messageText = null;

		private TowerUnitVO _towerUnitVO = null;
		private System.Action _onRevived = null;

		public void Initialize(UnitVO unitVO, TowerUnitVO towerUnitVO, System.Action onRevived)
		{
			_towerUnitVO = towerUnitVO;
			_onRevived = onRevived;
			_unitFaceIcon.Initialize(unitVO, 0, null, towerUnitVO);
			_messageText.text = unitVO.name + "を復活させますか？";
		}

		public void OnClickYesButton()
		{
			App.proxy.towerProxy.ReviveUnit(_towerUnitVO.id, () =>
			{
				AnimationClose();
				_onRevived();
			});
		}

		public void OnClickNoButton()
		{
			AnimationClose();
		}

		protected override void Dispose()
		{
			base.Dispose();
			Destroy(gameObject);
		}
	}
}
