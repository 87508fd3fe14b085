/*
 * Holds passive abilities in two shapes. PassiveAbilityVO carries an owned ability with its level,
 * experience and per-attribute offense and defense corrections. PassiveStatusVO is a lighter
 * record of code, name, level and unit type. Both offer static comparison methods that fit
 * List.Sort, ordering by code alone or by level with code breaking ties. A static helper counts
 * how many of a unit's abilities are set.
 */
using System.Linq;

namespace Jalriren.VO {
	public class PassiveAbilityVO {
		//パラメータ
		public int id;
		public int code; 
		public string _name;	// サーバーから送られてくる名前は使わない
		public bool max_level_flg;	// Lvが上限に達したフラグ
		public string description; 	// 説明
		public bool is_set;		// セットされているか
		public bool unit_owner;		// ユニット所属
		public int level;		//Lv
		public int exp;			//経験値
		public int next_exp;            //次のレベルまでの経験値
		public string kind_name;		//パッシブアビリティ名
		public int kind;		//識別
		public int rarity;		//レアリティ
		//攻撃補正情報
		public int offense_attr1;
		public int offense_attr2;
		public int offense_attr3;
		public int offense_attr10;
		public int offense_attr11;
		public int offense_attr12;
		public int offense_attr20;
		public int offense_attr21;
		//防御補正情報
		public int defense_attr1;
		public int defense_attr2;
		public int defense_attr3;
		public int defense_attr10;
		public int defense_attr11;
		public int defense_attr12;
		public int defense_attr20;
		public int defense_attr21;

        /// <summary>
        /// パッシブアビリティ名を返します(パッシブアビリティ名+Lv.x)
        /// </summary>
        /// <value>The name.</value>
        public string name {
            // Uses the stored name only when it is non-null and differs from kind_name; otherwise
            // it builds one, so kind_name "X" at level 3 gives "X Lv.3".
            get{
                if(_name != kind_name && _name != null) {
                    return _name;
                } else {
                    return kind_name + " " + level_label;		
                }
            }
            set {
                _name = value;
            }
        }
		
		public string level_label{
			get {
				return "Lv." + level;
			}
		}
		
        /// <summary>
        /// 「2.コードによる昇順」の比較処理を行います。
        /// </summary>
        /// <returns>比較結果</returns>
        public static int CodeAscending(PassiveAbilityVO x, PassiveAbilityVO y)
        {
            // Returns a negative, zero or positive value as x's code is below, equal to or above
            // y's, so List.Sort puts lower codes first.
            return x.code - y.code;
        }
        /// <summary>
        /// Orders by level, and only equal levels fall back to code; levels 2 and 5 give -3, so the
        /// level-2 entry comes first.
        /// </summary>
        public static int LevelAsceding(PassiveAbilityVO x, PassiveAbilityVO y)
        {
            if(x.level == y.level) {
                // Lvが同じだったら
                return x.code - y.code;
            } else {
                return x.level - y.level;
            }
        }

		/// <summary>
		/// セットされているパッシブアビリティ数を返す
		/// </summary>
		/// <returns>セットされているパッシブアビリティ数</returns>
		/// <param name="unitVO">UnitVO.</param>
        public static int GetEquipPassivesNum(UnitVO unitVO){
			int num = 0;

			// A unit with no list gives 0 rather than calling Count on null.
			if(unitVO.passive_abilities != null){
				num = unitVO.passive_abilities.Count((passiveAbilityVO) => passiveAbilityVO.is_set);
			}
			return num;
		}
    }

	public class PassiveStatusVO {
		// ステータス統合
		public PassiveStatusVO(){

		}
        public const int UNIT_TYPE_NONE = -1;
        public const int UNIT_TYPE_PLAYER = 1;
        public const int UNIT_TYPE_SHIKIHIME = 2;
        //パラメータ
        public int id;
		public int code; 
		public string name; 
		public string description; 
		/// <summary>
		/// Level starts at -1 and unit_type at UNIT_TYPE_NONE until the fields are filled in.
		/// </summary>
		public int level = -1; 
        public int unit_type = UNIT_TYPE_NONE;
        /// <summary>
        /// 「2.コードによる昇順」の比較処理を行います。
        /// </summary>
        /// <returns>比較結果</returns>
        public static int CodeAscending(PassiveStatusVO x, PassiveStatusVO y)
        {
            return x.code - y.code;
        }
        public static int LevelAsceding(PassiveStatusVO x, PassiveStatusVO y)
        {
            if (x.level == y.level) {
                // Lvが同じだったら
                return x.code - y.code;
            } else {
                return x.level - y.level;
            }
        }
    }
}
