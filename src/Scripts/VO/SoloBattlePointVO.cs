using System.Collections.Generic;
using UnityEngine;

namespace Jalriren.VO {
	/// <summary>
	/// ポイント情報
	/// </summary>
	public class SoloBattlePointVO {
		public int code;
		public int field_code;
		public int field_map_part_code;
		public int field_map_object_code;

		public int layer_index;
		public int row_index;
		public int column_index;

		/// <summary>
		/// A new array on every access: row, then column; layer_index is not included.
		/// </summary>
		public int[] indexes {
			get {
				return new int[]{ row_index, column_index };
			}
		}

		/// <summary>
		/// ポイント種別 
		/// </summary>
		public int kind;

		/// <summary>
		/// ポイント種別ラベル
		/// </summary>
		static string[] KIND_LABEL = {"無","入","出","敵","宝","掘","釣"};

		/// <summary>
		/// ポイント種別ラベルを取得
		/// </summary>
		/// <returns>ポイント種別ラベル</returns>
		public string kindLabel ()
		{
			// KIND_LABEL is indexed by the KIND_* values 0 to 6; any other kind throws.
			return KIND_LABEL [kind];
		}

		/// <summary>
		/// ポイント種別一覧
		/// 
		/// 1:入口(entrance)
		/// 2:出口(exit)
		/// 3:敵(enemy)
		/// 4:宝箱(treasure)
		/// 5:採掘(mining)
		/// 6:釣り(fishing)
		/// 
		/// </summary>
		public const int KIND_NONE = 0;			// 0:無
		public const int KIND_ENTER = 1;		// 1:入口
		public const int KIND_EXIT = 2;			// 2:出口
		public const int KIND_ENEMY = 3;		// 3:敵
		public const int KIND_TREASURE = 4;		// 4:宝箱
		public const int KIND_MINING = 5;		// 5:採掘
		public const int KIND_FISHING = 6;		// 6:釣り

		/// <summary>
		/// クリア済み
		/// </summary>
		public bool cleared;

		/// <summary>
		/// 移動点
		/// </summary>
		public bool reachable;

		/// <summary>
		/// リレーションコード
		/// </summary>
		public List<int> relations;

		/// <summary>
		/// 移動関係
		/// </summary>
		public int      relation_index;

		/// <summary>
		/// 移動関係
		/// </summary>
		public List<int> relation_indexes;

		/// <summary>
		/// コンテント
		/// </summary>
		public Content content;

		/// <summary>
		/// マップ／パート prefab
		/// </summary>
		public GameObject mapPartGO;

		/// <summary>
		/// マップ／オブジェクト prefab
		/// </summary>
		public GameObject mapObjectGO;
	}

	/// <summary>
	/// コンテント
	/// </summary>
	public class Content {
		/// <summary>
		/// Per-point payload; which fields matter depends on the point kind.
		/// </summary>
		public int enemy_group_code;
		public int id;
		public int mining_code;
		public int solo_battle_field_point_code;
		public int weight;
	}
}
