/*
 * Builds face asset bundle paths for a list of scene entries and returns them in scene order, also
 * storing each path back on its SceneVO. Entries with no position or emotion produce nothing, and
 * so do entries whose speaker resolves to narration (0). A speaker of -1 reuses the last explicit
 * speaker seen at the same position.
 */
using System.Collections.Generic;

using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Util;
using VO = Jalriren.VO;

namespace Jalriren.SceneController {
    public class FaceScenePathBuilder {
        public static List<string> Run (List<VO.SceneVO> sceneVOs,bool for2d=false) {
            List<string> faceScenePaths = new List<string> ();

            // Holds the last explicit speaker for each position_kind, filled while walking the
            // list, so order matters. If position 2 is set to speaker 7, a later entry at position
            // 2 with speaker -1 resolves to 7. Such an entry is skipped if it comes before any
            // speaker is recorded for that position.
            Dictionary<int, int> speaker_kind_dic = new Dictionary<int, int> ();
            foreach (VO.SceneVO sceneVO in sceneVOs) {
                if (sceneVO.position_kind == 0 || sceneVO.emotion_kind == 0) {
                    continue;
                }

                int speaker_kind = sceneVO.speaker_kind;

                if (speaker_kind == -1) {
                    if (!speaker_kind_dic.TryGetValue (sceneVO.position_kind, out speaker_kind)) continue;
                } else {
                    speaker_kind_dic[sceneVO.position_kind] = speaker_kind;
                }

                // ナレーション
                if (speaker_kind == 0) {
                    continue;
                }

                string faceSceneName = "c_0_" + Utils.ZeroPadding (speaker_kind, 3) + "_" + Utils.ZeroPadding (sceneVO.emotion_kind, 4);
                // The flag picks the 2D or regular bundle prefix and the matching SceneVO field.
                // Paths are not deduplicated, so a repeated face adds a repeated path.
                if(for2d){
                    string face_scene_2d_asset_bundle_path = AssetBundlePaths.face_scene_2d_path + faceSceneName;
                    faceScenePaths.Add (face_scene_2d_asset_bundle_path);
                    sceneVO.face_scene_2d_asset_bundle_path = face_scene_2d_asset_bundle_path;
                }else{
                    string face_scene_asset_bundle_path = AssetBundlePaths.face_scene_path + faceSceneName;
                    faceScenePaths.Add (face_scene_asset_bundle_path);
                    sceneVO.face_scene_asset_bundle_path = face_scene_asset_bundle_path;
                }

            }

            return faceScenePaths;
        }
    }
}
