/*
 * Represents one step of a story script: the speaker, placement, emotion, symbol, audio and
 * background names, and the message shown. ExtractCommand turns a message whose first line starts
 * with "/" into command and command_option. goto_label and effect_name return values only after
 * ExtractCommand has set command. ReplacePlayerName swaps the "(player)" placeholder for the
 * current player's name. The path properties build asset bundle paths from the stored names.
 */
using Jalriren.Core.AssetBundle;
using Jalriren.Core;
using System.Collections.Generic;
using UniLinq;

namespace Jalriren.VO {
    public class SceneVO {

        public const string COMMAND_EFFECT = "effect";
        public const string COMMAND_INPUT = "input";
        public const string COMMAND_CASE = "case";
        public const string COMMAND_GOTO = "goto";
        public const string COMMAND_SLEEP = "sleep";

        /// <summary>
        /// symbol_kind stores these values as an int, and symbol_asset_bundle_path treats 0 as no
        /// symbol.
        /// </summary>
        public enum SYMBOL_KIND
        {
            SINGLE_EXCLAMATION = 1, // "!"
            DOUBLE_EXCLAMATION = 2, // "!!"
            TRIPLE_EXCLAMATION = 3, // "!!!"
            SURPRISED = 4,     // "!?"
            LAUGH = 5,     // "ﾌﾌ"
            PERCEIVE = 6,     // "＆"
            SWEAT = 7,     // "汗"
            SIGH = 8,     // "…"
            RAGE = 9,     // "︵"
            ANGER = 10,    // "#"
            BAD_CONDITION = 11,    // "血"
            HAPPY = 12,    // "花"
            GLITTER = 13,    // "キラッキラッ"
            HEART = 14,    // "ハート"
            FLOWER = 15,    // "花マーク"
            SHOCK = 16,    // "衝撃線"
            THINKING = 17,    // "…。。。"
            IMPATIENCE = 18,    // "…っｗ"
            QUESTION = 19,    // "？"
            SLEEP = 20,    // "zz＾＾"


        }

		public int id;
		public int story_master_code;
		public int position_kind;
		public int emotion_kind;
		public int inverse_kind;
        public int symbol_kind;
        public string bgm_name;
		public string background_name;
		public string label;
		public string name;
		public string se_name;
		public string command;
		public List<string> command_option = new List<string>();
        public int effect_type;
        public string message;
        public int serif_panel_type;
        /// <summary>
        /// Starts at -1, which differs from SPEAKER_KIND_TYPE.NONE (0), until a value is assigned.
        /// </summary>
        public int speaker_kind = -1;
        public string face_scene_asset_bundle_path;
        public string face_scene_2d_asset_bundle_path;

		public const int POSITION_KIND_L = 1;
		public const int POSITION_KIND_C = 2;
		public const int POSITION_KIND_R = 3;
        public const int INVERSE_KIND_NONE = 0;
        public const int INVERSE_KIND_ON = 1;
        public const int INVERSE_KIND_OFF = 2;
        public const int EFFECT_TYPE_SHAKE = 1;
        public const int SERIF_PANEL_TYPE_DEFAULT = 0;
        public const int SERIF_PANEL_SURPRISE = 1;
        public const int SERIF_PANEL_NARRATION = 2;
        public static class SPEAKER_KIND_TYPE { public const int NONE = 0; }     // 話者なし(ナレーション)
        public static class POSITION_KIND_TYPE { public const int NONE = 0; }    // 立ち位置なし
        /// <summary>
        /// VERTICAL_SHAKE has the same value as EFFECT_TYPE_SHAKE, which is 1.
        /// </summary>
        public static class EFFECT_TYPE { public const int NONE = 0; public const int VERTICAL_SHAKE = EFFECT_TYPE_SHAKE; }

        /// <summary>
        /// 背景画像のアセットバンドルパスを返却
        /// </summary>
        public string background_asset_bundle_path {
			get {
				// A null name or the value "1" yields an empty path instead of a bundle path.
				return ((background_name == null) || (background_name == "1")) ? string.Empty : AssetBundlePaths.battle_field_2d_path + background_name;
			}
		}

		/// <summary>
		/// SEのアセットバンドルパスを返却
		/// </summary>
		public string se_asset_bundle_path {
			get {
				return se_name == null ? string.Empty : AssetBundlePaths.se_path + se_name;
			}
		}

        public string symbol_asset_bundle_path {
            get {
                // For example, symbol_kind 3 gives story_symbol_path + "effect3".
                return symbol_kind == 0 ? string.Empty : AssetBundlePaths.story_symbol_path + COMMAND_EFFECT + symbol_kind;
            }
        }


        /// <summary>
        /// 分岐用のgotoベクトルを返却
        /// </summary>
        public string goto_label {
			get {
				// Reads the first option only when command is "goto"; if the option list is empty,
				// this throws.
				return command == COMMAND_GOTO ? command_option[0] : null;
			}
		}

        /// <summary>
        /// effect_nameベクトルを返却
        /// </summary>
        public string effect_name {
            get {
                return command == COMMAND_EFFECT ? command_option[0] : null;
            }
        }

        public void ReplacePlayerName() {
			// With no player name set, the placeholders are left untouched.
			if(string.IsNullOrEmpty(App.core.playerVO.name)) {
				return;
			}
			if(name != null) {
				name = name.Replace("(player)", App.core.playerVO.name);
			}
			if(message != null) {
				message = message.Replace("(player)", App.core.playerVO.name);
			}
		}

		public void ExtractCommand(){
			// Example: "/goto label_a\nHello" gives command "goto", command_option ["label_a"] and
			// message "Hello". Every "/" in the first word is removed, and repeated spaces yield
			// empty options.
			if(!string.IsNullOrEmpty(message) && message[0] == '/'){
                var message_1 = message.Split('\n')[0];
                var param = message_1.Split(' ').ToList();
                command = param[0].Replace(@"/", string.Empty);
    			command_option = param.GetRange(1, param.Count - 1);
                // 先にmessageを消しておく
                message = message.Replace(message_1 + "\n", string.Empty).Replace(message_1, string.Empty);
                if ( command == COMMAND_CASE ){
					// 分岐処理はmessageを配列に変換する。
					command_option.AddRange(message.Split('\n'));
					message = string.Empty;
				}
			}
		}
	}
}
