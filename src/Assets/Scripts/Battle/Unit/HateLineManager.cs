/*
 * Keeps one HateLine per enemy, keyed by battle_index, following each enemy's hate_unit_id. Every
 * Update removes lines for enemies with zero real_hp or no hate, and creates or retargets lines
 * for the rest. Initialize must set the manager before the first Update.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace Jalriren.Battle.Unit {
	public class HateLineManager : MonoBehaviour {
		
		[SerializeField]
		private	GameObject	linePrefab; // ヘイトラインのプレハブ
		
		
		// ここからラインを作って配置（必要できたら消したりする）
		private BattleUnitManager _manager;
		private Dictionary<int, HateLine> _createdLineDic = new Dictionary<int, HateLine>(); // key = battle_unit_id

		public void Initialize(BattleUnitManager manager) {
			_manager = manager;
		}
		
		void Update () {
			List<EnemyBattleUnit> enemyUnits = _manager.enemyBattleUnitList;
			List<PlayerBattleUnit> playerUnits = _manager.playerBattleUnitList;
			if (enemyUnits == null || playerUnits == null) return;
			foreach (EnemyBattleUnit enemy in enemyUnits) {
				// 死んでる敵か、ヘイトを持っていない
				if (enemy.enemyUnitVO.real_hp == 0 || enemy.enemyUnitVO.hate_unit_id == 0) {
					DestroyLine(enemy);
				} else {
					PlayerBattleUnit target = playerUnits.FirstOrDefault(vo => vo.unitVO.id == enemy.enemyUnitVO.hate_unit_id);
					CreateLine(enemy, target); // ターゲットを決める
				}
			}
		}

		public void CreateLine(EnemyBattleUnit enemy, PlayerBattleUnit target) {
			int enemyUnitId = enemy.enemyUnitVO.battle_index;
			// すでに作っている
			if (_createdLineDic.Keys.Contains(enemyUnitId)) {
				// ターゲットが変わっていたらラインの位置を変更する
				if (_createdLineDic[enemyUnitId].target.unitVO.id != target.unitVO.id) {
					_createdLineDic[enemyUnitId].target = target;
					_createdLineDic[enemyUnitId].lineRen.SetPosition(0, enemy.transform.position);
					_createdLineDic[enemyUnitId].lineRen.SetPosition(1, target.transform.position);
				}
				// まだ作っていない
			} else {
				GameObject lineObj = Instantiate(linePrefab);
				HateLine line = lineObj.GetComponent<HateLine>();
				line.Initialize(enemy, target);
				lineObj.transform.SetParent(transform);
				LineRenderer ren = lineObj.GetComponent<LineRenderer>();
				ren.SetPosition(0, enemy.transform.position);
				ren.SetPosition(1, target.transform.position);
				// Lines are parented to this manager and drawn on the BehindCharacter sorting
				// layer.
				ren.sortingLayerName = "BehindCharacter";
				line.lineRen = ren;
				_createdLineDic.Add(enemyUnitId, line);
			}
		}
		
		public void DestroyLine(EnemyBattleUnit enemy) {
			int enemyUnitId = enemy.enemyUnitVO.battle_index;
			// Does nothing when the enemy has no line, so Update can call this every frame.
			if (_createdLineDic.Keys.Contains(enemyUnitId)) {
				Destroy(_createdLineDic[enemyUnitId].gameObject);
				_createdLineDic.Remove(enemyUnitId);
			}
		}
		
		private Vector3[] LinePoses(EnemyBattleUnit enemy, PlayerBattleUnit target) {
			Vector3[] pos = {enemy.transform.position, target.transform.position};
			return pos;
		}
	}
}
