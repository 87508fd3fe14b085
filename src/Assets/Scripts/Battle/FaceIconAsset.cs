/*
 * Fetches face and icon textures by asset key from the shared BattleAssets instance, and for the
 * sprite variants wraps them in sprites. Every getter throws when the lookup returns null, so a
 * missing asset surfaces as an exception that names the requested key.
 */
using System;
using System.IO;
using Jalriren.Battle;
using Jalriren.Core.AssetBundle;
using UnityEngine;

namespace Scenes.ExpeditionMenu.Battle
{
    public class FaceIconAsset : MonoBehaviour
    {
        /// <summary>
        /// Side length in pixels of the region cut for character sprites. Enemy sprites use half of
        /// it, 128.
        /// </summary>
        private const int CUT_SIZE = 256;

        public Sprite GetShikihimeSprite(string a_battle_face_name)
        {
            var tex = BattleAssets.Instance.GetAsset<Texture2D>(a_battle_face_name);
            if (tex == null)
            {
                throw new Exception("FaceIcons.GetShikihimeSprite tex == null, face_name:" + a_battle_face_name);
            }
            // The rect starts at the texture's lower-left corner, so only that 256 by 256 region
            // is used. Vector2.zero puts the pivot at the lower left as well.
            var sprite = Sprite.Create(tex, new Rect(0f, 0f, CUT_SIZE, CUT_SIZE), Vector2.zero);
            return sprite;
        }

        public Texture2D GetShikihimeBattleTexture(string a_battle_face_name)
        {
            var tex = BattleAssets.Instance.GetAsset<Texture2D>(a_battle_face_name);
            if (tex == null)
            {
                throw new Exception("FaceIcons.GetShikihimeBattleTexture tex == null, face_name:" + a_battle_face_name);
            }
            return tex;
        }

        public Texture2D GetShikihimeBattleMaskTexture(string a_battle_mask_face_name)
        {
            var tex = BattleAssets.Instance.GetAsset<Texture2D>(a_battle_mask_face_name);
            if (tex == null)
            {
                throw new Exception("FaceIcons.GetShikihimeBattleMaskTexture tex == null, a_battle_mask_face_name:" + a_battle_mask_face_name);
            }
            return tex;
        }

        public Sprite GetEnemySprite(string chip_path)
        {
            // Only the bare file name is kept, so a chip_path of foo/bar.png looks up the monster
            // icon path followed by bar.
            var fileName = Path.GetFileNameWithoutExtension(chip_path);
            var assetPath = AssetBundlePaths.monster_small_icon_path + fileName;
            var tex = BattleAssets.Instance.GetAsset<Texture2D>(assetPath);
            if (tex == null)
            {
                throw new System.Exception("FaceIcons.GetEnemySprite tex == null, chip_path:" + chip_path);
            }
            var sprite = Sprite.Create(tex, new Rect(0f, 0f, CUT_SIZE / 2, CUT_SIZE / 2), Vector2.zero);
            return sprite;
        }
    }
}
