/*
 * Plays only the stay_f motion; any other label is silently ignored rather than rejected, unlike
 * the heroine and shikihime clips, which throw.
 */
namespace Jalriren.SwfMovieClip
{
    public class NPCMovieClip : UnitMovieClip
    {
        public enum MotionLabel
        {
            stay_f = 1,
        };

        public override void GotoAndPlay(string label, bool loop = true, float speed = 1.0f, System.Action callback = null)
        {
            if (label != MotionLabel.stay_f.ToString())
                return;

            base.GotoAndPlay(label, loop, speed, callback);
        }
    }
}
