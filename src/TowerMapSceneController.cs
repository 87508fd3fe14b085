/*
 * Loads and shows the tower map scene. The static Load chains three asynchronous steps: it fetches
 * the tower masters, enters the first tower to get the player's state there, and then loads the
 * scene. It hands the latest region, every region of that tower and the background texture to the
 * serialized map module. Returning to this scene reruns Load with no arguments, and disposing the
 * controller also disposes the module.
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
    /// 塔マップシーンのコントローラー
    /// </summary>
    public class TowerMapSceneController : SceneControllerBase {
        [SerializeField] TowerMapModule _towerMapModule;

        /// <summary>
        /// シーン名を文字で返す
        /// </summary>
        public override string sceneName{ 
            get{
                return "TowerMap";
            }
        }

        /// <summary>
        /// BGMの名前を取得する
        /// </summary>
        /// <value>The name of the BGM.</value>
        public override string bgmName{
            get{
                return "othermap01";
            }
        }

       /// <summary>
       /// A return reloads from scratch, so no area opens, no chest is passed and no callback runs.
       /// </summary>
       public override Action returnThisScene{
            get{
                return () =>{
                    Load ();
                };
            }
        }

       public override bool ableToReturnButton {
           get {
               return true;
           }
       }

       /// <summary>
        /// タワーマスタをロードし、取得した最初の塔を表示する
       /// </summary>
       /// <param name="towerMasterVO">Tower master vo.</param>
        public static void Load(TowerMasterVO towerMasterVO = null ,Action callback = null, AreaMasterVO openAreaPoint = null, TowerChestVO towerChestVO = null) {
            App.proxy.towerProxy.Load (masters => {
                towerMasterVO = masters.First();
                App.proxy.towerProxy.EnterTower (towerMasterVO.code, towerVO =>{
                    // EnterTower returns the player's state in that tower, and its latest region
                    // decides which background is loaded and which region the map starts on.
                    var regionMasterVO = towerVO.LatestRegionMaster();
                    var allRegionMasterVOList = App.core.regionMasterDic.Values.Where(a => a.tower_code == towerMasterVO.code).ToList();
                    // The map info panel starts visible only when no area info screen is to be
                    // opened on arrival.
                    var mapInfoActive = openAreaPoint == null;
                    App.sceneLoader.LoadSceneAsync("TowerMap", (SceneControllerBase controller) => {
                        // This callback queues the background path before the scene loads, and the
                        // next callback reads the loaded texture back using that same path as the
                        // key.
                        App.sceneLoader.loadAssetBundleNameList.Add(regionMasterVO.bg_image_path);
                    },(SceneControllerBase controller) => {
                        var towerMapSceneController = controller as TowerMapSceneController;
                        var bgTexture = App.sceneLoader.assetBundleNameToAssetMap[regionMasterVO.bg_image_path] as Texture2D;
                        towerMapSceneController._towerMapModule.Initialize(allRegionMasterVOList,regionMasterVO,bgTexture,towerMasterVO ,mapInfoActive, towerChestVO);
                        // The caller's callback runs after the module is initialized, but before
                        // the area info screen opens and before the tutorial check.
                        if(callback!=null){
                            callback();
                        }
                        if(openAreaPoint != null){
                            towerMapSceneController._towerMapModule.OpenAreaInfoScreen(regionMasterVO,openAreaPoint);
                        }

                        // While tutorial 106 is not yet unlocked, a modal blocks touches for the
                        // whole tutorial run; the second callback passed to Show removes the modal
                        // again.
                        if(!App.core.playerVO.IsUnlockTutorial(106))
                        {
                            TutorialPlayer.Instance.SetNotTouchModal(true);
                            AppProxy.Instance.tutorialProxy.Show(106, (TutorialVO tutorialVO) => {
                                TutorialPlayer.Instance.Init(tutorialVO);
                            }, () => 
                            {
                                TutorialPlayer.Instance.SetNotTouchModal(false);
                            });
                        }
                    }, true,false);
                });
            },true);
        }

        protected override void Awake() {
            base.Awake ();
        }
        protected override void OnQuitCompleteLocal(){
            Dispose ();
        }

        /// <summary>
        /// The base cleanup runs first, then the map module is disposed.
        /// </summary>
        public override void Dispose () {
            base.Dispose ();
            _towerMapModule.Dispose ();
        }
    }
}
