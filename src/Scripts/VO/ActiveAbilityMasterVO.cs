/*
 * Serializable master definition of an active ability. Its bonus attribute lists start empty and
 * target_kind defaults to 1.
 */
using System;
using System.Collections.Generic;

namespace Jalriren.VO
{
    //
    // ActiveAbilityMasterVO
    //
    [Serializable]
    public class ActiveAbilityMasterVO
    {
        public int code;
        public string name;
        public string description;
        public int level;
        public int kind;
        public int mp;
        public int recast_sec;
		public bool sp_enable;
		public bool magic_flg;
        public List<int> bonus1_attrs = new List<int>();
        public List<int> bonus2_attrs = new List<int>();
        public List<int> bonus3_attrs = new List<int>();
        public int ability_kind;
        public int target_kind = 1;
        public int charge_type;

        public string icon_image_path
        {
            get
            {
                // The skill icon base path with the kind number appended; kind 12 appends "12".
                return Core.AssetBundle.AssetBundlePaths.skill_icon_path + this.kind;
            }
        }
    }
}
