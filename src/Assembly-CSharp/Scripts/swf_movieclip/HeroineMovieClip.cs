/*
 * Accepts only labels named in MotionLabel before playing through UnitMovieClip, throwing with the
 * offending label otherwise.
 */
using Jalriren.Core.AssetBundle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalriren.SwfMovieClip
{
    public class HeroineMovieClip : UnitMovieClip
    {
        private static List<string> _motionList;

        /// <summary>
        /// Only the member names matter: they are compared with the requested label as strings, and
        /// the numbers are never read.
        /// </summary>
        public enum MotionLabel
        {
            stay_b = 0,
            stay_f,
            walk_b,
            walk_f,
            item_b,
            item_f,
            start_f,
            win_f_1,
            win_f_2,
            win_f_3,
            win_f_4,
            win_f_5,
            win_f_6,
            astay_b_1,
            astay_b_2,
            astay_b_3,
            astay_b_4,
            astay_b_5,
            astay_b_6,
            astay_f_1,
            astay_f_2,
            astay_f_3,
            astay_f_4,
            astay_f_5,
            astay_f_6,
            attack_b_1,
            attack_b_2,
            attack_b_3,
            attack_b_4,
            attack_f,
            magic_b_5,
            magic_b_6,
            magic_f,
            down_b,
            down_f,
            down_f_end,
            up_b,
            up_f,
            run_b,
            run_f,
			fishing_b,
			fishing_f,
            search_b,
            search_f,
            search_success_f,
        }

        public override void GotoAndPlay(string label, bool loop = true, float speed = 1.0f, System.Action callback = null)
        {
            // The name list is built on the first call and kept in a static field, so every
            // heroine shares it; the check is case-sensitive.
            if (_motionList == null)
                _motionList = System.Enum.GetValues(typeof(MotionLabel)).Cast<MotionLabel>().AsSafeEnumerable().Select(x => x.ToString()).ToList();

            if (!_motionList.Contains(label))
                throw new System.Exception("invalid heroine label. labelName:" + label);
            
            // Playback still waits for UnitMovieClip's readiness; an unready call passes the check
            // and then does nothing.
            base.GotoAndPlay(label, loop, speed, callback);
        }
    }
}
