/*
 * Screen for selling owned key rings. It lists the player's key rings in the current sort order
 * and lets the user toggle selections. The sell module's selected count and total of selling items
 * are kept current, and the sell button passes through warning dialogs before the confirm window
 * opens. It also shows the owned and maximum counts, lets the player spend points to raise the
 * maximum, and switches to empty-state objects when nothing is owned. The selection is kept as key
 * ring ids in the scroll view's _selectedList, which every handler reads or clears.
 */
using System.Collections.Generic;
using System.Linq;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.Shared;
using Scenes.UnitMenu.KeyRingsList;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController{

	public class ProduceSellScreen : ScreenBase {

		[SerializeField] GameObject _keyRingSortWindowPrefab;

		[SerializeField] GameObject _produceSellConfirmWindowPrefab;

		[SerializeField] Scenes.Produce.ProduceSellModule _sellModule;

		[SerializeField] List<GameObject> _whenNothingInActiveList;

		[SerializeField] List<GameObject> _whenNothingActiveList;

		[SerializeField] KeyRingsListScrollView _keyRingsListScrollView;

		[SerializeField] Text _sortText;

		[SerializeField] Text _ascendingText;

		[SerializeField] Text _haveNumText;

		Mask _prevMask;

		/// <summary>
		/// prevMask is stored only when one is passed, so a later call without it keeps the earlier
		/// mask; click listeners are attached only on calls that pass a mask.
		/// </summary>
		public void Initialize(Mask prevMask = null)
		{
			if (prevMask != null) _prevMask = prevMask;

			// 所持している人形一覧を取得
			List<KeyRingVO> list = App.core.playerVO.keyRings;
			// Sort field and direction come from the static KeyRingSortWindow helpers, which
			// UpdateKeyRingList also uses, so both paths order the list the same way.
			list = KeyRingSortWindow.GetSortedList(list);
			KeyRingSortWindow.SetSortText(_sortText, _ascendingText);

			_keyRingsListScrollView.Init(list, true);

			if (prevMask != null) {
				foreach (var item in _keyRingsListScrollView._keyRingsItemList)
				{
					AddOnClick(item.gameObject);
				}
			}

			// 神霊石数入力
			_sellModule.SetSoulNum();

			// 人形所持数入力
			_haveNumText.text = list.Count.ToString() + "／" + App.core.playerVO.max_key_ring_count.ToString();

			// The empty state is only switched on here; nothing in this class switches it back.
			if (list.Count == 0) {
				Nothing();
			}
		}

		void AddOnClick(GameObject go)
		{
			// The lambda captures go, so the KeyRingsListItem is looked up when the click happens.
			go.GetComponent<Button>().onClick.AddListener(() => OnClickKeyRingsListItem(go.GetComponent<KeyRingsListItem>()));
		}

		public void OnClickKeyRingsListItem(KeyRingsListItem keyRingsListItem)
		{
			// 人形の選択を切り替え
			if (_keyRingsListScrollView._selectedList.Contains(keyRingsListItem._keyRingVO.id)) {
				_keyRingsListScrollView._selectedList.Remove(keyRingsListItem._keyRingVO.id);
			} else {
				_keyRingsListScrollView._selectedList.Add(keyRingsListItem._keyRingVO.id);
			}
			_keyRingsListScrollView.SetCursors();

			// 合計売却神霊石数取得
			int totalNum = App.core.playerVO.keyRings
				.Where(x => _keyRingsListScrollView._selectedList.Contains(x.id))
					.Select(x => x.master.selling_item_num)
					.Sum();

			// 選択数取得
			int selected = _keyRingsListScrollView._selectedList.Count();
			_sellModule.SetData(selected, totalNum);

			_keyRingsListScrollView.SetCursors();
		}

		public void OnClickSortButton()
		{
			KeyRingSortWindow keyRingSortWindow = Instantiate(_keyRingSortWindowPrefab).GetComponent<KeyRingSortWindow>();
			// Rebuilds the list when the sort window closes, so the new sort settings take effect.
			keyRingSortWindow.Initialize(() =>
         {
				// ウィンドウが閉じられた時のコールバック

				UpdateKeyRingList();
			});
			WindowManager.OpenWithModal(keyRingSortWindow);
		}

		public void OnClickRemoveButton()
		{
			// 決定した人形の選択を消す
			_keyRingsListScrollView._selectedList.Clear();
			// The parameterless SetData is called only after the selection list has been cleared.
			_sellModule.SetData();
			_keyRingsListScrollView.SetCursors();
		}

		/// <summary>
		/// Leaves the selection untouched; SetData clears it first when a reset is wanted.
		/// </summary>
		void UpdateKeyRingList()
		{
			KeyRingSortWindow.SetSortText(_sortText, _ascendingText);
			List<KeyRingVO> list = App.core.playerVO.keyRings;
			list = KeyRingSortWindow.GetSortedList(list);

			_haveNumText.text = list.Count.ToString() + "／" + App.core.playerVO.max_key_ring_count.ToString();

			_keyRingsListScrollView.Init(list, true);
		}

		public void OnClickSortAcsendingButton()
		{
			KeyRingSortWindow.SortAcsendingChange();
			UpdateKeyRingList();
		}

		public void OnClickSellButton()
		{
			// Checks run in order: nothing selected, then any rarity of 3 or more, then any
			// equipped key ring (unit_id not 0). Only the first match shows its warning, so a
			// rarity-3 key ring that is also equipped triggers only the rarity warning.
			List<KeyRingVO> selectedKeyRingList = App.core.playerVO.keyRings.FindAll(x => _keyRingsListScrollView._selectedList.Contains(x.id));

			if (_keyRingsListScrollView._selectedList.Count == 0) {

				// 何も選択されていない
				WindowManager.OpenWithModal(ConfirmWindow.Build("確認", "売却人形を選択してください", null));

			} else if (selectedKeyRingList.FindAll(x => x.master.rarity >= 3).Count != 0) {

				// ☆3が選択されている

				WindowBase window = YesNoWindow.Build("確認", "☆3の人形を選択しています。\n売却してよろしいですか？", (() => { OpenProduceSellConfirmWindow(selectedKeyRingList); }));
				WindowManager.OpenWithModal(window);

			} else if (selectedKeyRingList.FindAll(x => x.unit_id != 0).Count != 0) {
				
				// 装備している人形が選択されている

				WindowBase window = YesNoWindow.Build("確認", "式姫が装備中の人形を選択しています。\n売却してよろしいですか？", (() => { OpenProduceSellConfirmWindow(selectedKeyRingList); }));

				WindowManager.OpenWithModal(window);

			} else {
				OpenProduceSellConfirmWindow(selectedKeyRingList);
			}

		}

		/// <summary>
		/// Each call instantiates a new window from the prefab and passes this screen to it.
		/// </summary>
		void OpenProduceSellConfirmWindow(List<KeyRingVO> selectedKeyRingList) {
			ProduceSellConfirmWindow produceSellConfirmWindow = Instantiate(_produceSellConfirmWindowPrefab).GetComponent<ProduceSellConfirmWindow>();
			produceSellConfirmWindow.Initialize(selectedKeyRingList, this);
			WindowManager.OpenWithModal(produceSellConfirmWindow);
		}

		/// <summary>
		/// Clears the selection before rebuilding the list, then refreshes the point count and the
		/// sell module's display.
		/// </summary>
		void SetData()
		{
			_keyRingsListScrollView._selectedList.Clear();
			UpdateKeyRingList();
			_sellModule.SetSoulNum();
			_sellModule.SetData();
		}

		void OnDisable()
		{
			// Disables the mask stored by Initialize whenever this screen is disabled.
			if (_prevMask != null) _prevMask.enabled = false;
		}

		public void OnClickExtensionButton()
		{
			// 上限を拡張する

			if (App.core.playerVO.point < MasterVO.Instance.GameInfoVO.point_to_expand_key_ring_count)
			{
				// 神霊石が不足
				ConfirmWindow window = ConfirmWindow.Build("確認", "神霊石が不足しています。\n人形の所持数上限拡張には" + MasterVO.Instance.GameInfoVO.point_to_expand_key_ring_count.ToString() + "個の神霊石が必要です。", null);
				WindowManager.OpenWithModal(window);

			} else {
				// The prompt shows the current maximum and that value plus the expansion amount;
				// for example, a maximum of 100 and an expansion of 10 reads "100から110".
				YesNoWindow window = YesNoWindow.Build("確認", "神霊石" + MasterVO.Instance.GameInfoVO.point_to_expand_key_ring_count.ToString() + "個を使用して\n人形の所持数上限を" + App.core.playerVO.max_key_ring_count + "から" + (App.core.playerVO.max_key_ring_count + MasterVO.Instance.GameInfoVO.key_ring_count_to_be_expanded).ToString() + "に拡張します。",
							() => App.proxy.keyRingProxy.Expand(() => {
								// This dialog reads max_key_ring_count when Expand's callback
								// fires, and its own callback refreshes the count text.
								ConfirmWindow window_ = ConfirmWindow.Build("確認", "人形の所持数上限が" + App.core.playerVO.max_key_ring_count + "になりました。",  //購入完了
															() => {
																List<KeyRingVO> list = App.core.playerVO.keyRings;
																_haveNumText.text = list.Count.ToString() + "／" + App.core.playerVO.max_key_ring_count.ToString();
															});
								WindowManager.OpenWithModal(window_);
							})
						);
				WindowManager.OpenWithModal(window);

			}
		}

		/// <summary>
		/// Hides the listed content objects and shows the empty-state objects.
		/// </summary>
		void Nothing()
		{
			foreach (var item in _whenNothingInActiveList)
			{
				item.SetActive(false);
			}

			foreach (var item in _whenNothingActiveList)
			{
				item.SetActive(true);
			}
		}
	}
}
