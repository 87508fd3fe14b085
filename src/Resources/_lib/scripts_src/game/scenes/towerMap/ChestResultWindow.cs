/*
 * Lists chest rewards by instantiating one BattleResultItemListItem per ItemVO under _content,
 * initializing it and playing its pop animation; an empty list leaves the window without rows.
 * Closing destroys the window after the base disposal.
 */
using System.Collections.Generic;
using Jalriren.SceneController;
using Jalriren.VO;
using Scenes.ExpeditionMenu.Result;
using UnityEngine;

namespace Scenes.WorldMap
{
	/// <summary>
	/// 宝箱から出たアイテムの一覧
	/// </summary>
	public class ChestResultWindow : WindowBase
	{
		[SerializeField]
		private Transform _content = null;
		[SerializeField]
		private GameObject _itemListItemPrefab = null;

		public void Initialize(List<ItemVO> itemVOs)
		{
			foreach (var itemVO in itemVOs)
			{
				var item = Object.Instantiate<GameObject>(_itemListItemPrefab, _content, false).GetComponent<BattleResultItemListItem>();
				item.Initialize(itemVO);
				item.ItemPop();
			}
		}

		public void OnClickCloseButton()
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
