/*
 * Map marker for one area. SetData picks icons by area kind: 1 shows the battle icon, 0 the story
 * icon, and 2 only a small icon. For battle areas the player has a record for, it shows the
 * mission clear marks, and it turns every child image grayscale when the area cannot be entered.
 * OnClick passes the area to the stored callback only when it can be entered.
 */
using UnityEngine;
using Jalriren.Core;
using Jalriren.VO;
using Jalriren.SceneController;
using System;
using UnityEngine.UI;

namespace Scenes.WorldMap {
	public class AreaPoint : MonoBehaviour {

		AreaMasterVO _areaMasterVO;

		Action<AreaMasterVO> _onClick;

		[SerializeField]
		GameObject _battleIconGO;

		[SerializeField]
		GameObject _storyIconGO;

		[SerializeField]
		GameObject _smallIconGO;

		[SerializeField]
		GameObject _bigIconGO;

		public void SetData (AreaMasterVO vo, Action<AreaMasterVO> onclick) {

			_areaMasterVO = vo;
			_onClick = onclick;
			_battleIconGO.SetActive (vo.kind == 1); 
			_storyIconGO.SetActive (vo.kind == 0); 

			_bigIconGO.SetActive (vo.kind != 2);
			_smallIconGO.SetActive (vo.kind == 2);

			// 攻略中でないピックアップならボタン押下不可
			if (vo.kind == 2)
			{
				var isSelect = (App.core.playerVO.current_area_code == vo.code);
				base.GetComponent<Button>().enabled = isSelect;
			}
			
			var areaVO = App.core.playerVO.areas.Find (
				(AreaVO areaVO) => {
					return areaVO.area_code == vo.code;
				});
			
			if (areaVO != null && vo.kind == 1) {
				for (int i = 1; i <= 3; i ++) {
					var isClear = areaVO.IsFinishedMission(i); 	
					// Expects children named Mission1 to Mission3 under the battle icon, each
					// holding a Clear object.
					var icon = _battleIconGO.transform.FindChild ("Mission" + i.ToString ()).FindChild ("Clear");
					icon.gameObject.SetActive (isClear);
				}
			}
			
			
			// 到達できないエリアならグレースケール
			var imageList = base.transform.GetComponentsInChildren<Image> ();
			// A true value here means the area can be entered and gets the default null material;
			// only areas that cannot be entered get the grayscale material.
			var isGrayScale = _areaMasterVO.ableToEnter;
            foreach (var image in imageList)
            {
                image.material = isGrayScale ? null : SceneLoader.Instance.materials.grayScele;
            }
		}

		public void OnClick () {
			if (_areaMasterVO.ableToEnter) {
				_onClick (_areaMasterVO);		
			}
		}
	}
}
