/*
 * A story with its ordered scenes; is_achieve_reward is true only when reward_power is positive.
 */
using System;
using System.Collections.Generic;

namespace Jalriren.VO {
	public class StoryVO {
		public const int STORY_TYPE_JOB = 1;
		public const int STORY_TYPE_QUEST = 2;
		public const int STORY_TYPE_ENEMY_POP = 3;
		public const int STORY_TYPE_OTHER = 4;

		public int id;
		public int code;
		public int story_type;
		public string title;
		public int reward_power;
        public List<Dictionary<string, string>> open_areas;
        public bool skip_dialog_flg;

		public List<SceneVO> sceneVOs = new List<SceneVO>();

		public bool is_achieve_reward {
			get {
				return reward_power > 0;
			}
		}

        public void ReplaceWordAll (string old_word, string new_word)
        {
            // Wraps old_word in parentheses, so "player" replaces "(player)" in each non-null
            // scene message; scene names are not touched.
            sceneVOs.ForEach((a) => { if (a.message != null) { a.message = a.message.Replace("(" + old_word + ")", new_word); } return; });
        }

    }
}
