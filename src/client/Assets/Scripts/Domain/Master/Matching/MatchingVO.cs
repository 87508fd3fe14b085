/*
 * Holds client-side state for one matching room: owner, players, limits, password, countdown and a
 * reactive status that uses the STATUS_ constants. ErrorReason lists why joining or staying in a
 * room can fail.
 */
using UnityEngine;
using UniRx;

namespace Jalriren.VO
{
	public class MatchingVO {

		#region public members

		public enum ErrorReason
		{
			none = 0,
			member_full = 1,
			battle_started = 2,
			no_room = 3,
			owner_timeout = 4,
			kicked = 5,
			passworded = 6,
		};

		public int id;
		public const int STATUS_MATCHING = 1;		// マッチング中
		public const int STATUS_READY = 2;			// バトル準備中(メンバーが埋まってカウントダウンしている状態)
		public const int STATUS_IN_BATTLE = 3;		// バトル開始した
		public const int STATUS_AFTER_BATTLE = 4;	// バトル終了してリザルト中
		public const int STATUS_QUITED = 5;			// 自分がロビーから抜けた
		public const int STATUS_KICKED = 6;			// ホストにキックされた
		public const int STATUS_AFTER_EXPIRED = 10;	// リザルト画面のクライアント側の放置チェックが通らなかった
		/// <summary>
		/// Has no initializer, so it stays null until assigned.
		/// </summary>
		public ReactiveProperty<int> status;
		public int owner_id;
		public string owner_name;
		public int owner_rank;
		public ReactiveCollection<RaidPlayerVO> raidPlayers = new ReactiveCollection<RaidPlayerVO>();
		public EnemyPopVO enemyPopVO;
		public int matching_player_max;
		public int matching_player_min;
		public int required_rank;
		public int left_sec;
		public string password;
		public int member_count;
		public int difficulty;
		public float published_time;
		public System.DateTime receiveDate;
		public ReactiveProperty<bool> isJoinRoomSceneLoaded = new ReactiveProperty<bool>();

		/// <summary>
		/// Replaces the property with a fresh one. Subscribers to the old instance get no later
		/// values, so they must subscribe again after this call.
		/// </summary>
		public void InitReactiveProperty() {
			isJoinRoomSceneLoaded = new ReactiveProperty<bool> ();
		}

		#endregion
	}
}
