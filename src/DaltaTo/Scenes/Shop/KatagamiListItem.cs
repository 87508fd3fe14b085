/*
 * Renders one table cell showing the item's count and an icon built from the item's master data.
 */
using Jalriren.UI;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class KatagamiListItem : TableViewCell<ItemVO>
    {
        private static Vector3 KATAGAMI_SCALE = new Vector3(1.5f, 1.5f, 0);
        private static Vector3 KATAGAMI_POS = new Vector3(0, 10, 0);
        [SerializeField] private GameObject _katagamiIconPrefab;
        [SerializeField] private Text _katagamiNum;
        private KatagamiIcon _katagamiIcon;

        public override void UpdateContent(ItemVO itemVO)
        {
            // The icon is created only on the first update. Later updates of a reused cell just
            // reinitialize the same icon, so a cell never gains duplicate icons.
            if (_katagamiIcon == null)
            {
                var katagami = Instantiate(_katagamiIconPrefab);
                // Passing false keeps the prefab's local layout, so the offset and scale set below
                // are relative to the cell.
                katagami.transform.SetParent(transform, false);
                katagami.GetRectTransform().anchoredPosition = KATAGAMI_POS;
                katagami.GetRectTransform().localScale = KATAGAMI_SCALE;
                _katagamiIcon = katagami.GetComponent<KatagamiIcon>();
            }

            _katagamiNum.text = itemVO.num.ToString();
            _katagamiIcon.Initialize(itemVO.master);
        }
    }
}
