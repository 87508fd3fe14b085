/*
 * Scene controller for the EffectTest scene, with no background music, that plays a prefab from
 * the serialized list through EffectManager. One button picks the prefab whose name exactly equals
 * the input field text, and the other picks the first entry.
 */
using UnityEngine;
using System.Linq;
using Jalriren.Core;
using Jalriren.SceneController;
using UnityEngine.UI;

namespace Jalriren.Effect
{
    public class EffectTestSceneController : SceneControllerBase
    {
        public override DisplayType displayType
        {
            get { return DisplayType.Main; }
        }

        public override string sceneName
        {
            get { return "EffectTest"; }
        }

        public override string bgmName
        {
            get { return bgmNone; }
        }
        
        [SerializeField]
        private GameObject[] _effectPrefabs;

        [SerializeField]
        private InputField _inputField;

        public void OnClickPlay()
        {
            GameObject prefab = this._effectPrefabs.Where (p => p.name == this._inputField.text).FirstOrDefault ();
            this.Play (prefab);
        }

        public void OnClick0Play()
        {
            GameObject prefab = this._effectPrefabs.FirstOrDefault ();
            this.Play (prefab);
        }
        
        private void Play(GameObject prefab)
        {
            // An unmatched name or an empty list makes FirstOrDefault return null; that case logs
            // an error and plays nothing.
            if( prefab == null )
            {
                Debug.logger.LogError ("Error", "プレハブが存在しません。");
                return;
            }

            EffectManager.PlayEffect(prefab, () => {
                Debug.Log("再生完了");
            }, true);
        }
    }
}
