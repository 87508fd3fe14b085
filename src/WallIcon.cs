/*
 * Shows one of three child images to reflect a wall's condition, chosen from the ratio of current
 * HP to maximum HP.
 */
using System;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;

namespace Scenes.WorldMap {
    // 城壁アイコンの表示を耐久値に応じて切り替える
    public class WallIcon : MonoBehaviour {
        private GameObject _fullGO;
        private GameObject _halfGO;
        private GameObject _destroyedGO;
        private GameObject fullGO {
            get {
                if (_fullGO == null) {
                    _fullGO = this.FindDeep ("Full");
                }
                return _fullGO;
            }
        }
        private GameObject halfGO {
            get {
                if (_halfGO == null) {
                    _halfGO = this.FindDeep ("Half");
                }
                return _halfGO;
            }
        }
        private GameObject destroyedGO {
            get {
                if (_destroyedGO == null) {
                    _destroyedGO = this.FindDeep ("Destroyed");
                }
                return _destroyedGO;
            }
        }
        public void Initialize(AreaVO areaVO, WallMasterVO wallMasterVO) {
            // Without an area or a wall master the ratio becomes 1/1, so the full image shows.
            if (areaVO == null || wallMasterVO == null) {
                Initialize (1, 1);
                return;
            }
            Initialize(areaVO.wall_hp, wallMasterVO.hp);
        }
        public void Initialize(int hp, int max_hp) {
            // All three images are hidden first, so exactly one is active after the checks below.
            fullGO.SetActive (false);
            halfGO.SetActive (false);
            destroyedGO.SetActive (false);

            // A ratio of zero or less shows Destroyed, up to one half shows Half, and anything
            // above that shows Full: 50 of 100 gives 0.5 and Half, while 51 of 100 gives Full.
            var per = (float)hp / (float)max_hp;
            if (per <= 0f) {
                destroyedGO.SetActive (true);
            } else if (per <= 0.5f) {
                halfGO.SetActive (true);
            } else {
                fullGO.SetActive (true);
            }
        }
    }
}
