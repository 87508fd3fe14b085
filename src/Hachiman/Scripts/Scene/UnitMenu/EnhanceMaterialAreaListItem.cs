/*
 * Sets up one row of a material's drop-area list. The label is the region name followed by the
 * area name. When the area can be entered, a click runs the given warp action, closes all screens
 * and loads the world map at that region and area. Otherwise the button is disabled and grayscale.
 */
using System;
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu
{
		public class EnhanceMaterialAreaListItem : MonoBehaviour
		{
			[SerializeField]
			private Button _button;

			[SerializeField]
			private Text _text;

			[SerializeField]
			private Image _buttonImage;

			public void Initialize (int code, Material grayScale, Action warpToMap)
			{
				AreaMasterVO master = App.core.areaMasterDic [code];
				RegionMasterVO regionMaster = App.core.regionMasterDic [master.region_code];
				bool isActive = master.ableToEnter;
				this._button.interactable = isActive;
				if (isActive == false) {
						this._buttonImage.material = grayScale;
				}
				if (isActive) {
						_button.onClick.AddListener (
								() => {
										warpToMap ();
										// すべての画面を閉じる
										ScreenManager.CloseAllScreen ();
										int regionCode = regionMaster.code;
										AreaMasterVO areaMasterVO = master;
										//エリアマップ画面を開く
										WorldMapSceneController.Load (regionCode, null, areaMasterVO, null, false);
								});
				}
				this._text.text = regionMaster.name + master.name;
		}

	}
}
