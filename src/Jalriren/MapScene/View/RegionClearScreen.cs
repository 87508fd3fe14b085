/*
 * Fills in the cleared and next region names from App.core.regionMasterDic, and runs the stored
 * onClose when the screen is disposed.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.WorldMap
{
	/// <summary>
	/// 面クリア画面 (クリアした面と次の面の名前)。閉じると onClose
	/// </summary>
	public class RegionClearScreen : ScreenBase
	{
		[SerializeField]
		private Text _regionNameText;
		[SerializeField]
		private Text _nextRegionNameText;

		private System.Action _onClose;

		public void Initialize(int regionCode, int nextRegionCode, System.Action onClose)
		{
			_regionNameText.text = App.core.regionMasterDic[regionCode].name;
			_nextRegionNameText.text = App.core.regionMasterDic[nextRegionCode].name;
			_onClose = onClose;
		}

		protected override void Dispose()
		{
			// No null check, so Initialize must have run before the screen is disposed; the
			// callback runs before the base disposal.
			_onClose();
			base.Dispose();
		}
	}
}
