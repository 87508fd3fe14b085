/*
 * Fetches story data from the server through the inherited loader and turns each JSON story into a
 * StoryVO. LoadGameStartStory and LoadFunctionStories store their results on App.core and then
 * signal completion through a no-argument callback. StoryScenes hands its result straight to the
 * caller instead. UpdateStoryScenes adds the reward and a per-scene list on top of the
 * BuildStoryVO output, and post-processes each scene as it is added.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.Proxy {
    public class StoryProxy : BaseProxy {

        public StoryProxy () {
        }

        /// <summary>ゲームスタートのストーリー取得</summary>
        public void LoadGameStartStory (Action callback) {
            loader.GetJSON ("/api/stories/game_start_story.json", null, (json) => {
                // The story is built only when the key is present, but the callback runs either
                // way, so the callback alone does not tell the caller whether gameStartStoryVO was
                // set.
                if (json.Keys.Contains ("story")) {
                    App.core.gameStartStoryVO = this.BuildStoryVO (json ["story"]);
                }

                callback ();
            });
        }

        /// <summary>機能ストーリーリスト取得</summary>
        public void LoadFunctionStories (Action callback) {
            loader.GetJSON ("/api/stories/function_stories.json", null, (json) => {
                if (json.Keys.Contains ("stories")) {
                    // A new list replaces the old one on each load that has the key, so earlier
                    // entries are discarded rather than merged.
                    App.core.functionStoryVOs = new List<StoryVO> ();

                    for (int i = 0; i < json ["stories"].Count; i++) {
                        App.core.functionStoryVOs.Add (this.BuildStoryVO (json ["stories"] [i]));
                    }
                }

                callback ();
            });
        }

        public void StoryScenes (int code, Action<StoryVO> callback) {
            loader.GetJSON (string.Format ("/api/stories/{0}.json", code), null, (json) => {
                callback (UpdateStoryScenes (json ["story"], (int)json ["reward_power"]));
            });
        }

        /// <summary>
        /// Converts a JSON array element by element, keeping the array order; an empty array yields
        /// an empty list.
        /// </summary>
        public List<StoryVO> BuildStoryVOs (LitJson.JsonData json) {
            var results = new List<StoryVO> ();
            for (int i = 0; i < json.Count; i++) {
                results.Add (this.BuildStoryVO (json [i]));
            }
            return results;
        }

        private StoryVO UpdateStoryScenes (LitJson.JsonData json, int reward_power) {
            var result = this.BuildStoryVO (json);
            result.reward_power = reward_power;

            SceneVO sceneVO = null;
            // Without a "scenes" key, sceneVOs is left as BuildStoryVO produced it.
            if (json.Keys.Contains ("scenes")) {
                result.sceneVOs = new List<SceneVO> ();
                for (int i = 0; i < json ["scenes"].Count; i++) {
                    sceneVO = new SceneVO ();
                    json2vo (sceneVO, json ["scenes"] [i]);
                    result.sceneVOs.Add (sceneVO);

                    // Runs after the scene is already in the list, so both calls act on the stored
                    // object itself.
                    sceneVO.ReplacePlayerName ();

                    // コマンド文字を抽出し、コマンド文字を削除
                    sceneVO.ExtractCommand ();
                }
            }

            return result;
        }
    }
}
