/*
 * Fills one skill row from an ActiveAbilityMasterVO. It starts an async load of the skill icon,
 * writes the name, MP, recast seconds and description, and shows up to three attribute icons. The
 * attribute IDs from the three bonus lists are merged, de-duplicated and mapped to textures in
 * SceneLoader.Instance.uiAssets. A load still pending from an earlier Initialize is disposed
 * before the new one starts, so the row holds only its latest request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniLinq;
using Jalriren.Core;
using Jalriren.VO;

namespace Scenes.Shared {
    /// <summary>
    /// スキルリストの要素
    /// </summary>
    public class SkillListItem : MonoBehaviour {
        [SerializeField]
        private Text _nameText;

        [SerializeField]
        private GameObject _skillAttributesGO;

        [SerializeField]
        private RawImage _skillIconTexture;

        [SerializeField]
        private GameObject _mpctGO;

        [SerializeField]
        private Text _descriptionText;

        private IDisposable _loadSubscription;

        public void Initialize(ActiveAbilityMasterVO vo) {
            DisposeLoadSubscription();
            _loadSubscription = SceneLoader.Instance.LoadAssetBundleAsync(vo.icon_image_path, (asset) => {
                _skillIconTexture.texture = asset as Texture2D;

                // Once the asset arrives the subscription is released, which leaves the field null
                // for the next Initialize.
                DisposeLoadSubscription();
            });

            _nameText.text = vo.name;

            var attrs = new List<int>();
            // Distinct keeps the order of first appearance. For example, bonus1 [1,10] and bonus2
            // [10,2] give [1,10,2], which fill Attr1, Attr2 and Attr3.
            attrs.AddRange(vo.bonus1_attrs);
            attrs.AddRange(vo.bonus2_attrs);
            attrs.AddRange(vo.bonus3_attrs);

            // 重複削除
            attrs = attrs.Distinct().ToList();

            // スキル属性
            var numOfAttrImageObjects = 3;
            for (int count = 0; count < numOfAttrImageObjects; ++count) {
                var attrIconImage = _skillAttributesGO.FindDeep("Attr" + (count + 1), false).GetComponent<RawImage>();

                // Slots beyond the number of distinct IDs are hidden. Any IDs after the third are
                // never shown.
                if (count >= attrs.Count) {
                    attrIconImage.gameObject.SetActive(false);

                    continue;
                }

                attrIconImage.gameObject.SetActive(true);

                // An ID with no case leaves the slot visible with whatever texture it already had.
                switch (attrs[count]) {
                    case 1:
                        attrIconImage.texture = SceneLoader.Instance.uiAssets.iconAttrCrash;
                        break;
                    case 2:
                        attrIconImage.texture = SceneLoader.Instance.uiAssets.iconAttrCut;
                        break;
                    case 3:
                        attrIconImage.texture = SceneLoader.Instance.uiAssets.iconAttrPierce;
                        break;
                    case 10:
                        attrIconImage.texture = SceneLoader.Instance.uiAssets.iconAttrFire;
                        break;
                    case 11:
                        attrIconImage.texture = SceneLoader.Instance.uiAssets.iconAttrWater;
                        break;
                    case 12:
                        attrIconImage.texture = SceneLoader.Instance.uiAssets.iconAttrWind;
                        break;
                    case 20:
                        attrIconImage.texture = SceneLoader.Instance.uiAssets.iconAttrLight;
                        break;
                    case 21:
                        attrIconImage.texture = SceneLoader.Instance.uiAssets.iconAttrDark;
                        break;
                }
            }

            // MP/CT
            _mpctGO.FindDeep("MpValue", false).GetComponent<Text>().text = vo.mp.ToString();
            _mpctGO.FindDeep("CtValue", false).GetComponent<Text>().text = vo.recast_sec.ToString();

            _descriptionText.text = vo.description;
        }

        private void DisposeLoadSubscription() {
            if (_loadSubscription != null) {
                _loadSubscription.Dispose();
                _loadSubscription = null;
            }
        }
    }
}
