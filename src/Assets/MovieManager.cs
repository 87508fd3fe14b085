/*
 * Keeps one MovieManager alive across scene loads and reparents gacha movies under it, so they
 * stay when the scene changes.
 */
using Scenes.Gacha;
using UnityEngine;

namespace Jalriren.SceneController
{
    public class MovieManager : MonoBehaviour
    {
        //-------------
        // Singleton
        //-------------
        private static MovieManager _instance;    
        public static MovieManager instance{
            get{
                if( _instance == null ){
                    // Found in the scene on first access and marked DontDestroyOnLoad; later calls
                    // reuse the cached instance.
                    _instance = FindObjectOfType<MovieManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        public static void PlayGachaMovie(GachaMovie movie)
        {
            // Passing false keeps the movie's local transform values rather than its world
            // position.
            movie.transform.SetParent(instance.transform, false);
        }
    }
}
