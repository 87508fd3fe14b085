/*
 * Loads a tutorial by kind, marks it unlocked on the player, grants any rewards in the response,
 * and builds a TutorialVO of ordered steps. The reward pass changes App.core state in place.
 * Points and money are added, key rings are added once by id, and items are merged by item_code
 * with their counts summed. Step building calls BuildStoryVO when a step carries a story master.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;

namespace Jalriren.Proxy {
    public class TutorialProxy : BaseProxy {
        public TutorialProxy () {
        }

        /// <summary>チュートリアル取得</summary>
        public void Show (int kind, Action<TutorialVO> callback, Action errorCallback) {
            loader.GetJSON (string.Format ("/api/tutorials/{0}.json", kind), null, (json) => {
                // したチュートリアルにする
                App.core.playerVO.UnlockTutorial (kind);

                AddItemsForTutorial (json);

                callback (BuildTutorialVO (json ["tutorial_masters"]));
            }, (www) => {
                errorCallback ();
            });
        }

        // チュートリアル記録して貰えるアイテム
        private void AddItemsForTutorial (LitJson.JsonData json) {
            if (json ["power"] != null) {
                // "power" in the response is added to playerVO.point.
                App.core.playerVO.point += (int)json ["power"];
            }

            if (json ["money"] != null) {
                App.core.playerVO.money += (int)json ["money"];
            }

            if (json ["key_rings"] != null) {
                for (int i = 0; i < json ["key_rings"].Count; i++) {
                    var keyRing = BuildKeyRingVO (json ["key_rings"] [i]);

                    // Key rings are deduplicated by id: a ring the player already owns is skipped,
                    // not updated.
                    var position = App.core.playerVO.keyRings.Find (a => a.id == keyRing.id);
                    if (position == null) {
                        App.core.playerVO.keyRings.Add (keyRing);
                    }
                }
            }

            if (json ["items"] != null) {
                for (int i = 0; i < json ["items"].Count; i++) {
                    var item = BuildItemVO (json ["items"] [i]);

                    // Items stack by code: owning 3 and receiving 2 leaves num at 5. An unknown
                    // code appends the received ItemVO itself.
                    ItemVO target = App.core.items.Find (x => x.item_code == item.item_code);
                    if (target != null) {
                        App.core.items.Find (x => x.item_code == item.item_code).num += item.num;
                    } else {
                        App.core.items.Add (item);
                    }
                }
            }
        }

        // ====================================================
        // チュートリアルの VO 作成
        // ====================================================
        private TutorialVO BuildTutorialVO (LitJson.JsonData json) {
            var tutorialVO = new TutorialVO ();
            tutorialVO.stepVOs = new List<StepVO> ();

            // Steps keep the order of the JSON array.
            for (int i = 0; i < json.Count; i++) {
                var stepVO = BuildStepVO (json [i]);

                tutorialVO.stepVOs.Add (stepVO);
            }

            return tutorialVO;
        }

        private StepVO BuildStepVO (LitJson.JsonData json) {
            var stepVO = new StepVO ();

            json2vo (stepVO, json);

            if (json ["story_master"] != null) {
                stepVO.storyVO = BuildStoryVO (json ["story_master"]);
            }

            return stepVO;
        }
    }
}
