/*
 * Holds the GardenObjectVO assigned in Initialize and exposes it read-only.
 */
using Jalriren.VO;
using UnityEngine;

namespace Scenes.Garden {
    public class Tile : MonoBehaviour {

        private GardenObjectVO _gardenObjectVO;
        public GardenObjectVO gardenObjectVO {
            get {
                return _gardenObjectVO;
            }
        }

        public void Initialize(GardenObjectVO vo) {
            _gardenObjectVO = vo;
        }
    }
}
