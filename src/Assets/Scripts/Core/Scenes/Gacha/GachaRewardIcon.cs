/*
 * Shows one gacha reward icon, holds it for two seconds, fades it out over one second, then runs
 * the caller's callback and destroys itself. Both Initialize methods store the callback, activate
 * one icon and start the tween, and SkipTween ends the same way at once. The callback must be
 * non-null, and a CanvasGroup must sit on the same object because its alpha is what gets tweened.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using Jalriren.Core;
using Scenes.Shared;
using UniRx;
using UnityEngine.EventSystems;

namespace Scenes.Gacha
{
	public class GachaRewardIcon : MonoBehaviour
	{
		[SerializeField]
		private ItemIcon _itemIcon;
		[SerializeField]
		private KatagamiIcon _katagamiIcon;
		[SerializeField]
		private KeyRingIcon _keyRingIcon;
		
		private GoTweenChain _chain;
		private Action _callback = null;

		public void InitializeItemReward(ItemVO itemVO, Action callback)
		{
			_callback = callback;

			if (itemVO.master.kind == 120)
			{
				_katagamiIcon.gameObject.SetActive(true);
				_katagamiIcon.Initialize(itemVO.master);
			}
			else if (itemVO.master.kind == 7)
			{
				_itemIcon.gameObject.SetActive(true);
				_itemIcon.Initialize(itemVO.master);
				(_itemIcon.transform as RectTransform).sizeDelta = GardenObjectVO.GetIconSize(itemVO.master.image_name) * 0.5f;
			}
			else
			{
				_itemIcon.gameObject.SetActive(true);
				_itemIcon.Initialize(itemVO.master);
			}

			PlayTween();
		}

		public void InitializeKeyRingReward(KeyRingVO keyRingVO, Action callback)
		{
			_callback = callback;

			_keyRingIcon.gameObject.SetActive(true);
			_keyRingIcon.Initialize(keyRingVO, true);
			
			PlayTween();
		}

		private void PlayTween()
		{
			GoTweenConfig config = new GoTweenConfig();

			config.addTweenProperty(new FloatTweenProperty("alpha", 0, false))
				.setEaseType(GoEaseType.CubicIn);

			_chain = new GoTweenChain();
			_chain.appendDelay(2.0f)
				.append(new GoTween(this.GetComponent<CanvasGroup>(), 1, config));

			// Completion ends the same way as SkipTween: the callback runs first, then the chain
			// and this object are destroyed.
			_chain.setOnCompleteHandler(t =>
			{
				_callback();
				Dispose();
			});

			_chain.play();
		}

		public void SkipTween()
		{
			_callback();
			Dispose();
		}

		public void Dispose()
		{
			_chain.destroy();
			Destroy(gameObject);
		}
	}
}
