/*
 * An owned ability identified by code. Its descriptive properties forward to a master record that
 * is looked up once in App.core.activeAbilityMasterDic and then cached. left_msec is per-instance
 * state, cleared by Reset. The target helpers classify or label target_kind from the master.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalriren.Core;

namespace Jalriren.VO
{
    //
    // ActiveAbilityVO
    //

    public class ActiveAbilityVO
    {
        public int code;
        /// <summary>
        /// Filled on first access to master and reused after that.
        /// </summary>
        ActiveAbilityMasterVO _masterVO;

        public string name
        {
            get
            {
                return master.name;
            }
        }
        public string description
        {
            get
            {
                return master.description;
            }
        }
        public int kind
        {
            get
            {
                return master.kind;
            }
        }
        public int mp
        {
            get
            {
                return master.mp;
            }
        }
        public int recast_sec
        {
            get
            {
                return master.recast_sec;
            }
        }
        public List<int> bonus1_attrs
        {
            get
            {
                return master.bonus1_attrs;
            }
        }
        public List<int> bonus2_attrs
        {
            get
            {
                return master.bonus2_attrs;
            }
        }
        public List<int> bonus3_attrs
        {
            get
            {
                return master.bonus3_attrs;
            }
        }
        public bool sp_enable
        {
            get
            {
                return master.sp_enable;
            }
        }
		public bool magic_flg
		{
			get
			{
				return master.magic_flg;
			}
		}
		public int ability_kind
        {
            get
            {
                return master.ability_kind;
            }
        }
        public int target_kind
        {
            get
            {
                return master.target_kind;
            }
        }
        public int charge_type
        {
            get
            {
                return master.charge_type;
            }
        }
        public string icon_image_path
        {
            get
            {
                return master.icon_image_path;
            }
        }

        /// <summary>
        /// Per-instance value, kept apart from the master data and set to 0 by Reset.
        /// </summary>
        public int left_msec;

        public int level
        {
            get
            {
                return master.level;
            }
        }

        public ActiveAbilityMasterVO master
        {
            get
            {
                // Because of the cache, changing code after the first property read does not
                // change which master is used.
                return _masterVO ?? (_masterVO = App.core.activeAbilityMasterDic[code]);
            }
        }

        //
        // pubric methods
        //
        public void Reset()
        {
            this.left_msec = 0;
        }

        //ターゲット判定出力
        public string ability_target_label()
        {
            // Uses the master's target_kind as the key into ActiveAbilityDef.kind_target.
            return ActiveAbilityDef.kind_target[target_kind];
        }

        public bool IsAllyTargetKind() 
        {
            // Kinds 1, 2, 3, 4, 6 and 7 return true and kinds 10 and 11 return false. Any other
            // value, such as 5, is logged as an error and returns false.
            switch(target_kind)
            {
            case 1:
                return true;
            case 2:
                return true;
            case 3:
                return true;
            case 4:
                return true;
            case 6:
                return true;
            case 7:
                return true;
            case 10:
                return false;
            case 11:
                return false;
            default:
                Debug.logger.LogError("Error", "[TaretSelector.IsAllyTargetKind] target_kind is unknown");
                return false;
            }
        }

    }
}
