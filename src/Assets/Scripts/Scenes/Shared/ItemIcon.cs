/*
 * Shows an item's icon, loaded asynchronously from an asset bundle, and can attach a click
 * callback and, for drop items, a rounded drop-chance label. Child objects and the Button are
 * looked up on first use and cached. Both Initialize overloads go through SetItemIcon, which
 * disposes any earlier load subscription before starting a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Core;
using Jalriren.VO;
using System;

namespace Scenes.Shared
{
	/// <summary>
	/// アイテムアイコン.
	/// </summary>
	public class ItemIcon : MonoBehaviour
	{
		private RawImage _itemIconRawImage = null;
		private RawImage itemIconRawImage
		{
			get
			{
				// The search runs again on every access until a RawImage is found, because a
				// failed search leaves the field null.
				if (_itemIconRawImage == null)
				{
					GameObject obj = this.FindDeep("Icon", true);
					if (obj != null)
					{
						_itemIconRawImage = obj.GetComponent<RawImage>();
					}
				}

				return _itemIconRawImage;
			}
		}

		private GameObject _dropNum = null;
		private GameObject dropNum
		{
			get
			{
				if (_dropNum == null)
				{
					_dropNum = this.FindDeep("DropNum", true);
				}

				return _dropNum;
			}
		}

		private Button _button = null;
		private Button button
		{
			get
			{
				if (_button == null)
				{
					_button = GetComponent<Button>();
				}

				return _button;
			}
		}

		private IDisposable _loadSub = null;

		// アイテムアイコン初期化
		public void Initialize(ItemMasterVO itemMasterVO, Action<ItemMasterVO> onClick = null)
		{
			this.SetItemIcon(itemMasterVO);
			if (null != button && null != onClick)
			{
				// Clearing first keeps repeated Initialize calls from stacking handlers, so a
				// click fires only the latest callback.
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => {
					onClick(itemMasterVO);
				});
			}
		}

		public void Initialize(DropItem dropItem, Action<ItemMasterVO> onClick = null)
		{
			this.SetItemIcon(dropItem.master);
			if (null != button && null != onClick)
			{
				button.onClick.RemoveAllListeners();
				button.onClick.AddListener(() => {
					onClick(dropItem.master);
				});
			}

			this.SetDropNum();
			if (dropNum != null)
			{
				//drop_ratioはx.xx%表記そのままの値
				int value = dropItem.drop_ratio / 10; //xx
				// Values 91 to 99 become 90 and 1 to 9 become 10. Other values round to the
				// nearest ten: drop_ratio 345 gives 34, then 30, shown as "~30%".
				if (value > 90 && value < 100)
				{
					value = 90;
				}
				else if (value != 0 && value < 10)
				{
					value = 10;
				}
				else
				{
					value = (int)(Mathf.RoundToInt((float)value / 10f) * 10);
				}
				Text text = dropNum.FindDeep("Text", false).GetComponent<Text>();
				text.text = "~" + value.ToString() + "%";
				// Widens the label to its text width plus 5, keeping its height.
				text.gameObject.GetRectTransform().sizeDelta = new Vector2(text.preferredWidth + 5f, text.gameObject.GetRectTransform().sizeDelta.y);
			}
		}

		public void SetDropNum()
		{
			if (dropNum != null)
			{
				dropNum.SetActive(DispDropItemNum.Instance.is_disp);
			}
		}

		public void SetItemIcon(ItemMasterVO itemMasterVO)
		{
            this.DisposeLoadSubscription();
            string path = itemMasterVO.asset_bundle_icon_path;
            // Kind 1 takes its path from the key ring master entry for kind_code instead of the
            // item's own icon path.
            if (itemMasterVO.kind == 1)
            {
                path = App.core.keyRingMasterDic[itemMasterVO.kind_code].asset_bundle_keyring_path;
            }

            if (itemIconRawImage != null)
            {
                // The image stays hidden until the texture arrives, so the previous icon is not
                // shown meanwhile.
                itemIconRawImage.enabled = false;
                this._loadSub = SceneLoader.Instance.LoadAssetBundleAsync(path, (UnityEngine.Object asset) => {
                    itemIconRawImage.enabled = true;
                    itemIconRawImage.texture = (Texture2D)asset;
                    this.DisposeLoadSubscription();
                });
            }
        }

        private void DisposeLoadSubscription()
        {
            if (this._loadSub != null)
            {
                this._loadSub.Dispose();
                this._loadSub = null;
            }
        }
	}
}
