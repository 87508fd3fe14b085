/*
 * Wraps a sprite-sheet clip behind one MonoBehaviour that game code drives by label. Initialize
 * parses the motion JSON, then adds a CanvasSwfMovieClip when a parent Canvas exists or a
 * WorldSwfMovieClip otherwise, and marks the unit ready. Playback calls are forwarded to that
 * inner clip, and GotoAndPlay is skipped until the unit is ready. Subclasses override GotoAndPlay
 * to restrict labels, and the walking direction is read from and written to the current label plus
 * the reverse flag.
 */
using UnityEngine;
using System;

namespace Jalriren.SwfMovieClip
{
    public class UnitMovieClip : MonoBehaviour
    {
        protected SwfMovieClipBase _swfMovieClip;
        protected bool _isReady;
        public virtual WalkDirection walkDirection {
            get {
                // Only labels containing "walk" give a direction; "_f" means front and reverse
                // picks the right-facing variant, so "walk_f" with reverse set gives FrontRight.
                if (string.IsNullOrEmpty(currentLabel) 
                || !currentLabel.Contains("walk"))
                    return WalkDirection.None;
                
                if (currentLabel.Contains("_f"))
                    return reverse ? WalkDirection.FrontRight : WalkDirection.FrontLeft;
                else
                    return reverse ? WalkDirection.BackRight : WalkDirection.BackLeft;
            }

            set {
                // Acts only while a walk motion is playing and the direction actually changes.
                if (string.IsNullOrEmpty(currentLabel) 
                || walkDirection == value 
                || !currentLabel.Contains("walk"))
                    return;
                
                var label = "walk";
                switch (value) {
                    case WalkDirection.FrontLeft:
                    case WalkDirection.FrontRight:
                        label += "_f";
                        break;
                    case WalkDirection.BackLeft:
                    case WalkDirection.BackRight:
                        label += "_b";
                        break;
                }
                
                // Restarts the inner clip directly with its current loop, speed and finish
                // callback, skipping the subclass label checks and the _isReady gate.
                _swfMovieClip.GotoAndPlay(label, _swfMovieClip.loop, _swfMovieClip.speed, _swfMovieClip.onFinish);

                // Left directions draw unmirrored and right directions draw mirrored.
                switch (value) {
                    case WalkDirection.FrontLeft:
                    case WalkDirection.BackLeft:
                        reverse = false;
                        break;
                    case WalkDirection.FrontRight:
                    case WalkDirection.BackRight:
                        reverse = true;
                        break;
                }
            }
        }

        public Material material { get; set; }
        public string currentLabel {
            get {
                return _swfMovieClip.currentLabel;
            }
        }

        protected virtual void Awake()
        {
            /* do nothing */
        }

        // 初期化
        public void Initialize(MovieClipAsset asset)
        {
            Initialize(asset.texture, asset.motion);
        }

        private void Initialize(Texture2D texture2D, TextAsset textAsset)
        {
            // JsonUtility maps the JSON fields onto the Serializable MotionData classes by name.
            var motion_data = JsonUtility.FromJson<SwfMovieClipBase.MotionData>(textAsset.text);
            Initialize(texture2D, motion_data);
        }

        private void Initialize(Texture2D texture2D, SwfMovieClipBase.MotionData motionData)
        {
            // GetComponentInParent also checks this object itself, so a Canvas anywhere up the
            // hierarchy selects the UI path.
            var canvas = this.GetComponentInParent<Canvas>();
            if (canvas == null)
            {
                _swfMovieClip = this.gameObject.AddComponent<WorldSwfMovieClip>();
            }
            else
            {
                _swfMovieClip = this.gameObject.AddComponent<CanvasSwfMovieClip>();
            }

            _swfMovieClip.Initialize(texture2D, motionData);
            // The world clip creates its material in Initialize, so this copies it; the canvas
            // clip leaves it null.
            this.material = _swfMovieClip.material;
            _isReady = true;
        }

        public void Dispose()
        {
            // Runs the same cleanup as destruction but leaves the component and the inner clip in
            // the scene.
            OnDestroy();
        }

        public void SetSortingOrder(int order)
        {
            // Looks on the inner clip's object, which is this same GameObject because the clip was
            // added here.
            var renderer = _swfMovieClip.GetComponent<Renderer>();
            if (renderer != null)
                renderer.sortingOrder = order;
        }

        // Use this for initialization
        protected virtual void Start()
        {
            /* do nothing */
        }
            
        // Update is called once per frame
        protected virtual void Update()
        {
            /* do nothing */
        }

        public virtual void Clear()
        {
            if (_swfMovieClip != null)
                _swfMovieClip.Clear();
        }

        public virtual bool IsReadyCheck()
        {
            return _isReady;
        }

        void OnDestroy()
        {
            Clear();
            this.material = null;
            _swfMovieClip = null;
        }

        // リソースの型ごとに専用メソッドが実装される
        // 基本的にそれらのメソッドから呼び出す
        public virtual void GotoAndPlay(string label, bool loop = true, float speed = 1.0f, System.Action callback = null)
        {            
            // Calls made before Initialize, or after Dispose, do nothing.
            if (_swfMovieClip != null && _isReady)
                _swfMovieClip.GotoAndPlay(label, loop, speed, callback);
        }

        public virtual void Play()
        {
            if (_swfMovieClip != null)
                _swfMovieClip.Play();
        }

        public virtual void Stop()
        {
            if (_swfMovieClip != null)
                _swfMovieClip.Stop();
        }

        public virtual bool reverse
        {
            get
            {
                if (_swfMovieClip == null)
                    return false;

                return _swfMovieClip.reverse;
            }

            set
            {
                if (_swfMovieClip == null)
                    return;
                
                _swfMovieClip.reverse = value;
            }
        }

        public virtual void SetDefaultMaterial() {
            // Only a world clip has a renderer material to swap; a canvas clip keeps its look.
            if (_swfMovieClip is WorldSwfMovieClip) {
                (_swfMovieClip as WorldSwfMovieClip).SetRenderMaterial(material);
            }
        }

        public virtual void SetStoneMaterial() {
            var shader = Shader.Find("Custom/GrayScale");
            if (shader == null)
                throw new Exception("[EnemyMovieClip] shader == null");

            // A fresh gray-scale material is made on each call; the world clip keeps its texture
            // when it is swapped in.
            var shaderMaterial = new Material(shader);

            if (_swfMovieClip is WorldSwfMovieClip) {
                (_swfMovieClip as WorldSwfMovieClip).SetRenderMaterial(shaderMaterial);
            }
        }

        public enum WalkDirection {
            None,
            FrontLeft,
            FrontRight,
            BackLeft,
            BackRight,
        }
    }
}
