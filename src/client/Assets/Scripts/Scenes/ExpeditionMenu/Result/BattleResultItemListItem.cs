/*
 * Shows one reward item in a result list: Initialize picks the icon for the item's kind and
 * prepares the hidden count text, then ItemPop animates it in. Awake shrinks the icon and frame to
 * zero scale, so nothing shows until ItemPop runs.
 */
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.ExpeditionMenu.Result
{
    public class BattleResultItemListItem : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _iconParentRT;
        [SerializeField]
        private RectTransform _frameRt;
        [SerializeField]
        private ItemIcon _itemIcon;
        [SerializeField]
        private KatagamiIcon _katagamiIcon;
        [SerializeField]
        private Text _getNumText;
        public ItemVO _itemVO;

        private void Awake()
        {
            this._iconParentRT.localScale = Vector3.zero;
            this._frameRt.localScale = Vector3.zero;
        }

        public void Initialize(ItemVO itemVO)
        {
            this._itemVO = itemVO;
            // Kind 120 uses the katagami icon; every other kind uses the item icon.
            switch (itemVO.master.kind)
            {
                case 120:
                    this._katagamiIcon.Initialize(itemVO.master);
                    this._katagamiIcon.gameObject.SetActive(true);
                    break;
                default:
                    this._itemIcon.Initialize(itemVO.master, null);
                    this._itemIcon.gameObject.SetActive(true);
                    break;
            }
            // The count text stays hidden until the pop animation finishes.
            this._getNumText.gameObject.SetActive(false);
            this._getNumText.text = itemVO.num.ToString();
        }

        public GoTween ItemPop()
        {
            // The icon grows over 0.25s, then the frame over 0.1s, then the count appears; the
            // returned tween covers only the first stage.
            return (GoTween)this._iconParentRT.scaleTo(0.25f, new Vector3(1f, 1f, 1f), GoEaseType.Linear).setOnCompleteHandler((t =>
            {
                GoTween goTween = (GoTween)this._frameRt.scaleTo(0.1f, new Vector3(1f, 1f, 1f), GoEaseType.Linear).setOnCompleteHandler((f => this._getNumText.gameObject.SetActive(true)));
            }));
        }
    }
}
