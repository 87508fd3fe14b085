/*
 * Holds the motion JSON text and the texture that UnitMovieClip.Initialize consumes.
 */
using UnityEngine;

namespace Jalriren.SwfMovieClip
{
    public class MovieClipAsset : MonoBehaviour
    {
        public TextAsset motion;
        public Texture2D texture;
    }
}
