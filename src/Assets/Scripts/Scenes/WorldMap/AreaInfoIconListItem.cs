/*
 * One slot in an area info icon list that shows either an enemy or a drop item; each Initialize
 * overload sets up one icon and hides the other and the selection cursor. Enemy icons are
 * clickable, and a click runs the caller's callback and then shows this slot's cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using System;
using Scenes.Shared;

namespace Scenes.WorldMap
{
	public class AreaInfoIconListItem : MonoBehaviour
	{
		[SerializeField]
		private GameObject _itemIconGO;
		[SerializeField]
		private GameObject _enemyIconGO;
		[SerializeField]
		private GameObject _selectedCursorGO;

		/// <summary>
		/// Initialize the specified enemyUnitMasterVO.
		/// </summary>
		/// <param name="enemyUnitMasterVO">Enemy unit master V.</param>
		public void Initialize(EnemyUnitMasterVO enemyUnitMasterVO, Action onClickCallback)
		{
			_enemyIconGO.GetComponent<EnemyUnitIcon>().Initialize(enemyUnitMasterVO);
			// Each call adds another listener, so initializing the same slot twice would run the
			// callback twice per click.
			_enemyIconGO.GetComponent<Button>().onClick.AddListener(() =>
			{
				onClickCallback();
				SelectedCursorActive(true);
			});

			_itemIconGO.SetActive(false);
			_selectedCursorGO.SetActive(false);

		}

		public void SetDropItemNum()
		{
			// Only slots with a visible item icon update their drop count; enemy slots ignore the
			// call.
			if (_itemIconGO.activeSelf)
			{
				_itemIconGO.GetComponent<ItemIcon>().SetDropNum();
			}
		}

		public void Initialize(DropItem dropItem)
		{
			_itemIconGO.GetComponent<ItemIcon>().Initialize(dropItem);

			_enemyIconGO.SetActive(false);
			_selectedCursorGO.SetActive(false);

		}

		public void SelectedCursorActive(bool active)
		{
			_selectedCursorGO.SetActive(active);
		}
	}
}
