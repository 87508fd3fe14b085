/*
 * Keeps the room rows in step with App.core.currentMatchingList. Initialize clears the rows,
 * builds them, and registers faye callbacks that rebuild from that list when the room count or the
 * members change. Rows are matched by matching id, so a known id is refreshed in place and a new
 * id gets a new row. Rooms that leave the list stay on screen marked dissolved. Dispose
 * unregisters both callbacks.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using Jalriren;
using Jalriren.Core;
using Jalriren.Util;
using Jalriren.VO;
using UnityEngine;

namespace Scenes.Matching {
	public class RoomListModule : MonoBehaviour {
		[SerializeField]
		private Transform	_roomListParent;
		[SerializeField]
		private GameObject 	_roonListItemPrefab;
		[SerializeField]
		private GameObject	_nonRoomGO;

		private Action<MatchingVO>	_onClickRoomCallBack;

		private List<RoomListItem>	_createdRoomListItem = new List<RoomListItem>();

		public void Initialize(Action<MatchingVO> onClickRoomCallBack)
		{
			this._onClickRoomCallBack = onClickRoomCallBack;

			this.ClearRoomList();
			this.UpdateRoomList(App.core.currentMatchingList.ToList());
			this._nonRoomGO.SetActive(App.core.currentMatchingList.Count == 0);
			App.proxy.fayeProxy.onRoomCountChange = () => {
				this.UpdateRoomList(App.core.currentMatchingList.ToList());
			};

			App.proxy.fayeProxy.onUpdateMember = () => {
				this.UpdateRoomList(App.core.currentMatchingList.ToList());
			};
		}

		private void UpdateRoomList(List<MatchingVO> matchingVOList)
		{
			IEnumerable<int> updatedMatchingIDs = matchingVOList.Select( vo => vo.id );
			foreach (MatchingVO matchingVO in matchingVOList)
			{
				this.UpdateRoom(matchingVO);
			}

			// Ids missing from the latest list are marked dissolved, not removed, so their rows
			// stay until ClearRoomList.
			this._createdRoomListItem.Where( a => !updatedMatchingIDs.Contains(a.matchingVO.id) ).ForEach( a => a.SetDissolutionActive(true) );
		}

		private void UpdateRoom(MatchingVO matchingVO)
		{
			// Any room hides the empty-list notice; only Initialize can show it.
			this._nonRoomGO.SetActive(false);
			RoomListItem listItem = null;

			if (this._createdRoomListItem.Exists (item => item.matchingVO.id == matchingVO.id))
			{
				listItem = this._createdRoomListItem.FirstOrDefault(item => item.matchingVO.id == matchingVO.id);
				listItem.SetData(matchingVO);
			}
			else
			{
				listItem = GameObject.Instantiate(this._roonListItemPrefab).GetComponent<RoomListItem>();
				listItem.Initialize(matchingVO, OnClickRoomList);
				listItem.transform.SetParent(this._roomListParent, false);

				this._createdRoomListItem.Add(listItem);
			}
			// A room counts as full only at exactly matching_player_max members; passing false
			// also clears the marker after someone leaves.
			listItem.SetFullMemverActive(matchingVO.matching_player_max == matchingVO.member_count);
		}

		public void ClearRoomList()
		{
			this._createdRoomListItem.Clear();

			foreach (Transform t in this._roomListParent)
			{
				GameObject.Destroy(t.gameObject);
			}
		}

		private void OnClickRoomList(MatchingVO matchingVO)
		{
			if (this._onClickRoomCallBack != null) {
				this._onClickRoomCallBack(matchingVO);
			}
		}

		public void Dispose()
		{
			App.proxy.fayeProxy.onUpdateMember = null;
			App.proxy.fayeProxy.onRoomCountChange = null;
		}
	}
}
