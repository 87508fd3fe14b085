/*
 * Window reporting an attack on a wall: it shows the wall's name, the damage total passed in by
 * the caller, the remaining HP with a gauge, and the condition icon.
 */
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using Jalriren.Sound;

namespace Scenes.WorldMap {
    // 通路が壊れた、ないしダメージを受けたことの通知を行うウィンドウ
    public class WallResultWindow : Jalriren.SceneController.WindowBase {
        [SerializeField] GameObject _wallIconGO;
        [SerializeField] GameObject _hpGO;
        [SerializeField] Text _title;
        [SerializeField] Text _totalDamageText;

        private AreaVO _areaVO;
        private WallMasterVO _wallMasterVO;

        public void Initialize(AreaMasterVO areaMasterVO, AreaVO areaVO, int total_damage) {
            _areaVO = areaVO;
            _wallMasterVO = areaMasterVO.wall_master;
            _title.text = _wallMasterVO.name;
            _totalDamageText.text = total_damage.ToString ();
            SetWallInfo ();
        }
        private void SetWallInfo() {
            // With no area record the wall shows full HP. The Kind label is cleared, and the gauge
            // width is set to the HP ratio.
            var hp = _areaVO == null ? _wallMasterVO.hp : _areaVO.wall_hp;
            _hpGO.FindDeep("Value").GetComponent<Text> ().text = "" + hp + "/" + _wallMasterVO.hp;
            _hpGO.FindDeep ("Kind").GetComponent<Text> ().text = "";
            var per = (float)hp / (float)_wallMasterVO.hp;
            _hpGO.FindDeep ("Gauge").transform.localScale = new Vector3 (per,1f);
            _wallIconGO.GetComponent<WallIcon> ().Initialize (_areaVO, _wallMasterVO);
        }

        public void OnClickCloseButton() {
            AnimationClose (null);
        }
        protected override void Dispose() {
            base.Dispose ();
            // After the base cleanup the window destroys its own GameObject.
            Destroy (gameObject);
        }
    }
}
