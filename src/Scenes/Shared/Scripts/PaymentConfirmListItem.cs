/*
 * Row in a purchase confirmation list: Initialize shows an item icon with name × count, and
 * SetPowerText shows a stone count, marked as bonus when isOmake is set. Both write the same text,
 * so the last call wins.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.SceneController;
using Jalriren.Core;
using Jalriren.VO;
using Scenes.Shared;

namespace Scenes.Shared
{
    public class PaymentConfirmListItem : MonoBehaviour
    {
        [SerializeField]
        private ItemIcon _itemIcon;
        [SerializeField]
        private Text _numText;

        public void Initialize(ItemVO itemVO)
        {
            _itemIcon.SetItemIcon(itemVO.master);
            _numText.text = itemVO.master.name + "×" + itemVO.num.ToString();
        }

        public void SetPowerText(int num, bool isOmake)
        {
            if (isOmake)
                _numText.text = "神霊石(おまけ)×" + num.ToString();
            else
                _numText.text = "神霊石×" + num.ToString();
        }
    }
}
