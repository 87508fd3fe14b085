/*
 * Lets the player pick the one key ring to strengthen. The player's rings are sorted with the
 * shared sort settings, shown in a scroll view with a held-versus-limit count, and a click selects
 * a single ring and shows its details. Deciding either rejects material-only, sell-only and
 * max-level rings with a message, or opens the material screen with the chosen ring and this
 * screen. Sorting and SetData rebuild the list from player data. Limit expansion spends points
 * through the proxy, and the mask received from the menu is switched off when this screen is
 * disabled.
 */
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.Shared;
using Scenes.UnitMenu.KeyRingsList;
using UnityEngine;
using UnityEngine.UI;
namespace Scenes.Produce {
	using Jalriren.SceneController;
	public class ProduceSelectKeyRingScreen : ScreenBase {
		[SerializeField]
		private GameObject _keyRingSortWindowPrefab;
		[SerializeField]
		private Scenes.UnitMenu.KeyRingDetailModule _keyRingDetailModule;
		[SerializeField]
		private Transform _content;
		[SerializeField]
		private GameObject _materialScreenPrefab;
		[SerializeField]
		private List<GameObject> _whenNothingInActiveList;
		[SerializeField]
		private List<GameObject> _whenNothingActiveList;
		[SerializeField]
		private KeyRingsListScrollView _keyRingsListScrollView;
		[SerializeField]
		private Text _sortText;
		[SerializeField]
		private Text _ascendingText;
		[SerializeField]
		private Text _haveNumText;
		private Mask _prevMask;

		/// <summary>
		/// prevMask is only replaced when one is given, so a later call without it keeps the mask
		/// that OnDisable releases. With no key rings, the list is skipped and only the empty-state
		/// objects are switched.
		/// </summary>
		public void Initialize(Mask prevMask = null, List<int> selectedList = null) {
			if (prevMask != null) {
				_prevMask = prevMask;
			}

			List<KeyRingVO> list = App.core.playerVO.keyRings;
			list = KeyRingSortWindow.GetSortedList(list);
			KeyRingSortWindow.SetSortText(_sortText, _ascendingText);
			_haveNumText.text = list.Count + "／" + App.core.playerVO.max_key_ring_count;

			if (list.Count == 0) {
				Nothing();
			}
			else {
				// A passed-in selection is handed to the scroll view as is; otherwise the first
				// sorted ring is preselected. The detail panel shows list[0] in both cases.
				List<int> temp = new List<int>(); // 中身をcleiすると、もととなるlistも中身がなくなる
				if (selectedList != null) {
					temp = selectedList;
				} else {
					temp.Add(list[0].id);
				}
				_keyRingsListScrollView.Init(list, true, temp, KeyRingsListScrollView.ShadowState.set);
				_keyRingDetailModule.SetData(list[0]);

				foreach (var item in _keyRingsListScrollView._keyRingsItemList) {
					AddOnClick(item.gameObject);
				}
			}
		}

		private void AddOnClick(GameObject go) {
			// The KeyRingsListItem is looked up on each click, not when the listener is added.
			go.GetComponent<Button>().onClick.AddListener(() => OnClickKeyRingItem(go.GetComponent<KeyRingsListItem>()));
		}

		public void OnClickKeyRingItem(KeyRingsListItem keyRingsListItem) {
			// Clearing before adding keeps at most one ring selected at a time.
			_keyRingsListScrollView._selectedList.Clear();
			_keyRingsListScrollView._selectedList.Add(keyRingsListItem._keyRingVO.id);
			_keyRingsListScrollView.SetCursors(KeyRingsListScrollView.ShadowState.set);
			_keyRingDetailModule.SetData(_keyRingsListScrollView.FindSelectedKeyRing());
		}

		public void OnClickSortButton() {
			KeyRingSortWindow window = Instantiate<GameObject>(_keyRingSortWindowPrefab).GetComponent<KeyRingSortWindow>();
			window.Initialize(() => {
				UpdateKeyRingList();
			});
			WindowManager.OpenWithModal(window);
		}

		public void OnClickDecideButton() {
			// The checks run in order: the material-only code, the sell-only code, then a level at
			// or above the master max_level. Only a ring that passes all three opens the material
			// screen.
			if (_keyRingsListScrollView.FindSelectedKeyRing().master.required_shikihime_code == KeyRingMasterVO.MATERIAL_ONLY_REQUIRED_CODE) {
                ConfirmWindow window = ConfirmWindow.Build("確認", "素材専用の人形は強化出来ません", null);
                WindowManager.OpenWithModal(window);
			}
			else if (_keyRingsListScrollView.FindSelectedKeyRing().master.required_shikihime_code == KeyRingMasterVO.SELL_ONLY_REQUIRED_CODE) {
                ConfirmWindow window = ConfirmWindow.Build("確認", "換金専用の人形は強化出来ません", null);
                WindowManager.OpenWithModal(window);
			}
			else if (_keyRingsListScrollView.FindSelectedKeyRing().level >= _keyRingsListScrollView.FindSelectedKeyRing().master.max_level) {
                ConfirmWindow window = ConfirmWindow.Build("確認", "これ以上強化出来ません", null);
                WindowManager.OpenWithModal(window);
			}
			else {
				ProduceMaterialScreen screen = Instantiate<GameObject>(_materialScreenPrefab).GetComponent<ProduceMaterialScreen>();
				// Passes this same screen along with the selected ring to the material screen.
				screen.Initialize(_keyRingsListScrollView.FindSelectedKeyRing(), GetComponent<ProduceSelectKeyRingScreen>());
				ScreenManager.Open(screen);
			}
		}

		/// <summary>
		/// Rebuilds the list with the current sort, then shows the details of whatever the scroll
		/// view reports as selected.
		/// </summary>
		public void SetData() {
			UpdateKeyRingList();
			_keyRingDetailModule.SetData(_keyRingsListScrollView.FindSelectedKeyRing());
		}

		private void UpdateKeyRingList() {
			KeyRingSortWindow.SetSortText(_sortText, _ascendingText);
			List<KeyRingVO> list = App.core.playerVO.keyRings;
			list = KeyRingSortWindow.GetSortedList(list);
			_haveNumText.text = list.Count + "／" + App.core.playerVO.max_key_ring_count;
			// Unlike Initialize, no selection list is passed here, and no click listeners are
			// added.
			_keyRingsListScrollView.Init(list, true, null, KeyRingsListScrollView.ShadowState.set);
		}

		public void OnClickExtensionButton() {
			// Points are checked before any request is sent; a shortfall only shows how many
			// points are needed. The confirmation previews the new limit as the current max plus
			// key_ring_count_to_be_expanded, so 100 + 10 shows 110.
			if (App.core.playerVO.point < MasterVO.Instance.GameInfoVO.point_to_expand_key_ring_count) {
				ConfirmWindow window = ConfirmWindow.Build("確認", "神霊石が不足しています。\n" + "人形の所持数上限拡張には" + MasterVO.Instance.GameInfoVO.point_to_expand_key_ring_count + "個の神霊石が必要です。", null);
				WindowManager.OpenWithModal(window);
			}
			else {
				YesNoWindow window = YesNoWindow.Build("確認", "神霊石" + MasterVO.Instance.GameInfoVO.point_to_expand_key_ring_count + "個を使用して\n" + "人形の所持数上限を" + App.core.playerVO.max_key_ring_count + "から" + (App.core.playerVO.max_key_ring_count + MasterVO.Instance.GameInfoVO.key_ring_count_to_be_expanded) + "に拡張します。", () => {
					App.proxy.keyRingProxy.Expand(() => {
						// Runs after Expand's callback, so the message and the count text read the
						// limit from the updated player data.
						ConfirmWindow window2 = ConfirmWindow.Build("確認", "人形の所持数上限が" + App.core.playerVO.max_key_ring_count + "になりました。", () => {
							List<KeyRingVO> list = App.core.playerVO.keyRings;
							_haveNumText.text = list.Count + "／" + App.core.playerVO.max_key_ring_count;
						});
						WindowManager.OpenWithModal(window2);
					}, null);
				}, null, "はい", "いいえ");
				WindowManager.OpenWithModal(window);
			}
		}

		public void OnClickSortAcsendingButton() {
			// Flips the shared ascending flag, then rebuilds the list in the new order.
			KeyRingSortWindow.SortAcsendingChange();
			UpdateKeyRingList();
		}

		private void OnDisable() {
			// Switches off the mask that the menu enabled when it opened this screen.
			if (_prevMask != null) {
				_prevMask.enabled = false;
			}
		}

		private void Nothing() {
			foreach (GameObject item in _whenNothingInActiveList) {
				item.SetActive(false);
			}
			foreach (GameObject item in _whenNothingActiveList) {
				item.SetActive(true);
			}
		}

		[SerializeField]
		private GameObject _particlePrefab;
		private GameObject _particle;
		[SerializeField]
		private Transform _particleParent;
		/// <summary>
		/// Each call creates a new particle under _particleParent at unit scale and zero position.
		/// Only the newest one is kept in _particle and returned.
		/// </summary>
		public GameObject CreateParticle() {
			_particle = Instantiate<GameObject>(_particlePrefab);
			_particle.transform.SetParent(_particleParent, false);
			_particle.GetRectTransform().localScale = Vector3.one;
			_particle.GetRectTransform().anchoredPosition = Vector3.zero;
			return _particle;
		}
	}
}
