/*
 * Runs the CharMap scene. The static Load picks the region master whose required_shikihime_code
 * matches the given code and queues that region's background bundle. Once the scene is up, it
 * hands the map module a one-item region list, that region and the loaded texture. Returning to
 * the scene reloads it with the code of the region the map module holds, and disposing the
 * controller also disposes the map module.
 */
using Scenes.WorldMap;
using UnityEngine;
using Jalriren.Core;
using System.Linq;
using Jalriren.VO;
using System.Collections.Generic;
using System;
using Jalriren.SceneController;

namespace Jalriren.SceneController
{
    public class CharMapSceneController : SceneControllerBase
    {
        [SerializeField]
        MapModule _mapModule;

        public override string sceneName
        {
            get { return "CharMap"; }
        }

        public override string bgmName
        {
            get { return "storymap01"; }
        }

        public override Action returnThisScene
        {
            // Uses the map module's current region, so the map module must be initialized before a
            // return is triggered.
            get { return () => { Load(_mapModule.regionMaster.required_shikihime_code); }; }
        }

        public override bool ableToReturnButton
        {
            get { return true; }
        }

        public static void Load(int shikihimeCode, Action callback = null)
        {
            // FirstOrDefault gives null when no region matches, and both callbacks read
            // bg_image_path from the result, so callers must pass a code that some region
            // requires.
            var selectRegionMasterVO = App.core.regionMasterDic.Values.FirstOrDefault(
                vo => vo.required_shikihime_code == shikihimeCode);

            List<RegionMasterVO> allRegionMasterVOList = new List<RegionMasterVO>();
            allRegionMasterVOList.Add(selectRegionMasterVO);

            // The first callback queues the background bundle name and the second reads the asset
            // back by that same path, so both must use bg_image_path.
            App.sceneLoader.LoadSceneAsync(
                "CharMap",
                (controller) =>
                {
                    App.sceneLoader.loadAssetBundleNameList.Add(selectRegionMasterVO.bg_image_path);
                },
                (controller) =>
                {
                    CharMapSceneController charMapSceneController = controller as CharMapSceneController;
                    Texture2D texture = (Texture2D)App.sceneLoader.assetBundleNameToAssetMap[selectRegionMasterVO.bg_image_path];
                    charMapSceneController._mapModule.Initialize(allRegionMasterVOList, selectRegionMasterVO, texture, true, true);
                    if (callback != null) callback();
                });
        }

        public void OnClickHelpButton()
        {
            App.webView.Show(ServerConfig.Instance.siteHost + "/help/show_05", "出撃");
        }

        protected override void OnQuitCompleteLocal()
        {
            Dispose();
        }

        protected override void Awake()
        {
            base.Awake();
        }

        public override void Dispose()
        {
            // The base cleanup runs first, then the map module's own.
            base.Dispose();
            _mapModule.Dispose();
        }
    }
}
