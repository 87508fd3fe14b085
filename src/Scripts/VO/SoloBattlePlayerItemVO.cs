/*
 * An item the player carries in solo battle, read once from a JSON object; only num can change
 * afterwards.
 */
using LitJson;

namespace Jalriren.VO {
	public class SoloBattlePlayerItemVO {

        /* ユーザー所持アイテムのアイテムタイプEnum */
        public enum ITEM_USE_TYPE {
            /// <summary>
            /// Implicit numbering gives mp_heal the value 2, after hp_heal, and cure_silence the
            /// value 17, after cure_stink.
            /// </summary>
            hp_heal = 1, mp_heal, detoxify = 13, resurrection = 11, cure_stink = 16, cure_silence
        }

		public readonly int id;
		public readonly string name;
        public int num;
		public readonly int code;
		public readonly int hp;
		public readonly int mp;
		public readonly int item_type;
		public readonly int target_kind;
		public readonly string effect;
		public readonly string description;

		public SoloBattlePlayerItemVO(JsonData json) {
			// The casts expect each key to hold a value of the matching JSON type.
			this.id = (int)json["id"];
			this.num = (int)json["num"];
			this.code = (int)json["code"];
			this.name = (string)json["name"];
			this.hp = (int)json["hp"];
			this.mp = (int)json["mp"];
			// The JSON key "kind" fills item_type.
			this.item_type = (int)json["kind"];
			this.target_kind = (int)json["target_kind"];
			this.effect = (string)json["effect"];
			this.description = (string)json["description"];
		}
	}
}
