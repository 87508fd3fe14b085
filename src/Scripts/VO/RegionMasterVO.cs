/*
 * Master record for a region whose int kind uses the KIND enum values. It resolves its required
 * unit and its background image path from shared application data.
 */
using System;
using System.Linq;
using Jalriren.Core;

namespace Jalriren.VO {
    [Serializable]
    public class RegionMasterVO {
        public enum KIND {
            MAIN = 1,
            CHAR = 2,
            TOWER = 3
        }
        /// <summary>
        /// These constants repeat the KIND values as ints, so kind can be compared without a cast.
        /// </summary>
        public const int CATEGORY_MAIN = (int)KIND.MAIN;
        public const int CATEGORY_CHARACTER = (int)KIND.CHAR;
        public const int CATEGORY_TOWER = (int)KIND.TOWER;
        public int code;
        public string name;
		public int kind;
        public int required_shikihime_code;
        public string image_name;
        public string description;
        public int shikihime_code;
        public bool last_chapter;
        public int tower_code;

        public UnitVO requiredUnitVO {
            get{
                // Returns the first owned unit whose shikihime_code matches
                // required_shikihime_code, or the default when none does.
                return App.core.unitVOs.FirstOrDefault((vo) => vo.shikihime_code == required_shikihime_code);
            }
        }

        public string bg_image_path {
            get {
                return Core.AssetBundle.AssetBundlePaths.map_bg_path + image_name;
            }
        }
    }
}
