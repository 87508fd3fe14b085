/*
 * Fills a window with one clickable list entry per area master, each labelled with the area's name
 * and passing that area to OnClickListItem when clicked. Disposing the window also destroys its
 * game object.
 */
using Jalriren.Core;
using Jalriren.SceneController;
using Jalriren.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.UnitMenu
{
	public class MaterialAreaWindow : WindowBase
	{
		[SerializeField] private GameObject _materialAreaListItemPrefab;
		[SerializeField] private Transform _listParent;
		
		public void Initialize(List<AreaMasterVO> areaVOs)
		{
			foreach(var areaVO in areaVOs)
			{
				CreateListItem(areaVO);
			}
		}
		
		private void CreateListItem(AreaMasterVO areaVO)
		{
			var go = Instantiate(_materialAreaListItemPrefab);
			// Passing false keeps the prefab's local layout values instead of keeping its world
			// position.
			go.transform.SetParent(_listParent, false);
			
			go.FindDeep("RegionName").GetComponent<Text>().text = areaVO.name;
			
			var button = go.GetComponent<Button>();
			button.onClick.AddListener(() => {
				OnClickListItem(areaVO);
			});
		}
		
		private void OnClickListItem(AreaMasterVO areaVO)
		{
		}
		
		protected override void Dispose()
		{
			base.Dispose();
			
			Destroy(gameObject);
		}
	}
}
