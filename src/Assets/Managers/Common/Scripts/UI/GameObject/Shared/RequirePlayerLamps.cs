using Jalriren.VO;
using Jalriren.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shared {
    /// <summary>
    /// Shows one lamp per player slot of a matching. Lamps for current members get the exist icon,
    /// and the remaining slots up to matching_player_max get the empty icon. Any previous lamps are
    /// cleared first.
    /// </summary>
    public class RequirePlayerLamps : MonoBehaviour {
        [SerializeField]
        private GameObject _playerLampPrefab;

        public void InstantiatePlayerLamps(MatchingVO matchingVO) {
            ClearPlayerLamp();

            var matchingPlayersCount = matchingVO.member_count;
            int i = 0;
            // i carries over into the second loop, so that loop starts at member_count. For
            // example, 2 members with a maximum of 4 gives 2 filled lamps and 2 empty ones; if
            // member_count reaches the maximum, no empty lamps are made.
            for (; i < matchingPlayersCount; i++) {
                Transform lampTransform = Instantiate(_playerLampPrefab).transform;
                lampTransform.SetParent(transform, false);
                lampTransform.FindDeep("Image", false).GetComponent<RawImage>().texture = SceneLoader.Instance.uiAssets._lampExistIcon;
            }

            for (; i < matchingVO.matching_player_max;i++) {
                Transform lampTransform = Instantiate(_playerLampPrefab).transform;
                lampTransform.SetParent(transform, false);
                lampTransform.FindDeep("Image", false).GetComponent<RawImage>().texture = SceneLoader.Instance.uiAssets._lampEmptyIcon;
            }
        }

        private void ClearPlayerLamp() {
            foreach (Transform t in transform)
                Destroy(t.gameObject);
        }
    }
}
