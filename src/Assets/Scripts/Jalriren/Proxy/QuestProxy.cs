/*
 * Loads quests, claims rewards for finished ones, and applies those rewards locally to the shared
 * player. Complete and CompleteAll post to the server and gather the claimed QuestMasterVOs. They
 * then add the rewards through AddQuestRewards, copy the experience values from the response, and
 * report whether the response's rank differs from the local one. LoadCurrentQuests shows a
 * WindowModal while its request runs. BuildQuestVOs is public and turns a JSON array into QuestVOs
 * for both loading methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Jalriren.VO;
using Jalriren.Core;
using Jalriren.SceneController;

namespace Jalriren.Proxy
{
	public class QuestProxy : BaseProxy
	{
		public QuestProxy()
		{
		}

		// ------------------------------------------------------------
		/// <summary>
		/// クエスト全ロード（AJAX）
		/// </summary>
		public void Load(System.Action<List<QuestVO>> callback)
		{
			loader.GetJSON("/api/quests.json", null, delegate(JsonData json) {

				callback( BuildQuestVOs( json ) );

			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// クエストを受け取る
		/// </summary>
		public void Complete(QuestVO questVO, System.Action<bool> callback)
		{
			loader.PostJSON("/api/quests/" + questVO.id + "/complete.json",
			                null,
			                delegate(JsonData json) {

				List<QuestMasterVO> list = new List<QuestMasterVO>();
				// A single quest is wrapped in a list so that AddQuestRewards serves both single
				// and bulk completion.
				list.Add(questVO.master);

				AddQuestRewards(list);

				Core.App.core.playerVO.rank_exp = (int)json["rank_exp"];
				Core.App.core.playerVO.current_rank_exp = (int)json["current_rank_exp"];
				Core.App.core.playerVO.next_rank_up_exp = (int)json["next_rank_up_exp"];

				// The rank itself is not stored here, so the local rank keeps its old value while
				// the comparison reports the change. For example, a local rank of 4 and a response
				// rank of 5 give true.
				var isChangedRank = (int)json["rank"] != Core.App.core.playerVO.rank;
				if (callback != null) {
					callback( isChangedRank );
				}

			}, null);
		}

		// ------------------------------------------------------------
		/// <summary>
		/// クエストを一括受取する
		/// </summary>
		public void CompleteAll(int category, System.Action<List<QuestMasterVO>, bool> callback)
		{
			JsonData jsonData = new JsonData();
			jsonData["category"] = category;

			loader.PostJSON("/api/quests/complete_all.json",
			                jsonData,
			                delegate(JsonData json) {

				JsonData questCodes = json["quest_codes"];

				List<QuestMasterVO> list = new List<QuestMasterVO>();
				for (int i=0; i < questCodes.Count; i++) {
					// Each returned code is looked up with the questMasters dictionary indexer,
					// which throws if the code is not loaded there.
					list.Add(Core.App.core.questMasters[(int)questCodes[i]]);
				}

				AddQuestRewards(list);

				Core.App.core.playerVO.rank_exp = (int)json["rank_exp"];
				Core.App.core.playerVO.current_rank_exp = (int)json["current_rank_exp"];
				Core.App.core.playerVO.next_rank_up_exp = (int)json["next_rank_up_exp"];

				var isChangedRank = (int)json["rank"] != Core.App.core.playerVO.rank;
				if (callback != null) {
					callback( list, isChangedRank );
				}

			}, null);
		}

		public void AddQuestRewards( List<QuestMasterVO> questVOs )
		{
			foreach (QuestMasterVO questVO in questVOs) {
				var tempAmount = questVO.reward_item_amount;
				// The reward's kind comes from the first itemMasters entry whose code matches
				// reward_item_code.
				switch (Core.App.core.itemMasters.FirstOrDefault(item => item.Value.code == questVO.reward_item_code).Value.kind) {
					// Money
					case VO.ItemKind.ITEM_KIND_MONEY:
						Core.App.core.playerVO.money += tempAmount;
						break;

					// Gold coin
					case VO.ItemKind.ITEM_KIND_GOLD_COIN:
						Core.App.core.playerVO.point += tempAmount;
						break;

					// AP
					case VO.ItemKind.ITEM_KIND_AP:
						Core.App.core.playerVO.ap += tempAmount;
						// AP is capped at max_ap. For example, ap 95 plus a reward of 20 with
						// max_ap 100 ends at 100.
						if (Core.App.core.playerVO.ap > Core.App.core.gameInfoVO.max_ap) {
							Core.App.core.playerVO.ap = Core.App.core.gameInfoVO.max_ap;
						}
						break;

					// Diamond
					case VO.ItemKind.ITEM_KIND_CASH:
						// Diamond rewards and every other kind leave local values unchanged.
						break;

					default:
						break;

				}
			}
		}

		// ------------------------------------------------------------
		/// <summary>
		/// 現在挑戦中のクエストを調べる
		/// </summary>
		public void LoadCurrentQuests( System.Action<List<QuestVO>> callback )
		{
			// The modal is shown before the request starts and hidden just before callback runs.
			WindowModal modal = WindowModal.Build();
			modal.transform.SetParent( WindowManager.instance.transform, false );
			modal.Show();

			loader.GetJSON("/api/quests/current.json", null, delegate(JsonData json) {

				// Here the list is nested under quests, while Load passes the top-level array.
				List<QuestVO> questVOs = BuildQuestVOs(json["quests"]);

				modal.Hide();
				callback( questVOs );
			}, null );
		}

		//-------------------------------------------------------------------------------------
		public List<QuestVO> BuildQuestVOs( JsonData json )
		{
			List<QuestVO> list = new List<QuestVO>();

			for ( int i = 0; i < json.Count; i++ ) {
				QuestVO vo = BuildQuestVO(json[i]);
				list.Add(vo);
			}

			return list;
		}

		//-------------------------------------------------------------------------------------
		private QuestVO BuildQuestVO(JsonData json)
		{
			QuestVO vo = new QuestVO();

			//basic
			json2vo(vo, json);

			return vo;
		}
	}
}
