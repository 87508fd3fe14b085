/*
 * Plays a one-shot battle effect: it loads the asset through UnitMovieClip, remembers a
 * sound-effect name, and draws above characters. Only the "default" motion is accepted; starting
 * it also plays the sound effect, and Stop halts both.
 */
using Jalriren.Battle;
using Jalriren.Core;
using Jalriren.Sound;
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    public class EffectMovieClip : UnitMovieClip
    {
        public static readonly string MotionLabel = "default";

        protected string _se;

        protected Sound.Sound _sound;

        public void Initialize(BattleEffect effect, int a_party_index)
        {
            Initialize(effect.asset, effect.se, a_party_index);
        }

        public void Initialize(MovieClipAsset asset, string se, int a_party_index)
        {
            Initialize(asset);
            _se = se;

            var worldSwfMovieClip = this.GetComponent<WorldSwfMovieClip>();
            if (worldSwfMovieClip != null)
                worldSwfMovieClip.OffSet(0.0f, 0.0f);
                

            this.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);

            //エネミーの上に来るようにorderを設定
            var renderer = this.GetComponent<Renderer>();
            renderer.sortingLayerName = "Character";
            // Party index 1 gets order 9, any other index gets 3, both in the Character layer.
            if (a_party_index == 1) renderer.sortingOrder = 9; // 一番手前
            else renderer.sortingOrder = 3;
                
            _isReady = true;
        }

        public override void Clear()
        {
            base.Clear();

            _se = null;
        }

        public override void Stop()
        {
            base.Stop();

            if (_se != null)
                SoundManager.Instance.StopSE(_se);
        }

        public override void GotoAndPlay(string label, bool loop = false, float speed = 1.0f, System.Action callback = null)
        {
            if (label != MotionLabel)
                throw new System.Exception("invalid effect label:" + label);

            // The wrapper calls the caller's callback, if any, each time the base clip reports the
            // motion finished.
            base.GotoAndPlay(label, loop, speed, () =>
            {
                if (callback != null)
                    callback();
            });

            // Runs whether or not the base call was skipped for lack of readiness.
            SoundManager.Instance.PlaySE(_se);
        }

        public void SetSEName(string seName)
        {
            _se = seName;
        }
    }
}
