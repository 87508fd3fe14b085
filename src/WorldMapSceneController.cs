/*
 * Loads and shows the main story world map. Load picks a region and gathers every main-category
 * region. It then loads the scene with that region's background, initializes the map module and
 * runs the caller's callback. When asked, it also opens an area's info screen or jumps to an area.
 * Returning to this scene calls Load with isReturn set, which lets a pending character area screen
 * reopen.
 */
using System;
using System.Linq;
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using Scenes.WorldMap;
using Jalriren.Util;


namespace Jalriren.SceneController {
    /// <summary>
    /// ワールドマップシーンのコントローラー
    /// </summary>
	public class WorldMapSceneController : SceneControllerBase {
		[SerializeField] MapModule _mapModule;

		/// <summary>
		/// シーン名を文字で返す
		/// </summary>
		public override string sceneName{ 
			get{
				return "WorldMap";
			}
		}

		/// <summary>
		/// BGMの名前を取得する
		/// </summary>
		/// <value>The name of the BGM.</value>
		public override string bgmName{
			get{
				return "storymap01";
			}
		}

		public override Action returnThisScene{
			get{
				return () =>{
                    Load (regionCode : -1, isReturn : true);
				};
			}
		}

       public override bool ableToReturnButton {
           get {
               return true;
           }
       }

        /// <summary>
        /// 指定したリージョンマスタをロードする。指定しない場合は、最新のメインリージョンを表示する
        /// </summary>
        /// <param name="regionCode">Region master vo.</param>
        public static void Load(int regionCode = -1, Action callback = null, AreaMasterVO openAreaPoint = null, AreaMasterVO accessAreaPoint = null, bool isReturn = false) {
            RegionMasterVO regionMasterVO = null;
            // A code of -1 selects the player's latest main region; any other code is looked up
            // directly in the region dictionary.
            if (regionCode == -1) {
                regionMasterVO = App.core.playerVO.LatestMainRegionMaster();
            } else {
                regionMasterVO = App.core.regionMasterDic[regionCode];
            }

			var allRegionMasterVOList = App.core.regionMasterDic.Values.Where(vo => vo.kind == RegionMasterVO.CATEGORY_MAIN).ToList();
            // The map info panel starts visible only when no area info screen will be opened.
            var mapInfoActive = openAreaPoint == null;
			App.sceneLoader.LoadSceneAsync("WorldMap", (SceneControllerBase controller) => {
				// The background path is queued before loading and read back from the asset map
				// afterwards under the same key.
				App.sceneLoader.loadAssetBundleNameList.Add(regionMasterVO.bg_image_path);
			},(SceneControllerBase controller) => {
                var worldMapSceneController = controller as WorldMapSceneController;
                var bgTexture = App.sceneLoader.assetBundleNameToAssetMap[regionMasterVO.bg_image_path] as Texture2D;
                worldMapSceneController._mapModule.Initialize(allRegionMasterVOList,regionMasterVO,bgTexture,mapInfoActive);
                if(callback!=null){
                    callback();
                }
                if(openAreaPoint != null){
                    worldMapSceneController._mapModule.OpenAreaInfoScreen(regionMasterVO,openAreaPoint);
                }
                if(accessAreaPoint != null){
                    worldMapSceneController._mapModule.GotoArea(accessAreaPoint);
                }

                // The character area screen reopens only when the module's flag was set and this
                // load is a return. The flag is cleared before that call and again below, so it
                // never stays set after a load.
                if(worldMapSceneController._mapModule._charMapScreenOn)
                {
                    if(isReturn)
                    {
                        worldMapSceneController._mapModule._charMapScreenOn = false;
                        worldMapSceneController._mapModule.OnClickCharAreaButton();
                    }
                }
				worldMapSceneController._mapModule._charMapScreenOn = false;
			}, true,true);
		}

		protected override void Awake() {
	        base.Awake ();
	}
	protected override void OnQuitCompleteLocal(){
		Dispose ();
	}

		public override void Dispose () {
			base.Dispose ();
            _mapModule.Dispose ();
	}
}
}
