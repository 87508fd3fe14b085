/*
 * Instantiates battle unit prefabs and initializes them for player, own and enemy units. The
 * player and own builders share one prefab: they activate the clone, add the matching component to
 * the BattleUnit's unitGO, and pass the clone root to Initialize as the board. Enemy units come
 * from a normal or a large prefab that already carries the component. In each builder,
 * InitPopNumEmmiter runs before Initialize.
 */
using Jalriren.Battle.Unit;
using Jalriren.VO;
using UnityEngine;
using Jalriren.Battle.UI;

namespace Scenes.ExpeditionMenu.Battle
{
    public class UnitPrefabAsset : MonoBehaviour
    {
        public GameObject prefabBattleUnit;

        public GameObject prefabEnemyBattleUnit;

        public GameObject prefabLargeEnemyBattleUnit;

        public PlayerBattleUnit BuildPlayerBattleUnit(BattleUnitManager a_battleUnitManager, UnitVO a_unitVO)
        {
            var boardTransform = Instantiate(prefabBattleUnit);
            boardTransform.SetActive(true);
            var battleUnit = boardTransform.GetComponent<BattleUnit>();
            var tr = battleUnit.unitGO;
            var playerBattleUnit = tr.AddComponent<PlayerBattleUnit>();
            playerBattleUnit.InitPopNumEmmiter();
            playerBattleUnit.Initialize(a_battleUnitManager, boardTransform, a_unitVO);
            return playerBattleUnit;
        }

        public OwnBattleUnit BuildOwnBattleUnit(BattleUnitManager a_battleUnitManager, UnitVO a_unitVO)
        {
            var boardTransform = Instantiate(prefabBattleUnit);
            boardTransform.SetActive(true);
            var battleUnit = boardTransform.GetComponent<BattleUnit>();
            var tr = battleUnit.unitGO;
            var ownBattleUnit = tr.AddComponent<OwnBattleUnit>();
            ownBattleUnit.InitPopNumEmmiter();
            ownBattleUnit.Initialize(a_battleUnitManager, boardTransform, a_unitVO);
            return ownBattleUnit;
        }

        public EnemyBattleUnit BuildEnemyBattleUnit(BattleUnitManager a_battleUnitManager, EnemyUnitVO a_enemyUnitVO, bool bigGauge)
        {
            // Only a size of exactly "l" selects the large prefab. Any other value, null included,
            // takes the normal one.
            var prefab = "l".Equals(a_enemyUnitVO.size) ? prefabLargeEnemyBattleUnit : prefabEnemyBattleUnit;
            var go = Instantiate(prefab);
            var battleUnit = go.GetComponent<EnemyBattleUnit>();
            battleUnit.InitPopNumEmmiter();
            battleUnit.Initialize(a_battleUnitManager, a_enemyUnitVO, bigGauge);
            // The billboard is added to the clone root after Initialize, and only the enemy
            // builder adds one.
            go.AddComponent<CameraBillboard> ();
            return battleUnit;
        }
    }
}
