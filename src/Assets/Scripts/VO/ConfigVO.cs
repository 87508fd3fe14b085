/*
 * Holds the player's settings and turns them into two separate LitJson payloads. ToParams carries
 * the volumes, the battle effect type and the garden flags, nested under a "config" key.
 * ToParamsForChat carries only the seven chat filter flags, in a flat object. Neither payload
 * includes the other's fields, so sending all settings takes both calls.
 */
using UnityEngine;
using LitJson;

namespace Jalriren.VO
{
	public class ConfigVO
	{
		//SE音量
    	public int se_volume;
    	//BGM音量
    	public int bgm_volume;
    	//Main音量
		public int main_volume;
        //戦闘演出設定
		public int battle_effect_type;
		//チャット受信設定
		public bool chat_filter_world; 
		public bool chat_filter_field; 
		public bool chat_filter_legion; 
		public bool chat_filter_recruit; 
		public bool chat_filter_group0; 
		public bool chat_filter_group1; 
		public bool chat_filter_group2;
		//ガーデン設定
        public bool publish_garden = true;
        public bool garden_training_se = true;

        /// <summary>
        /// The volume fields are sent under the shorter keys "se", "bgm" and "main"; for example,
        /// se_volume 80 gives {"config":{"se":80,...}}.
        /// </summary>
        public JsonData ToParams()
        {
			var config = new JsonData();
			config["se"] = se_volume;
			config["bgm"] = bgm_volume;
			config["main"] = main_volume;
			config["battle_effect_type"] = battle_effect_type;
            config["publish_garden"] = publish_garden;
            config["garden_training_se"] = garden_training_se;
			var ret = new JsonData();
			ret["config"] = config;
			return ret;
        }

		public JsonData ToParamsForChat()
		{
			var ret = new JsonData();
			ret["world"] = chat_filter_world;
			ret["field"] = chat_filter_field;
			ret["legion"] = chat_filter_legion;
			ret["recruit"] = chat_filter_recruit;
			// The group filters go out under the keys "group_chat0" to "group_chat2", not under
			// their field names.
			ret["group_chat0"] = chat_filter_group0;
			ret["group_chat1"] = chat_filter_group1;
			ret["group_chat2"] = chat_filter_group2;
			return ret;
		}
	}
}
