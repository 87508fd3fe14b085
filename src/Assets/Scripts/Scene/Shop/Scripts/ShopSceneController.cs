/*
 * Scene controller for the "Shop" scene. Load picks shop 2 and its category 201, adds every shop's
 * icon asset bundle path to the loader in the first callback, and calls ShopModule.Initialize in
 * the second. Returning to this scene runs Load again. Disposal on quit goes to the module first
 * and then to the base.
 */
using UnityEngine;
using Jalriren.Core;
using Scenes.Shop;
using Jalriren.VO;
using System.Collections.Generic;
using UniLinq;
using System;

namespace Jalriren.SceneController {
    public class ShopSceneController : SceneControllerBase {
        [SerializeField]
        private ShopModule _shopModule;

        public override string sceneName {
            get { 
                return "Shop";
            }
        }

        // NOTE: nullは無理だった
        public override Action returnThisScene {
            // Each read returns a new action that reloads the whole scene through Load.
            get {
                return () => {
                    Load ();
                };
            }
        }

        public override bool ableToReturnButton {
            get { 
                return true;
            }
        }

        // NOTE: bgmName nullだと前の音楽流し続けちゃう
        public override string bgmName {
            get { return "shop01"; }
        }

        protected override void Awake() {
            base.Awake();
            // Empty handlers are attached to both hooks, so nothing extra runs before entering or
            // quitting.
            onBeforeEnter += () => {};
            onBeforeQuit += () => {};
        }

        public static void Load ()
        {
            // Shop 2 must exist; if it has no category with code 201, category is null when passed
            // to Initialize, which reads its code.
            ShopMasterVO shopMasterVO = App.core.shopMasterDic [2];
            ShopCategoryMasterVO category = shopMasterVO.categories.FirstOrDefault (a => a.code == 201);
            List<ShopMasterVO> shopMasterVOs = App.core.shopMasterDic.Values.ToList ();
            // Both callbacks cast the controller to ShopSceneController and use the shop data
            // captured above, before the scene load.
            App.sceneLoader.LoadSceneAsync ("Shop", controller => {
                var shopSceneController = controller as ShopSceneController;
                shopSceneController.BuildLoadAsseBundleNameList (shopMasterVOs);
            }, controller => {
                var shopSceneController = controller as ShopSceneController;
                shopSceneController._shopModule.Initialize (category, shopMasterVO);
            });
        }
        
        /// <summary>
        /// Adds one entry per shop to the loader's shared list, in dictionary order.
        /// </summary>
        private void BuildLoadAsseBundleNameList(List<ShopMasterVO> ShopMasterVOs)
        {
            ShopMasterVOs.ForEach(shopMaster => {
                    SceneLoader.Instance.loadAssetBundleNameList.Add(shopMaster.asset_bundle_icon_path);
                });
        }

        protected override void OnQuitCompleteLocal() {
            Dispose();
        }

        /// <summary>
        /// The module is disposed before the base controller.
        /// </summary>
        public override void Dispose() {
            _shopModule.Dispose();
            base.Dispose();
        }
    }
}
