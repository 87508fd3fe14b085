/*
 * Confirmation screen before evolution: shows the current and next rarity, how many of the unit's
 * katagami items are needed and held, and the unit's face icon drawn with a mask material.
 * Confirming sends the evolve request; its callback loads a voice, refreshes the caller through
 * the optional updateScreen action, then opens EvolveAnimationScreen with the old and new unit.
 * The screen itself returns right after sending the request, without waiting for the response.
 */
using System;
using System.Collections.Generic;
using Jalriren.Core;
using Jalriren.Core.AssetBundle;
using Jalriren.Sound;
using Jalriren.UI;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using Scenes.ExpeditionMenu.Battle;

namespace Jalriren.SceneController
{
    public class EvolveScreen : ScreenBase
    {
        //-------------------------------------------
        //
        // インスペクタから入力
        //
        //-------------------------------------------
        [SerializeField] FaceIconAsset _faceIcon;
        [SerializeField] Text _wantItem;
        [SerializeField] Text _haveItem;
        [SerializeField] Text _itemName;
        [SerializeField] Text _beforeRarity;
        [SerializeField] Text _afterRarity;
        [SerializeField] RawImage _unitIconRawImage;
        [SerializeField] Button _decideButton;
        [SerializeField] GameObject _evolveAnimationScreenPrefab;
        [SerializeField] Material _grayScale;
        [SerializeField] List<GameObject> _whenLevelMaxInActiveList;
        [SerializeField] List<GameObject> _whenLevelMaxActiveList;
        //-------------------------------------------
        //
        // フィールド
        //
        //-------------------------------------------
        UnitVO _unitVO;
        Action<UnitVO> _updateScreen;
        /// <summary>
        /// Units at or above this rarity are sent back as soon as Initialize runs.
        /// </summary>
        public const int MAX_RARITY = 5;

        //-------------------------------------------
        //
        // メソッド
        //
        //-------------------------------------------

        public void Initialize(UnitVO unitVO, Action<UnitVO> updateScreen = null)
        {
            _unitVO = unitVO;

            if (_unitVO.rarity >= MAX_RARITY)
            {
                // Returns the screen but does not leave Initialize; the labels below are still
                // filled in.
                OnClickCancel();
            }

            if (updateScreen != null)
            {
                // A null argument keeps any action already stored instead of clearing it.
                _updateScreen = updateScreen;
            }

            _beforeRarity.text = unitVO.rarity.ToString();
            _afterRarity.text = (unitVO.rarity + 1).ToString();
            _itemName.text = unitVO.name + "の型紙";
            _wantItem.text = unitVO.required_soul_num_to_evolve.ToString();

            // The held item is the first whose master kind code equals the unit's shikihime code;
            // if none is found, 0 are counted as held.
            ItemVO item = App.core.items.FirstOrDefault(vo => vo.master.kind_code == unitVO.shikihime_code);

            int haveItemNum = 0;

            if (item != null)
            {
                haveItemNum = item.num;
            }

            _haveItem.text = haveItemNum.ToString();

            // Example: need 10 and hold 7, so the button is disabled and greyed. The button is
            // only ever disabled here; with enough items it stays as the prefab set it.
            if (unitVO.required_soul_num_to_evolve > haveItemNum)
            {
                _decideButton.interactable = false;
                _decideButton.image.material = _grayScale;
            }

            SetUnitIcon();
        }

        //-------------------------------------------
        //
        // 画像など設定
        //
        //-------------------------------------------

        void SetUnitIcon()
        {
            List<string> keyList = new List<string>();

            string face_path = AssetBundlePaths.battle_face_path + _unitVO.image_name;
            string mask_path = AssetBundlePaths.battle_face_mask_path + _unitVO.image_name;

            keyList.Add(face_path);
            keyList.Add(mask_path);

            // Both textures load in one request, and the callback looks them up by the same path
            // strings used as keys.
            SceneLoader.Instance.LoadAssetBundlesAsync(keyList, (assets) =>
            {
                _unitIconRawImage.texture = (Texture2D)assets[face_path];

                string path = "UI/GradiateMask";

                // Each load creates a new material from the UI/GradiateMask shader and binds the
                // mask texture to _MaskTex.
                var shader = Shader.Find(path);
                var material = new Material(shader);

                material.SetTexture("_MaskTex", (Texture2D)assets[mask_path]);
                _unitIconRawImage.material = material;
            });
        }

        public void OnClickDecide()
        {
            // The callback receives the evolved unit, while _unitVO still holds the pre-evolution
            // data; both are passed on as the before and after states.
            App.proxy.evolveProxy.Evolve(_unitVO, (UnitVO unitVO) =>
            {
                //ボイス再生
                VoiceMasterVO.LoadVoice(
                    9,
                    unitVO.rarity,
                    0,
                    (VoiceMasterVO voice) =>
                    {
                        if (_updateScreen != null)
                        {
                            _updateScreen(unitVO);
                        }

                        EvolveAnimationScreen evolveAnimationScreen =
                            Instantiate(_evolveAnimationScreenPrefab).GetComponent<EvolveAnimationScreen>();

                        evolveAnimationScreen.Initialize(_unitVO, unitVO, voice.voice_path);

                        ScreenManager.Open(evolveAnimationScreen, true, false);
                    }
                );
            });

            // Runs right after the request is sent, not inside its callback, so the screen returns
            // before the response arrives.
            OnClickCancel();
        }

        public void OnClickCancel()
        {
            ScreenManager.Return();
        }
    }
}
