/*
 * Wraps the group chat endpoints: each method sends one request through the inherited loader and
 * passes the parsed reply to the caller's callback. Replies are either an array of group chats or
 * an array of members, and the Build helpers at the bottom turn them into view objects. Load,
 * Join, RejectApplication, Leave and RemoveChat also store the resulting chat list in
 * App.core.currentGroupChatVOs, so that shared list changes only when one of those requests
 * returns. The other calls leave it untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.Proxy
{
	public class GroupChatProxy : BaseProxy
	{
		public GroupChatProxy()
		{
		}

		/// <summary>
		/// The reply body is ignored and callback gets no data. The new chat appears in
		/// currentGroupChatVOs only after a later Load or another call that replaces the list.
		/// </summary>
		public void Create(string group_chat_name, System.Action callback)
		{
			JsonData json = new JsonData();
			json["name"] = group_chat_name;
			loader.PostJSON("/api/group_chats.json", json, (data) => {
				callback(); });
		}

		/// <summary>
		/// Builds the same kind of GroupChatVO list as Load but, unlike Load, does not overwrite
		/// App.core.currentGroupChatVOs.
		/// </summary>
		public void LoadOwnerOrSubLeaderGroupChat(System.Action<List<GroupChatVO>> callback)
		{
			loader.GetJSON("/api/group_chats/owner_or_sub_leader_group_chats.json", null, (data) => {
				var vos = BuildGroupChatVOs(data);
				callback(vos);
			});
		}

		public void Load(System.Action<List<GroupChatVO>> callback)
		{
			loader.GetJSON("/api/group_chats.json", null, (data) => {
				var vos = BuildGroupChatVOs(data);
				// Replaces the shared list instead of merging into it, so code holding a reference
				// to the previous list keeps seeing the old contents.
				App.core.currentGroupChatVOs = vos;
				callback(vos);
			});
		}

		public void Invite(int group_chat_id, int player_id, System.Action callback)
		{
			JsonData json = new JsonData();
			json["group_chat_id"] = group_chat_id;
			json["player_id"] = player_id;
			loader.PostJSON("/api/group_chats/invite.json", json, (data) => {
				callback();
			});
		}

		/// <summary>
		/// Only Join and RejectApplication accept an error callback, which is handed to the loader;
		/// every other method here passes none.
		/// </summary>
		public void Join(int group_chat_id, System.Action<List<GroupChatVO>> callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData json = new JsonData();
			json["group_chat_id"] = group_chat_id;
			loader.PostJSON("/api/group_chats/join.json", json, (data) => {
				var vos = BuildGroupChatVOs(data);
				App.core.currentGroupChatVOs = vos;
				callback(vos);
			}, error_callback);
		}

		public void RejectApplication(int group_chat_id, System.Action<List<GroupChatVO>> callback, AppLoader.ErrorCallback error_callback = null)
		{
			JsonData json = new JsonData();
			json["group_chat_id"] = group_chat_id;
			loader.PostJSON("/api/group_chats/reject_application.json", json, (data) => {
				var vos = BuildGroupChatVOs(data);
				App.core.currentGroupChatVOs = vos;
				callback(vos);
			}, error_callback);
		}

		public void Leave(int group_chat_id, System.Action<List<GroupChatVO>> callback)
		{
			JsonData json = new JsonData();
			json["group_chat_id"] = group_chat_id;
			loader.PostJSON("/api/group_chats/leave.json", json, (data) => {
				var vos = BuildGroupChatVOs(data);
				App.core.currentGroupChatVOs = vos;
				callback(vos);
			});
		}

		public void RemoveChat(int group_chat_id, System.Action<List<GroupChatVO>> callback)
		{
			JsonData json = new JsonData();
			json["group_chat_id"] = group_chat_id;
			loader.PostJSON("/api/group_chats/remove_chat.json", json, (data) => {
				var vos = BuildGroupChatVOs(data);
				App.core.currentGroupChatVOs = vos;
				callback(vos);
			});
		}

		/// <summary>
		/// The chat id travels as a query string value, so it is converted with ToString. The reply
		/// is a member array, not a chat array.
		/// </summary>
		public void Members(int group_chat_id, System.Action<List<GroupChatMemberVO>> callback)
		{
			var query = new Dictionary<string, string>
			{
				{"group_chat_id", group_chat_id.ToString()},
			};
			loader.GetJSON("/api/group_chats/members.json", query, (data) => {
				var vos = BuildGroupChatMemberVOs(data);
				callback(vos);
			});
		}

		/// <summary>
		/// Member-management calls such as this one pass the returned member list straight to
		/// callback and do not store it in App.core.
		/// </summary>
		public void RemoveMember(int group_chat_id, int player_id, System.Action<List<GroupChatMemberVO>> callback)
		{
			JsonData json = new JsonData();
			json["group_chat_id"] = group_chat_id;
			json["player_id"] = player_id;
			loader.PostJSON("/api/group_chats/remove_member.json", json, (data) => {
				var vos = BuildGroupChatMemberVOs(data);
				callback(vos);
			});
		}

		public void AssignSubLeader(int group_chat_id, int player_id, System.Action<List<GroupChatMemberVO>> callback)
		{
			JsonData json = new JsonData();
			json["group_chat_id"] = group_chat_id;
			json["player_id"] = player_id;
			loader.PostJSON("/api/group_chats/assign_sub_leader.json", json, (data) => {
				var vos = BuildGroupChatMemberVOs(data);
				callback(vos);
			});
		}

		/// <summary>
		/// Unlike AssignSubLeader, the request carries only group_chat_id and no player_id.
		/// </summary>
		public void ResingSubLeader(int group_chat_id, System.Action<List<GroupChatMemberVO>> callback)
		{
			JsonData json = new JsonData();
			json["group_chat_id"] = group_chat_id;
			loader.PostJSON("/api/group_chats/resign_sub_leader.json", json, (data) => {
				var vos = BuildGroupChatMemberVOs(data);
				callback(vos);
			});
		}

		public void DevolutionAuth(int group_chat_id, int player_id, System.Action<List<GroupChatMemberVO>> callback)
		{
			JsonData json = new JsonData();
			json["group_chat_id"] = group_chat_id;
			json["player_id"] = player_id;
			loader.PostJSON("/api/group_chats/devolution_group_chat_auth.json", json, (data) => {
				var vos = BuildGroupChatMemberVOs(data);
				callback(vos);
			});
		}

		public void RemoveApplication(int group_chat_id, int player_id, System.Action<List<GroupChatMemberVO>> callback)
		{
			JsonData json = new JsonData();
			json["group_chat_id"] = group_chat_id;
			json["player_id"] = player_id;
			loader.PostJSON("/api/group_chats/remove_application.json", json, (data) => {
				var vos = BuildGroupChatMemberVOs(data);
				callback(vos);
			});
		}

		/// <summary>
		/// Maps each element of the JSON array in order; an empty array yields an empty list.
		/// </summary>
		public List<GroupChatVO> BuildGroupChatVOs(JsonData json)
		{
			List<GroupChatVO> vos = new List<GroupChatVO>();
			for (var i = 0; i < json.Count; i++) {
				vos.Add(BuildGroupChatVO(json[i]));
			}
			return vos;
		}

		public GroupChatVO BuildGroupChatVO(JsonData json)
		{
			GroupChatVO vo = new GroupChatVO();
			json2vo(vo, json);
			return vo;
		}

		private List<GroupChatMemberVO> BuildGroupChatMemberVOs(JsonData json)
		{
			List<GroupChatMemberVO> vos = new List<GroupChatMemberVO>();
			for (var i = 0; i < json.Count; i++) {
				vos.Add(BuildGroupChatMemberVO(json[i]));
			}
			return vos;
		}

		/// <summary>
		/// player_info is optional. When the key is absent, playerVO keeps whatever value a new
		/// GroupChatMemberVO starts with, so readers of playerVO cannot assume it is set. When the
		/// key is present, playerProxy.BuildPlayerVO builds it with null as the second argument.
		/// </summary>
		private GroupChatMemberVO BuildGroupChatMemberVO(JsonData json)
		{
			GroupChatMemberVO vo = new GroupChatMemberVO();
			json2vo(vo, json);
			if (json.Keys.Contains("player_info")) {
				vo.playerVO = App.proxy.playerProxy.BuildPlayerVO(json["player_info"], null);
			}
			return vo;
		}

	}
}
