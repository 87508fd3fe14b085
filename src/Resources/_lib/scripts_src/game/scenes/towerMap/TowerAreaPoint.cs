/*
 * Sets up one area point on the tower map from its master record. It looks up the player's
 * progress for that area and shows the icon for big or wall areas. It adds a boss icon on the last
 * point, decides whether the point's button reacts, and greys every child image when the area
 * cannot be entered. Clicks reach the owner's callback only for enterable areas.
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
	/// <summary>
	/// 塔マップ側経由ポイントMono
	/// </summary>
	public class TowerAreaPoint : MonoBehaviour
	{
		private AreaMasterVO _areaMasterVO;
		private AreaVO _areaVO;
		private System.Action<AreaMasterVO> _onClick;

		[SerializeField]
		private GameObject _bigIconGO = null;
		[SerializeField]
		private GameObject _wallIconGO = null;
		[SerializeField]
		private GameObject _bossIconGO = null;
        [SerializeField]
        private GameObject _bossIconPrefab = null;

        public void SetData(AreaMasterVO vo, System.Action<AreaMasterVO> onclick, bool isLast = false)
		{
			_areaMasterVO = vo;
			_onClick = onclick;
			// This is null when the player has no progress record for the area; WallIcon and the
			// wall button check receive it unchanged.
			_areaVO = App.core.playerVO.areas.FirstOrDefault(a => a.area_code == _areaMasterVO.code);

			switch (vo.kind)
			{
				case 2: //大マス
					_bigIconGO.SetActive(true);
					break;

				case 3: //城壁
					_wallIconGO.SetActive(true);
					_wallIconGO.GetComponent<WallIcon>().Initialize(_areaVO, _areaMasterVO.wall_master);
					break;
			}

            if (isLast)
			{
				//ボスアイコン
				_bossIconGO.SetActive(true);

                //ボスアイコン生成
                Object.Instantiate<GameObject>(_bossIconPrefab, _bossIconGO.FindDeep("BossIconParent", true).transform, false);
            }

			if (vo.kind == 2)
				{
					//大マスボタン制御
					var region = App.core.regionMasterDic[vo.region_code];
					// The button ends up enabled only when this area's code equals the tower's
					// current area code.
					var isStartArea = (App.core.playerVO.towers[region.tower_code].current_area_code != vo.code);  // 探索開始地点だけはクリック可

					var button = GetComponent<Button>();
					button.enabled = !isStartArea;
				}

			if (vo.kind == 3)
				{
					//城壁ボタン制御
					var button = GetComponent<Button>();
					// A wall with no progress record stays clickable; only a recorded hp of zero
					// or less disables its button.
					if (_areaVO != null && _areaVO.wall_hp <= 0)
					{
						button.enabled = false;
					}
					else
					{
						button.enabled = true;
					}
				}

			//ポイント通行可・不可制御
			var images = transform.GetComponentsInChildren<Image>(true);
			var isGray = _areaMasterVO.ableToEnter;
			foreach (var image in images)
			{
				if (isGray)
				{
					image.material = null;
				}
				else
				{
					image.material = SceneLoader.Instance.materials.grayScele;
				}
			}
		}

		public void OnClick()
		{
			if (_areaMasterVO.ableToEnter)
			{
				_onClick(_areaMasterVO);
			}
		}
	}
}
