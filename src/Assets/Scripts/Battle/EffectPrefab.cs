/*
 * Holds the barrier, defeat and jump effect prefabs assigned in the inspector, and maps an
 * attribute code to its barrier prefab.
 */
using UnityEngine;

namespace Scenes.ExpeditionMenu.Battle
{
    public class EffectPrefabAsset : MonoBehaviour
    {
        public GameObject fireBarrierPrefab;

        public GameObject waterBarrierPrefab;

        public GameObject windBarrierPrefab;

        public GameObject holyBarrierPrefab;

        public GameObject curseBarrierPrefab;

        public GameObject breakBarrierPrefab;

        public GameObject enemyDefeatPrefab;

        public GameObject bossDefeatPrefab;

        public GameObject jumpPrefab;

        /// <summary>
        /// Codes 10, 11, 12, 20 and 21 each return one barrier prefab. Any other code, 0 included,
        /// returns null, so callers must check the result before instantiating it. The break,
        /// defeat and jump prefabs are reached only through their fields.
        /// </summary>
        public GameObject GetBarrierPrefab(int attribute_kind)
        {
            switch (attribute_kind)
            {
                case 10:

                    return fireBarrierPrefab;

                case 11:
                    return waterBarrierPrefab;

                case 12:
                    return windBarrierPrefab;

                case 20:
                    return holyBarrierPrefab;

                case 21:
                    return curseBarrierPrefab;

                default:

                    return null;
            }
        }
    }
}
