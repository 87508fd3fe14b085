/*
 * Spawns a reward accessory under a parent driven by physics, pushes the parent sideways, and
 * clears the spawned objects on Dispose.
 */
using UnityEngine;

namespace Scenes.Shared
{
    /// <summary>
    /// 報酬アクセサリー
    /// </summary>
    public class Accessory : MonoBehaviour
    {
        /// <summary>
        /// アクセサリ位置親
        /// </summary>
        [SerializeField]
        Transform _accessoryObjectParent;

        private GameObject _accessoryGO;

        /// <summary>
        /// アクセサリ画像をセットする
        /// </summary>
        public void SetAccessoryImage(GameObject prefab)
        {
            _accessoryGO = Instantiate(prefab);
            _accessoryGO.transform.SetParent(_accessoryObjectParent, false);

            // The push is a random horizontal force between -150 and 150 applied to the parent's
            // Rigidbody2D, so the parent must carry one.
            _accessoryObjectParent.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-150.0f, 150.0f), 0.0f));
        }

        public void Dispose()
        {
            // Destroys every child of the parent, not only the last one spawned.
            foreach (Transform t in _accessoryObjectParent)
            {
                Destroy(t.gameObject);
            }
        }
    }
}
