/*
 * Sets a unit's job and attribute icons using textures from the shared UI asset set held by
 * SceneLoader. Awake finds the two RawImage children by name, then either SetData overload passes
 * a job kind and an attribute kind to the two setters. Each setter does nothing if its image was
 * not found and falls back to a default texture for unrecognized values.
 */
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shared
{
    /// <summary>
    /// 職業・属性アイコン
    /// </summary>
    public class JobAttrIcon : MonoBehaviour
    {
        RawImage _jobImage;
        RawImage _attrImage;

        void Awake()
        {
            // Children are looked up in Awake, so SetData called before Awake finds null images
            // and leaves them unchanged.
            _jobImage = transform.FindDeep("JobIcon").GetComponent<RawImage>();
            _attrImage = transform.FindDeep("AttrIcon").GetComponent<RawImage>();
        }

        /// <summary>
        /// UnitVO supplies job_kind while JobMasterVO supplies kind, and both also carry
        /// attribute_kind.
        /// </summary>
        public void SetData(UnitVO unitVO)
        {
            SetJobImage(unitVO.job_kind);
            SetAttrImage(unitVO.attribute_kind);
        }

        public void SetData(JobMasterVO jobMasterVO)
        {
            SetJobImage(jobMasterVO.kind);
            SetAttrImage(jobMasterVO.attribute_kind);
        }

        void SetJobImage(int jobKind)
        {
            if (_jobImage == null)
            {
                return;
            }

            switch (jobKind)
            {
                case (int)JobCategory.Sword:
                    _jobImage.texture = SceneLoader.Instance.uiAssets.iconSword;
                    break;

                case (int)JobCategory.Spear:
                    _jobImage.texture = SceneLoader.Instance.uiAssets.iconSpear;
                    break;

                case (int)JobCategory.Axe:
                    _jobImage.texture = SceneLoader.Instance.uiAssets.iconAxe;
                    break;

                case (int)JobCategory.Bow:
                    _jobImage.texture = SceneLoader.Instance.uiAssets.iconBow;
                    break;

                // Staff maps to the magic icon and Mace to the heal icon.
                case (int)JobCategory.Staff:
                    _jobImage.texture = SceneLoader.Instance.uiAssets.iconMagic;
                    break;

                case (int)JobCategory.Mace:
                    _jobImage.texture = SceneLoader.Instance.uiAssets.iconHeal;
                    break;

                 // Unknown job kinds show the sword icon, the same as Sword.
                 default:
                    _jobImage.texture = SceneLoader.Instance.uiAssets.iconSword;
                    break;
           }
        }

        void SetAttrImage(int attr)
        {
            if (_attrImage == null)
            {
                return;
            }

            switch (attr)
            {
                case (int)Attribute.Fire:
                    _attrImage.texture = SceneLoader.Instance.uiAssets.iconFire;
                    break;

                case (int)Attribute.Water:
                    _attrImage.texture = SceneLoader.Instance.uiAssets.iconWater;
                    break;

                case (int)Attribute.Wind:
                    _attrImage.texture = SceneLoader.Instance.uiAssets.iconWind;
                    break;

                case (int)Attribute.Light:
                    _attrImage.texture = SceneLoader.Instance.uiAssets.iconLight;
                    break;

                case (int)Attribute.Dark:
                    _attrImage.texture = SceneLoader.Instance.uiAssets.iconDark;
                    break;
                 // Unknown attributes show iconNon.
                 default:
                    _attrImage.texture = SceneLoader.Instance.uiAssets.iconNon;
                    break;
            }
        }
    }
}
