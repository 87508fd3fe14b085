/*
 * Accepts only labels named in MotionLabel before playing through UnitMovieClip, throwing for
 * anything else.
 */
using Jalriren.Core.AssetBundle;
using System.Collections.Generic;
using System.Linq;

namespace Jalriren.SwfMovieClip
{
    public class ShikihimeMovieClip : UnitMovieClip
    {
        private static List<string> _motionList;
        public enum MotionLabel
        {
            stay_b = 1,
            stay_f,
            walk_b,
            walk_f,
            item_b,
            item_f,
            start_f,
            win_f,
            astay_b,
            astay_f,
            attack_b,
            attack_f,
            magic_b,
            magic_f,
            down_b,
            down_b_end,
            down_f,
            down_f_end,
            up_b,
            up_f,
            run_b,
            run_f,
        }

        public override void GotoAndPlay(string label, bool loop = true, float speed = 1.0f, System.Action callback = null)
        {
            // The valid names are computed once into a static list shared by every instance; the
            // enum values starting at 1 play no part.
            if (_motionList == null)
                _motionList = System.Enum.GetValues(typeof(MotionLabel)).Cast<MotionLabel>().AsSafeEnumerable().Select(x => x.ToString()).ToList();
            
            if (!_motionList.Contains(label))
                throw new System.Exception("invalid shikihime label.");

            // Does nothing until UnitMovieClip is ready.
            base.GotoAndPlay(label, loop, speed, callback);
        }
    }
}
