/*
 * Lets the player pick which parties to send into an area, and in what order. Five party rows are
 * built from App.core.partyVOs, filtered to main or tower parties depending on whether a TowerVO
 * was given. Clicking a row toggles its selection, which is tracked in three dictionaries keyed by
 * party index: the row items, the numbered frames over selected rows, and cloned title icons in a
 * strip whose sibling order holds the pick order. Before the battle scene loads, the selection is
 * checked against party count, AP, remaining entries and, for towers, the tower's
 * isIncludeDeadUnit test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Jalriren.SceneController;
using Jalriren.UI;
using Jalriren.VO;
using Jalriren.Core;
using Scenes.Shared;
using Jalriren;

namespace Scenes.WorldMap
{
	public class PartySelectScreen : ScreenBase
	{
		private AreaMasterVO _areaMasterVO;
		private RegionMasterVO _regionMasterVO;
		[SerializeField]
		GameObject _partySelectedFramePrefab;
		[SerializeField]
		Text _selectedAreaApNumText;
		[SerializeField]
		GameObject _selectedPartyIconPrefab;
		[SerializeField]
		GameObject _selectedPartyIconListParent;
		[SerializeField]
		GameObject _partyEditScreenPrefab;
		[SerializeField]
		GameObject _partyListItemPrefab;
		[SerializeField]
		Transform _partyListParent;
		[SerializeField]
		Button _goExpeditionButton;
		[SerializeField]
		Image _goGlowImage;
		[SerializeField]
		GameObject _speedTicketInfo;
		[SerializeField]
		SpeedTicketModule _speedTicketModule;

		private TowerVO _towerVO;

		/// <summary>
		/// Tower mode depends only on whether _towerVO is set; the resulting kind filters parties
		/// and is stored in App.core.selectedPartyKind.
		/// </summary>
		private PartyVO.KINDS partyKind {
			get {
				return _towerVO == null ? PartyVO.KINDS.MAIN : PartyVO.KINDS.TOWER;
			}
		}

		/// <summary>
		/// _createdSelectedFrame holds only selected parties, and each frame's selectedIndex is its
		/// 1-based pick order. _createdPartyIconList holds the strip icon of each selected party.
		/// _createdPartyListItemList holds every row.
		/// </summary>
		Dictionary<int, PartySelectedFrame> _createdSelectedFrame = new Dictionary<int, PartySelectedFrame>();
		Dictionary<int, GameObject> _createdPartyIconList = new Dictionary<int, GameObject>();
		Dictionary<int, PartyListItem> _createdPartyListItemList = new Dictionary<int, PartyListItem>();
		/// <summary>
		/// Empty means the selection may launch; otherwise it holds the message shown instead.
		/// </summary>
		string _cantExpeditionText = string.Empty;

		public void Initialize(RegionMasterVO regionMasterVO, AreaMasterVO areaMasterVO, Action useSpeedTicketCallBack, TowerVO towerVO = null)
		{
			this._areaMasterVO = areaMasterVO;
			this._regionMasterVO = regionMasterVO;
			this._towerVO = towerVO;
			
			_selectedAreaApNumText.text = areaMasterVO.required_ap.ToString();
			
			// The strip starts with one placeholder per allowed party; each selection swaps a
			// placeholder for a title clone.
			for (int i = 0; i < areaMasterVO.party_num; i++)
			{
				GameObject selectedParty = GameObject.Instantiate(_selectedPartyIconPrefab) as GameObject;
				selectedParty.transform.SetParent(_selectedPartyIconListParent.transform, false);
			}
			
			SetPartiesData();
			
			// Tutorial gate on a fixed region code, party count and tutorial id; the modal blocks
			// touches until the tutorial's completion callback clears it.
			if (areaMasterVO.region_code == 2 && areaMasterVO.party_num == 3 && !App.core.playerVO.IsUnlockTutorial(105))
			{
				TutorialPlayer.Instance.SetNotTouchModal(true);
				
				AppProxy.Instance.tutorialProxy.Show(105, (TutorialVO tutorialVO) =>
					TutorialPlayer.Instance.Init(tutorialVO), () => 
					TutorialPlayer.Instance.SetNotTouchModal(false));
			}
			
			// Restores the last launched selection only on first build and only for the same party
			// kind. Replaying the clicks in stored order recreates the same numbering. It must run
			// after SetPartiesData because the clicks need the rows.
			if (_createdPartyIconList.Count == 0 && this.partyKind == App.core.selectedPartyKind)
			{
				foreach (PartyVO partyVO in App.core.selectedPartyVOs)
					OnClickPartyListItem(partyVO);
			}
			
			// The speed-ticket panel is shown only when the player's record for this area has all
			// missions finished, and is left as it is when no record exists. It is set up after
			// the restore so it receives the restored party indices.
			var areaVO = App.core.playerVO.areas.Where(vo => vo.area_code == areaMasterVO.code).FirstOrDefault();
			
			if (areaVO != null)
			{
				if (areaVO.IsFinishedAllMission())
				{
					_speedTicketInfo.SetActive(true);
					var party_Codes = _createdSelectedFrame.Keys.ToList();
					_speedTicketModule.Initialize(_areaMasterVO, _regionMasterVO, party_Codes, useSpeedTicketCallBack);
				}
				else
				{
					_speedTicketInfo.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Rebuilds rows and frames but keeps _createdPartyIconList, so selections survive a
		/// refresh such as returning from the edit screen.
		/// </summary>
		public void SetPartiesData()
		{
			this.ClearList();
			
			var partyVOs = App.core.partyVOs.Where(a => a.kind == (int)this.partyKind).OrderBy(vo => vo.index);
			
			// Always five rows, indices 0 to 4; an index with no stored party gets a new PartyVO
			// carrying only that index.
			for (int i = 0; i < 5; i++)
			{
				var partyVO = partyVOs.FirstOrDefault(a => a.index == i) ?? new PartyVO() { index = i };
				
				this.CreatePartyListItem(partyVO);
				
				// A selected party that now has no units loses its strip icon, which becomes a
				// placeholder, so SetSelectedFrame will not reselect it.
				if (partyVO.partyUnitVOs.Count == 0)
				{
					if (_createdPartyIconList.ContainsKey(partyVO.index))
					{
						GameObject.Destroy(_createdPartyIconList[partyVO.index].gameObject);
						_createdPartyIconList.Remove(partyVO.index);
						GameObject selectedParty = GameObject.Instantiate(_selectedPartyIconPrefab) as GameObject;
						selectedParty.transform.SetParent(_selectedPartyIconListParent.transform, false);
					}
				}
			}
			
			SetSelectedFrame();
			
			if (_speedTicketModule.isActive)
			{
				var party_Codes = _createdSelectedFrame.Keys.ToList();
				_speedTicketModule.RefreshUseButton(party_Codes);
			}
		}

		/// <summary>
		/// Recreates one frame per surviving strip icon, numbering them 1, 2, 3 by sibling order.
		/// Each frame is parented to the row with the same party index, so that row must already
		/// exist.
		/// </summary>
		public void SetSelectedFrame()
		{
			int index = 0;
			foreach (KeyValuePair<int, GameObject> kvp in _createdPartyIconList.OrderBy(pair => pair.Value.transform.GetSiblingIndex()))
			{
				PartySelectedFrame partySelectedFrame = (GameObject.Instantiate(_partySelectedFramePrefab) as GameObject).GetComponent<PartySelectedFrame>();
				partySelectedFrame.selectedIndex = index + 1;
				partySelectedFrame.transform.SetParent(_createdPartyListItemList[kvp.Key].transform, false);
				_createdSelectedFrame.Add(kvp.Key, partySelectedFrame);
				index++;
			}

			this.UpdateSelectedFrame();
			this.CheckExpeditionButtonInteractable();
		}
		
		private void CreatePartyListItem(PartyVO partyVO)
		{
			PartyListItem partyListItem = (GameObject.Instantiate(_partyListItemPrefab) as GameObject).GetComponent<PartyListItem>();
			partyListItem.Initialize(partyVO, this.OnClickPartyListItem, this.OnClickPartyEditButton, _towerVO);
			_createdPartyListItemList.Add(partyVO.index, partyListItem);
			partyListItem.transform.SetParent(_partyListParent, false);
		}


		/// <summary>
		/// Clones the row's title as the strip icon and inserts it at _createdSelectedFrame.Count;
		/// the caller adds the new frame only afterwards, so the clone lands right after existing
		/// icons. Children from party_num onward are then destroyed. With party_num 3 and one pick,
		/// the strip is icon, placeholder, placeholder. The clone makes it icon, clone,
		/// placeholder, placeholder, and the last placeholder goes.
		/// </summary>
		private void SetSelectedPartyIcon(Transform selectTitle, int key)
		{
			GameObject go = GameObject.Instantiate(selectTitle.gameObject) as GameObject;
			_createdPartyIconList.Add(key, go);
			go.transform.SetParent(_selectedPartyIconListParent.transform, false);
			go.transform.SetSiblingIndex(_createdSelectedFrame.Count);

			for (int i = _areaMasterVO.party_num; i < _selectedPartyIconListParent.transform.childCount; i++)
			{
				GameObject.Destroy(_selectedPartyIconListParent.transform.GetChild(i).gameObject);
			}
		}

		/// <summary>
		/// Recomputes _cantExpeditionText from the current selection; when several checks fail,
		/// only the first in this order is reported: too many parties, AP, remaining entries, no
		/// selection.
		/// </summary>
		private void CheckExpeditionButtonInteractable()
		{
			bool isMaxParty = _createdSelectedFrame.Count <= _areaMasterVO.party_num;
			bool isSelectedParty = _createdSelectedFrame.Count > 0;
			bool isSacisfiedAP = App.core.playerVO.ap >= _areaMasterVO.required_ap;
			bool isRemainChargeCount = true;

			// A region with no charRegions entry has no entry limit; when an entry exists, its
			// enterable_count must be above zero.
			if (App.core.playerVO.charRegions.Exists(vo => vo.region_code == _areaMasterVO.region_code))
			{
				int remainChargeCount = App.core.playerVO.charRegions.Where(vo => vo.region_code == _areaMasterVO.region_code).FirstOrDefault().enterable_count;
				isRemainChargeCount = remainChargeCount > 0;
			}
			
			_cantExpeditionText = string.Empty;
			
			if (!isMaxParty)
				_cantExpeditionText = "出撃できる討伐隊は" + _areaMasterVO.party_num + "つまでです";
			else if (!isSacisfiedAP)
				_cantExpeditionText = "スタミナが不足しています";
			else if (!isRemainChargeCount)
				_cantExpeditionText = "挑戦回数が残っていません";
			else if (!isSelectedParty)
				_cantExpeditionText = "出撃する討伐隊を選択してください";
		}


		private void OnClickPartyListItem(PartyVO partyVO)
		{
			// Deselecting shifts later picks down by one, so removing pick 2 of 3 turns pick 3
			// into 2. It then swaps the strip icon for a placeholder appended at the end and
			// destroys the frame.
			if (_createdSelectedFrame.Keys.Contains(partyVO.index))
			{
				_createdSelectedFrame.Values
					.Where(frame => frame.selectedIndex > _createdSelectedFrame[partyVO.index].selectedIndex)
					.ForEach(frame => frame.selectedIndex -= 1);

				GameObject.Destroy(_createdPartyIconList[partyVO.index].gameObject);
				_createdPartyIconList.Remove(partyVO.index);
				GameObject selectedPartyIcon = GameObject.Instantiate(_selectedPartyIconPrefab) as GameObject;
				selectedPartyIcon.transform.SetParent(_selectedPartyIconListParent.transform, false);

				GameObject.Destroy(_createdSelectedFrame[partyVO.index].gameObject);
				_createdSelectedFrame.Remove(partyVO.index);
			}
			else
			{
				// Selection is ignored once the area's party limit is reached or when the party
				// has no units.
				if (_createdSelectedFrame.Count >= _areaMasterVO.party_num)
					return;

				if (partyVO.partyUnitVOs.Count == 0)
					return;

				PartySelectedFrame partySelectedFrame = (GameObject.Instantiate(_partySelectedFramePrefab) as GameObject).GetComponent<PartySelectedFrame>();
				partySelectedFrame.selectedIndex = _createdSelectedFrame.Count + 1;
				partySelectedFrame.transform.SetParent(_createdPartyListItemList[partyVO.index].transform, false);
				// The icon is cloned from the row's child named Title, so the row prefab must
				// contain it.
				this.SetSelectedPartyIcon(_createdPartyListItemList[partyVO.index].transform.FindChild("Title"), partyVO.index);
				_createdSelectedFrame.Add(partyVO.index, partySelectedFrame);
			}
			
			UpdateSelectedFrame();
			CheckExpeditionButtonInteractable();

			var party_Codes = _createdSelectedFrame.Keys.ToList();

			if (_speedTicketModule.isActive)
				_speedTicketModule.RefreshUseButton(party_Codes);
		}

		/// <summary>
		/// The frame with the lowest selectedIndex shows the main image and every other frame shows
		/// the sub image.
		/// </summary>
		private void UpdateSelectedFrame()
		{
			bool isMain = true;
			List<PartySelectedFrame> frames = _createdSelectedFrame.Values.OrderBy(frame => frame.selectedIndex).ToList();

			foreach (PartySelectedFrame frame in frames)
			{
				frame.SetImage(isMain);
				if (isMain)
					isMain = false;
			}
		}

		/// <summary>
		/// Opens the edit screen for this party. When editing finishes, the screen one step back is
		/// taken as a PartySelectScreen, refreshed and reopened.
		/// </summary>
		private void OnClickPartyEditButton(PartyVO partyVO)
		{
			PartyEditScreen partyEditScreen = (GameObject.Instantiate(_partyEditScreenPrefab) as GameObject).GetComponent<PartyEditScreen>();
			partyEditScreen.Initialize(partyVO.index, false, this._towerVO, () => {
				PartySelectScreen preScreen = ScreenManager.GetPreScreen(1) as PartySelectScreen;
				preScreen.SetPartiesData();
				ScreenManager.Open(preScreen, false, true, true);
			});

			ScreenManager.Open(partyEditScreen, false, true, true);
		}

		
		public void OnClickGoExpeditionButton()
		{
			// Rechecked here because AP or remaining entries may have changed since the last
			// selection change.
			this.CheckExpeditionButtonInteractable();
			
			if (!_cantExpeditionText.Equals(string.Empty))
			{
				ConfirmWindow window = ConfirmWindow.Build("確認", _cantExpeditionText, null);
				WindowManager.OpenWithModal(window, true);
				return;
			}
			
			if (this.IncludeDeadUnitFor(_towerVO))
			{
				ConfirmWindow window = ConfirmWindow.Build("確認", "負傷した式姫が編成に含まれています", null);
				WindowManager.OpenWithModal(window, true);
				return;
			}

			// Saves the selection in pick order together with the party kind; Initialize uses both
			// to restore it.
			App.core.selectedPartyVOs.Clear();
			App.core.selectedPartyKind = partyKind;

			List<KeyValuePair<int, PartySelectedFrame>> sortedFrameList = new List<KeyValuePair<int, PartySelectedFrame>>(_createdSelectedFrame);
			sortedFrameList.Sort((x, y) => x.Value.selectedIndex - y.Value.selectedIndex);

			foreach (KeyValuePair<int, PartySelectedFrame> kvp in sortedFrameList)
			{
				int partyIndex = kvp.Key;
				// First requires a stored party of this kind for every selected index.
				PartyVO partyVO = App.core.partyVOs.First(a => a.kind == (int)this.partyKind && a.index == partyIndex);
				App.core.selectedPartyVOs.Add(partyVO);					
			}

			// The battle scene gets the party indices from the dictionary keys, not from the
			// sorted list.
			var party_Codes = _createdSelectedFrame.Keys.ToArray();
			SoloBattleScene.Load(_areaMasterVO.code, party_Codes);
		}

		/// <summary>
		/// Only tower runs are checked: unit ids from the selected tower parties are gathered and
		/// passed to the tower's test.
		/// </summary>
		bool IncludeDeadUnitFor(TowerVO towerVO)
		{
			if (towerVO == null) return false;

			var frames = this._createdSelectedFrame.Keys;
			var partyVOs = App.core.partyVOs.Where(a => a.kind == (int)PartyVO.KINDS.TOWER && frames.Contains(a.index));
			var unitIds = partyVOs.SelectMany(a => a.unitIds).ToList();

			return towerVO.isIncludeDeadUnit(unitIds);
		}

		
		/// <summary>
		/// Leaves _createdPartyIconList and the strip untouched; SetSelectedFrame relies on them to
		/// rebuild the frames.
		/// </summary>
		private void ClearList()
		{
			_createdPartyListItemList.Clear();
			_createdSelectedFrame.Clear();
			
			foreach (Transform trans in _partyListParent)
			{
				GameObject.Destroy(trans.gameObject);
			}
		}
	}
}
