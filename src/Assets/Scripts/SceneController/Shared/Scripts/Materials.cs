/*
 * Holds four material references, assigned in the inspector, for shared use.
 */
using UnityEngine;

namespace Scenes.Shared
{
    /// <summary>
    /// 各種マテリアル
    /// </summary>
    public class Materials : MonoBehaviour
    {
        public Material grayScele;

        public Material bright;

        public Material sepia;

        public Material battleUnitIcon;
    }
}
