/*
 * Fills one drop-list row with an item icon, the given materials for the icon image and the text,
 * and a drop-chance label whose box is widened to fit.
 */
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Matching {
	public class DropListItem : MonoBehaviour{
		[SerializeField] private GameObject _itemIconGO = default(GameObject);
		[SerializeField] private Text _itemRatio = default(Text);

		public void Initialize(DropItem dropItem, Material material, Material textMaterial = null){
			_itemIconGO.GetComponent<ItemIcon>().Initialize(dropItem.master, null);
			_itemIconGO.FindDeep("Icon", false).GetComponent<RawImage>().material = material;
			// drop_ratio is divided by 10 for the label, e.g. 250 shows ~25%.
			_itemRatio.text = "~" + (dropItem.drop_ratio / 10) + "%";
			_itemRatio.gameObject.GetRectTransform().sizeDelta = new Vector2(_itemRatio.preferredWidth + 5f, _itemRatio.gameObject.GetRectTransform().sizeDelta.y);
			_itemRatio.material = textMaterial;
		}
	}
}
