/*
 * Master record for a shikihime. Both face image paths join a bundle folder with an image name
 * derived from appearance_code.
 */
using System;
using Jalriren.Core.AssetBundle;

namespace Jalriren.VO {
	[Serializable]
	public class ShikihimeMasterVO {
		public int code;
		public int appearance_code;
		public int super_appearance_code;
		public string message;
		public string description;
		public int first_story_code;	//念力シナリオ
		public string name; //四季姫名
        public int first_rarity;//最初のレアリティ
        public string ruby; //四季姫名かな
        public string full_message;//四季姫全方位評価（コメント）
        public string full_description; //四季姫全方位評価（説明）

        public string face_scene_image_path
        {
            get
            {
                // super_appearance_code plays no part here, so both paths follow appearance_code.
                return AssetBundlePaths.face_scene_path + UnitVO.GetImageNameFromAppearanceCode(appearance_code);
            }
        }

        public string face_scene_2d_image_path
        {
            get
            {
                // Differs from face_scene_image_path only in the folder prefix.
                return AssetBundlePaths.face_scene_2d_path + UnitVO.GetImageNameFromAppearanceCode(appearance_code);
            }
        }

    }
}
