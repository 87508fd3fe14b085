/*
 * Shows a gacha's contents and odds, one step at a time. Initialize stores the step dictionary and
 * the starting step, then fills the probability panel for that step. It picks the first visible
 * category button as the list filter and builds the list and the step label. The probability panel
 * counts items of kind 120, kind 1 or key-ring tickets, and kind 7. It shows each category's share
 * of total weight at rarities 1 to 3. Category buttons rebuild only the list, while the left and
 * right buttons change the step and rebuild the panel, the list and the label.
 */
using Jalriren.VO;
using System.Collections.Generic;
using Scenes.Gacha;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using Jalriren.Core;

namespace Jalriren.SceneController
{
	public class GachaCatalogWindow : WindowBase
	{
		[SerializeField]
		private GameObject _probabilityGroupGO;

		[SerializeField]
		private GameObject[] _rarityGOs;

		[SerializeField]
		private GameObject[] _rarityContentGOs;

		[SerializeField]
		private GameObject _stepGroupGO;

		[SerializeField]
		private GameObject _stepGO;

		[SerializeField]
		private GameObject _shikihimeButtonGO;

		[SerializeField]
		private GameObject _keyRingButtonGO;

		[SerializeField]
		private GameObject _gardenObjectButtonGO;

		[SerializeField]
		private GameObject _shikihimeDetailWindowPrefab;

		[SerializeField]
		private GameObject _normalListItem;
		[SerializeField]
		private GameObject _pickUpListItem;

		/// <summary>
		/// The category the list is filtered by, set in Initialize from the first active category
		/// button or by the button handlers; if no button is active it keeps its default,
		/// SHIKIHIME.
		/// </summary>
		private Type _type;

		/// <summary>
		/// Key into _gachaStepMasterDic; ChangeStep keeps it within 1..Count, so the dictionary is
		/// expected to hold every key from 1 to Count.
		/// </summary>
		private int _currentStep = 1;
		private Dictionary<int, GachaStepMasterVO> _gachaStepMasterDic;

		private GachaStepMasterVO currentGachaStepMasterVO
		{
			get
			{
				// Throws KeyNotFoundException when _currentStep is not a key of the dictionary.
				return _gachaStepMasterDic[_currentStep];
			}
		}
		/**
		 * ガチャカタログWindow
		 */
		public GachaCatalogWindow() { }

		/**
		 * 初期化
		 */
		public void Initialize(Dictionary<int, GachaStepMasterVO> gachaStepMasterVOs, int currentStep = 1, bool showRarity = true)
		{
			_gachaStepMasterDic = gachaStepMasterVOs;
			_currentStep = currentStep;
			if (!showRarity)
			{
				// Only the panel's parent is hidden, and UpdateProbabilityGroup still runs below,
				// because it also decides which category buttons are active.
				var go = _probabilityGroupGO.transform.parent.gameObject;
				go.SetActive(false);
			}
			// Must run before the category choice below, which reads the button visibility this
			// call sets.
			UpdateProbabilityGroup();
			if (_shikihimeButtonGO.activeSelf)
			{
				_type = Type.SHIKIHIME;
			}
			else if (_keyRingButtonGO.activeSelf)
			{
				_type = Type.KEY_RING;
			}
			else if (_gardenObjectButtonGO.activeSelf)
			{
				_type = Type.GARDEN_OBJECT;
			}
			UpdateList();
			SetStepText();
			// The step arrows appear only when there is more than one step to cycle through.
			_stepGroupGO.SetActive(gachaStepMasterVOs.Count > 1);
		}

		/**
		 * UpdateProbabilityGroup
		 */
		private void UpdateProbabilityGroup()
		{
			var shikihimeGO = _probabilityGroupGO.FindDeep("Shikihime");
			var keyRingGO = _probabilityGroupGO.FindDeep("KeyRing");
			var gardenObjectGO = _probabilityGroupGO.FindDeep("GardenObject");

			// The same three kind filters are repeated in UpdateList, so both must change
			// together.
			var shikihimeList = currentGachaStepMasterVO.gacha_item_masters.Where(a => a.item_master.kind == 120).ToList();
			var keyRingTicketList = currentGachaStepMasterVO.gacha_item_masters.Where(a => a.item_master.kind == 1 || a.item_master.isKeyRingTicket).ToList();
			var gardenObjectList = currentGachaStepMasterVO.gacha_item_masters.Where(a => a.item_master.kind == 7).ToList();

			shikihimeGO.SetActive(shikihimeList.Count > 0);
			keyRingGO.SetActive(keyRingTicketList.Count > 0);
			gardenObjectGO.SetActive(gardenObjectList.Count > 0);

			_shikihimeButtonGO.SetActive(shikihimeGO.activeSelf);
			_keyRingButtonGO.SetActive(keyRingGO.activeSelf);
			_gardenObjectButtonGO.SetActive(gardenObjectGO.activeSelf);

			// Only rarities 1 to 3 get a percentage in the panel.
			for (int i = 1; i <= 3; i++)
			{
				SetProbability(shikihimeGO, shikihimeList, i);
				SetProbability(keyRingGO, keyRingTicketList, i);
				SetProbability(gardenObjectGO, gardenObjectList, i);
			}
		}

		/**
		 * SetProbability
		 */
		private void SetProbability(GameObject go, List<GachaItemMasterVO> list, int rarity)
		{
			if (!go.activeSelf)
			{
				return;
			}
			// The float cast keeps the fraction; e.g. rarity-2 weights summing to 30 with
			// total_weight 1000 give 0.03, shown as "3.0%" by the P1 format.
			var value = (float)list.Where(a => a.rarity == rarity).Sum(a => a.weight) / currentGachaStepMasterVO.total_weight;
			go.FindDeep("Rarity" + rarity, false).FindDeep("Value").GetComponent<Text>().text = value.ToString("P1");
		}

		private void UpdateList()
		{
			// Every rarity section is hidden here and only sections that receive an item are shown
			// again, so empty rarities stay hidden.
			ClearList();

			foreach (var vo in currentGachaStepMasterVO.gacha_item_masters)
			{
				switch (_type)
				{
					case Type.SHIKIHIME:

						if (vo.item_master.kind != 120)
						{
							continue;
						}
						break;
					case Type.KEY_RING:
						if (vo.item_master.kind != 1 && !vo.item_master.isKeyRingTicket)
						{
							continue;
						}
						break;
					case Type.GARDEN_OBJECT:
						if (vo.item_master.kind != 7)
						{
							continue;
						}
						break;
				}
				var rarityIndex = GetRarityIndex(vo);
				if (!_rarityGOs[rarityIndex].activeSelf)
				{
					_rarityGOs[rarityIndex].SetActive(true);
				}
				CreateListItem(vo);
			}
		}

		private void CreateListItem(GachaItemMasterVO vo)
		{
			var rarityIndex = GetRarityIndex(vo);
			var prefab = vo.pickup ? _pickUpListItem : _normalListItem;
			var listItem = Instantiate(prefab, _rarityContentGOs[rarityIndex].transform, false).GetComponent<GachaCatalogListItem>();
			listItem.Initialize(vo, currentGachaStepMasterVO.total_weight, () => OnClickDetailButton(vo.shikihime_master));
		}

		/// <summary>
		/// Maps an item to its section index: pickups go to 0, kind 7 to 1, and others to rarity +
		/// 1, so rarity 1 goes to 2 and rarity 3 to 4; _rarityGOs and _rarityContentGOs must share
		/// this order.
		/// </summary>
		private int GetRarityIndex(GachaItemMasterVO vo)
		{
			if (vo.pickup)
			{
				return 0;
			}
			if (vo.item_master.kind == 7)
			{
				return 1;
			}
			return vo.rarity + 1;
		}

		private void ClearList()
		{
			foreach (var rarityContentGO in _rarityContentGOs)
			{
				foreach (Transform content in rarityContentGO.transform)
				{
					// Unity defers Destroy to the end of the frame, so the children are still
					// enumerable during this loop.
					Destroy(content.gameObject);
				}
			}

			foreach (var rarityGO in _rarityGOs)
			{
				rarityGO.SetActive(false);
			}
		}

		/// <summary>
		/// The category handlers only refilter the list for the current step and leave the
		/// probability panel untouched.
		/// </summary>
		public void OnClickShikihimeButton()
		{
			_type = Type.SHIKIHIME;
			UpdateList();
		}

		public void OnClickKeyRingButton()
		{
			_type = Type.KEY_RING;
			UpdateList();
		}

		public void OnClickGardenObjectButton()
		{
			_type = Type.GARDEN_OBJECT;
			UpdateList();
		}

		public void OnClickRightButton()
		{
			ChangeStep(true);
		}

		public void OnClickLeftButton()
		{
			ChangeStep(false);
		}

		private void ChangeStep(bool isUp)
		{
			// With one step there is nothing to cycle, and nothing is redrawn.
			if (_gachaStepMasterDic.Count == 1)
			{
				return;
			}
			if (isUp)
			{
				_currentStep++;
				// Wraps around; with 3 steps, going right from 3 gives 1 and going left from 1
				// gives 3.
				if (_currentStep > _gachaStepMasterDic.Count)
				{
					_currentStep = 1;
				}
			}
			else
			{
				_currentStep--;
				if (_currentStep <= 0)
				{
					_currentStep = _gachaStepMasterDic.Count;
				}
			}
			// The panel goes first so the buttons match the new step; _type is not chosen again,
			// so the list shows the old category even if the new step has no such items.
			UpdateProbabilityGroup();
			UpdateList();
			SetStepText();
		}

		private void SetStepText()
		{
			_stepGO.FindDeep("Text").GetComponent<Text>().text = "ステップ" + _currentStep;
		}

		public void OnClickDetailButton(ShikihimeMasterVO shikihimeMasterVO)
		{
			if (shikihimeMasterVO == null)
			{
				return;
			}

			// Takes the job master for this shikihime at its first rarity, then keeps the active
			// abilities whose keys appear in that job's ability codes.
			var jobModel = App.core.jobMasters.Values.FirstOrDefault(a => a.shikihime_code == shikihimeMasterVO.code && a.rarity == shikihimeMasterVO.first_rarity);
			var ability_codes = jobModel.active_ability_codes;
			var list = (from a in App.core.activeAbilityMasterDic where ability_codes.Contains(a.Key) select a.Value).ToList();

			var window = Instantiate(_shikihimeDetailWindowPrefab).GetComponent<ShikihimeDetailWindow>();
			window.Initialize(shikihimeMasterVO, jobModel, list);
			WindowManager.OpenWithModal(window, true);
		}

		public void OnClickCloseButton()
		{
			AnimationClose();
		}

		protected override void Dispose()
		{
			base.Dispose();
			// The window destroys its own GameObject once the base disposal has run.
			Destroy(gameObject);
		}

		private enum Type
		{
			SHIKIHIME,
			KEY_RING,
			GARDEN_OBJECT
		}
	}
}
