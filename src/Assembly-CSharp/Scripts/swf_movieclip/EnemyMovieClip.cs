/*
 * Shows an enemy or boss as an Animator-driven prefab instead of a sprite-sheet clip. Initialize
 * builds an asset bundle path from the code and type, takes the prefab from the battle cache or
 * loads it asynchronously, and instantiates it under this object. Once the prefab is in place,
 * SetDefaultMaterial starts the astay_f loop and _isReady turns true. GotoAndPlay plays an
 * Animator state by name and stores a callback that an EventRegister on the Base child fires when
 * the motion reports it finished.
 */
using Jalriren.Battle;
using Jalriren.Core.AssetBundle;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    public class EnemyMovieClip : UnitMovieClip
    {
        private static List<string> _motionList;

        public enum Type : int
        {
            Boss = 1, // ボス
            NotBoss = 2, // ボス以外
        };

        public enum MotionLabel : int
        {
            astay_f = 1,
            attack_f = 2,
            magic_f = 3,
        };

        Type _type;
        GameObject _bossGO;
        Animator _animator;

        Action _callback;

        public void Initialize(string code, Type a_type)
        {
            // Stays false until LoadPrefabOfBoss runs, which may be a later frame when the prefab
            // has to be loaded.
            _isReady = false;
            _type = a_type;

            InitPrefab(GetChipPath(code, a_type));
        }

        // ボスorモブチップのアセットバンドル内でのパスを取得する。
        // code：チップ情報で持っているボスorモブの成否
        // a_type：モブorボスチップ指定
        private string GetChipPath(string code, Type a_type)
        {
            // Switches on the field set by Initialize, not the a_type argument, so _type must be
            // assigned first.
            switch (_type) {
                // ボスorモブのチップ
                case Type.NotBoss:
                    return AssetBundlePaths.enemy_chip_path + code;
                case Type.Boss:
                    return AssetBundlePaths.boss_chip_path + code;
                default:
                    throw new Exception("invalid EnemyType");
            }
        }
            

        public void InitPrefab(string chipPath)
        {
            GameObject prefab = null;
            // 一度読まれていればキャッシュから取る
            prefab = BattleAssets.Instance.GetAsset<GameObject>(chipPath);

            if (prefab != null)
            {
                // キャッシュあり
                LoadPrefabOfBoss(prefab);
            }
            else
            {
                // キャッシュなし → ロード
                Debug.Log("EnemyMovieClip.InitPrefab not found prefab:" + chipPath);
                // keep_data is passed as true; the callback runs when the load completes, so
                // Initialize returns before the enemy exists.
                AssetBundleManager.Instance.LoadAssetAsync(chipPath, (asset) =>
                {
                    LoadPrefabOfBoss(asset as GameObject);
                },keep_data:true);
            }
        }

        private void LoadPrefabOfBoss(GameObject a_prefab)
        {
            _bossGO = Instantiate(a_prefab);
            // worldPositionStays false keeps the prefab's local position, rotation and scale
            // relative to this object.
            _bossGO.transform.SetParent(this.transform, false);

            SetDefaultMaterial();

            EventRegister event_register = _bossGO.FindDeep("Base").GetComponent<EventRegister>();
            if (event_register != null)
            {
                // Replaces any earlier handler; the event name is ignored and whichever callback
                // the last GotoAndPlay stored is called.
                event_register.callback = (eventName) =>
                {
                    // OnMotionFinishが呼ばれた時
                    if (_callback != null)
                        _callback();
                };
            }



            _isReady = true;
        }

        void OnDestroy()
        {
            _bossGO = null;
            _animator = null;
            _callback = null;
        }

        public override void SetDefaultMaterial() {
            SetMaterial("Sprites/ZTestOff");
            GotoAndPlay(MotionLabel.astay_f.ToString(), true);
            // Set after GotoAndPlay because that call assigns _animator; it also undoes the freeze
            // from SetStoneMaterial.
            _animator.speed = 1.0f;
        }

        public override void SetStoneMaterial() {
            // Speed 0 freezes the current pose; _animator must already be set by an earlier
            // GotoAndPlay.
            SetMaterial("Custom/GrayScale");
            // アニメーション停止
            _animator.speed = 0.0f;
        }

        private void SetMaterial(string shaderName) {
            var shader = Shader.Find(shaderName);
            if (shader == null)
                throw new Exception("[EnemyMovieClip] shader == null");

            material = new Material(shader);

            var boss_go = _bossGO.FindDeep("Base");
            // mesh.sortingLayerName は組み込んでからじゃないと名前が解決せず怒られる
            var renderers = boss_go.GetComponentsInChildren<SpriteRenderer>(true);
            // One material is shared by every SpriteRenderer under Base, inactive ones included.
            foreach (var renderer in renderers) {
                renderer.sortingLayerName = "Enemy";
                renderer.material = material;
            }

            var shadow_mesh = _bossGO.FindDeep("Shadow");
            if (shadow_mesh != null) {
                var shadow_renderer = shadow_mesh.GetComponent<SpriteRenderer>();
                shadow_renderer.sortingLayerName = "Enemy";
                // The shadow gets its own material so its half-transparent color doesn't change
                // the body sprites.
                shadow_renderer.material = new Material(Shader.Find(shaderName));
                shadow_renderer.material.SetColor("_Color", new Color(1, 1, 1, 0.5f));
            }
        }

        public override void GotoAndPlay(string label, bool loop = true, float speed = 1.0f, System.Action callback = null)
        {
            // The accepted names are built once from the MotionLabel enum and shared by every
            // instance.
            if (_motionList == null)
                _motionList = System.Enum.GetValues(typeof(MotionLabel)).Cast<MotionLabel>().AsSafeEnumerable().Select(x => x.ToString()).ToList();

            if (!_motionList.Contains(label))
                throw new System.Exception("invalid enemy label.");
            
            _animator = _bossGO.transform.Find("Base").GetComponent<Animator>();
            if (_animator != null)
            {
                // Restarts the named state on layer 0 from its beginning; loop and speed are not
                // read here.
                _animator.Play(label, 0, 0f);
            }

            _callback = callback;
        }
    }
}
