/*
 * One row of the present box. It shows an icon and text for a present, sends a receive request
 * when its button is pressed, and then runs the parent's callback and removes itself. The
 * CanvasGroup is fetched lazily and used by the collapse animation.
 */
using Jalriren.Core;
using Scenes.UnitMenu.UnitsList;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class PresentListItem : MonoBehaviour
    {
        [SerializeField] Scenes.Shared.ItemIcon _itemIcon;
        [SerializeField] Scenes.Shared.KeyRingIcon _keyRingIcon;
        [SerializeField] Scenes.Shared.KatagamiIcon _katagamiIcon;
        [SerializeField] Scenes.Shared.GardenObjectIcon _gardenObjectIcon;
        [SerializeField] GameObject _textGroupGO;
        [SerializeField] Button _receiveButton;
        [SerializeField] Text _receiveTime;

        CanvasGroup _canvasGroup;
		/// <summary>
		/// The CanvasGroup is looked up once on first use and then cached.
		/// </summary>
		CanvasGroup canvasGroup
		{
			get
			{
				if (_canvasGroup == null)
				{
					_canvasGroup = GetComponent<CanvasGroup>();
				}
				return _canvasGroup;
			}
		}

        public void Initialize(Jalriren.VO.PresentVO vo, int pickedNpcCode, System.Action<List<Jalriren.VO.PresentVO>> callback)
        {
            SetIconTexture(vo.itemVO);
            // Example: an item named "Gem" with attach_num 5 shows as "Gem×5".
            _textGroupGO.FindDeep("Text").GetComponent<Text>().text = vo.itemVO.master.name + "×" + vo.attach_num;
            _textGroupGO.FindDeep("Body").GetComponent<Text>().text = vo.subject;
            _receiveTime.text = vo.time_limit_words;

			// The listener is added and never removed, so calling Initialize twice on one row
			// would send two requests per press.
			_receiveButton.onClick.AddListener(delegate ()
                {
                    App.proxy.presentBoxProxy.ReceivePresent (vo , delegate () {
						// The callback, the voice and the close all wait until both the server
						// receive and the voice load finish.
						Jalriren.VO.VoiceMasterVO.LoadVoice(17, 0, pickedNpcCode, (voice) =>
						{
	                        callback (new List<Jalriren.VO.PresentVO>(){vo});
	                        Jalriren.Core.SoundManager.Instance.PlayVoice (voice.voice_path);
	                        AnimationClose ();
						} ,true);
                    } );
                }
            );
        }

		/// <summary>
		/// Only the icon that matches the item kind is activated. Kind 1 looks up the key ring
		/// master by kind_code, kinds 120 and 7 use their own icons, and every other kind uses the
		/// generic item icon.
		/// </summary>
		void SetIconTexture(Jalriren.VO.ItemVO item)
		{
			switch (item.master.kind)
			{
				case 1:
					_keyRingIcon.gameObject.SetActive(true);
					_keyRingIcon.Initialize(App.core.keyRingMasterDic[item.master.kind_code]);

					break;
				case 120:
					_katagamiIcon.gameObject.SetActive(true);
					_katagamiIcon.Initialize(item.master);

					break;
				case 7:
					_gardenObjectIcon.gameObject.SetActive(true);
					_gardenObjectIcon.Initialize(item.master);

					break;
				default:
					_itemIcon.gameObject.SetActive(true);
					_itemIcon.SetItemIcon(item.master);
					break;
			}
		}
        // アニメーションしてから自身を消す
        public void AnimationClose()
        {
            // Three 0.3 second CubicOut tweens run together. The layout height shrinks to 0 so the
            // rows below move up, the "Bg" child flattens on Y and the alpha fades to 0.
            GoEaseType setting = GoEaseType.CubicOut;
            float duration = 0.3f;
            LayoutElement element = this.GetComponent<LayoutElement>();
            GoTweenConfig sizeConfig = new GoTweenConfig().setEaseType(setting).floatProp("preferredHeight", 0f);
            RectTransform rect = this.FindDeep("Bg").transform as RectTransform;
            GoTweenConfig scaleConfig = new GoTweenConfig().setEaseType(setting).vector3Prop("localScale", new Vector3(1, 0, 1));
            GoTweenConfig fadeConfig = new GoTweenConfig().setEaseType(setting).floatProp("alpha", 0f);
            GoTween t = Go.to(element, duration, sizeConfig);
            Go.to(rect, duration, scaleConfig);
            Go.to(canvasGroup, duration, fadeConfig);
            // Only the height tween has a completion handler, and that handler destroys the row.
            t.setOnCompleteHandler(tween =>
            {
                Destroy(this.gameObject);
            });
        }
    }
}
