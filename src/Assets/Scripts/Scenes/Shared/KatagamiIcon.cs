/*
 * Shows a face icon and its mask from two asset-bundle textures loaded together, and gives the
 * face image a material that uses the mask texture. Both Initialize overloads reduce their input
 * to an image name and pass it to SetIcon, which prefixes it with the face and mask bundle paths;
 * the item overload does this only for kind 120. Pending loads are disposed before each new
 * request and again once the textures arrive.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using System;
using System.Collections.Generic;
using Jalriren.Util;
using Jalriren.Core.AssetBundle;

namespace Scenes.Shared
{
	/// <summary>
	/// 型紙アイコン.
	/// </summary>
	public class KatagamiIcon : MonoBehaviour
	{

		private GameObject _faceIcon = null;
		private GameObject faceIcon
		{
			get
			{
				// In Unity a destroyed component compares equal to null, so after destruction the
				// search is skipped. The load callback relies on this getter returning null to
				// skip its work.
				if (_faceIcon == null && this != null)
				{
					_faceIcon = this.FindDeep("FaceIcon", true);
				}

				return _faceIcon;
			}
		}

		private GameObject _faceMask = null;
		private GameObject faceMask
		{
			get
			{
				if (_faceMask == null)
				{
					_faceMask = this.FindDeep("FaceMask", true);
				}

				return _faceMask;
			}
		}

		private List<IDisposable> _loadSubs = null;

		// 型紙アイコン初期化
		public void Initialize(ItemMasterVO itemMasterVO)
		{
			if (itemMasterVO.kind == 120)
			{
				string path = "c_0_" + itemMasterVO.kind_code.ZeroPadding (3) + "_0001";
				SetIcon(path);
			}

		}

		// ユニットからあ型紙アイコン初期化
		public void Initialize(UnitVO unitVO)
		{
			SetIcon(unitVO.image_name);
		}

		public void SetIcon(string path)
		{
            this.DisposeLoadSubscription();
            if (faceIcon != null)
			{
                string face_path = AssetBundlePaths.battle_face_path + path;
                string mask_path = AssetBundlePaths.battle_face_mask_path + path;
                List<string> pathlist = new List<string>();

                pathlist.Add(face_path);
                pathlist.Add(mask_path);

                // Both images stay hidden until the pair has loaded, so a partial or old face is
                // not shown.
                faceIcon.GetComponent<RawImage>().enabled = false;
                faceMask.GetComponent<RawImage>().enabled = false;

                this._loadSubs = SceneLoader.Instance.LoadAssetBundlesAsync(pathlist, (Dictionary<string, UnityEngine.Object> assets) => {
                    if (faceIcon != null)
                    {
                        faceIcon.GetComponent<RawImage>().enabled = true;
                        faceMask.GetComponent<RawImage>().enabled = true;
                        // The dictionary is indexed by the same full path strings that were
                        // requested.
                        faceIcon.GetComponent<RawImage>().texture = (Texture2D)assets[face_path];
                        faceMask.GetComponent<RawImage>().texture = (Texture2D)assets[mask_path];
                        //マスクシェーダー
                        string shadername = "UI/GradiateMask";
                        Shader baseShader = Shader.Find(shadername);
                        // A new material is built on each load, with the mask texture as its
                        // _MaskTex.
                        Material newMaterial = new Material(baseShader);
                        newMaterial.SetTexture("_MaskTex", (Texture2D)assets[mask_path]);
                        faceIcon.GetComponent<RawImage>().material = newMaterial;
                    }
                    this.DisposeLoadSubscription();
                });
            }
		}

        private void DisposeLoadSubscription()
        {
            if (this._loadSubs != null)
            {
                foreach (var load in this._loadSubs)
                {
                    if (load != null)
                    {
                        load.Dispose();
                    }
                }
                this._loadSubs.Clear();
                this._loadSubs = null;
            }
        }
	}
}
