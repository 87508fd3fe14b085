/*
 * Fills one gacha list entry from a GachaMasterVO. A positive remaining_days value selects the
 * limited-time look with a day countdown; otherwise the normal background is shown. currency_kind
 * picks which currency icon appears, and the button forwards clicks to the caller.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Scenes.Gacha{
    /// <summary>
    /// 購入方法で買えるガチャプレハブ
    /// </summary>
    public class GachaListItem : MonoBehaviour
    {
        [SerializeField]
        GameObject _normalBg;
        [SerializeField]
        GameObject _limitedBg;
        [SerializeField]
        Text _nameText;
        [SerializeField]
        Text _timeText;

        [SerializeField]
        GameObject _timeGO;
        [SerializeField]
        GameObject _limitedLabelGO;
        [SerializeField]
        GameObject _monIconGO;
        [SerializeField]
        GameObject _powerIconGO;
        [SerializeField]
        GameObject _soulIconGO;
        [SerializeField]
        Button _button;

        public void Initialize(Jalriren.VO.GachaMasterVO master,System.Action onClick)
        {
            _nameText.GetComponent<Text>().text = master.name;
            // This code only activates objects and never deactivates them, so the prefab must
            // start with both backgrounds, the timer and the label inactive. A value of 0 or below
            // counts as unlimited; 5 shows the limited background and 残り5日.
            if(master.remaining_days <= 0)
            {
                _normalBg.SetActive(true);
            }else
            {
                _limitedBg.SetActive(true);
                _timeGO.SetActive(true);
                _limitedLabelGO.SetActive(true);
                _timeText.text = "残り" + master.remaining_days + "日";
            }

            // Kinds 1, 2 and 3 each show exactly one icon; any other value shows none.
            _monIconGO.SetActive(master.currency_kind == 1);
            _powerIconGO.SetActive(master.currency_kind == 2);
            _soulIconGO.SetActive(master.currency_kind == 3);

            // Each call adds another listener, so Initialize is meant to run once per instance.
            _button.onClick.AddListener(() =>
            {
                onClick();
            });

        }

    }
}
