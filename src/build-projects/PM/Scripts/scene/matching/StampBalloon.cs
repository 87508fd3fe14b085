/*
 * Shows one received stamp as a speech balloon that destroys itself. Initialize picks the
 * background by party order, mirrors it for senders on the right, and starts a coroutine that
 * slides the balloon in and, a second later, floats it up and fades it out. The fade tweens the
 * Value of _canvasAlpha, which Awake forwards to the CanvasGroup. When the tween flow ends, the
 * tween and the GameObject are destroyed.
 */
using System;
using System.Collections;
using Jalriren;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.Shared;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Scenes.Matching
{
	public class StampBalloon : MonoBehaviour
	{
		private enum STATE
		{
			CREATED = 1,
			INFLATING,
			RELEASED
		}

		[SerializeField]
		private StampIcon _stampIcon;

		[SerializeField]
		private CanvasGroup _canvasGroup;

		[SerializeField]
		private RawImage	_bgImage;

		[SerializeField]
		private CutInOut		_cutInOut;

		private ReactiveProperty<float> _canvasAlpha = new ReactiveProperty<float>(1f);

		private void Awake()
		{
			this._canvasAlpha.Subscribe(a => 
			{
				if (_canvasGroup != null)
				{
					_canvasGroup.alpha = a;
				}
			});
		}

		public void Initialize(StampMasterVO vo,int partyOrder,bool isFromRight)
		{
			//パーティごとに背景色を変更
			if (SceneLoader.Instance.uiAssets._stampBalloon.Length > partyOrder)
			{
				this._bgImage.texture = SceneLoader.Instance.uiAssets._stampBalloon[partyOrder];
			}
			else
			{
				this._bgImage.texture = SceneLoader.Instance.uiAssets._stampBalloon[0];
			}

			this._stampIcon.Initialize(vo,null);

			// スタンプを送ったプレイヤーのパーティ列が右側なら左側になるようX軸の角度を反転させる
			if( isFromRight )
			{
				this._bgImage.transform.localScale = new Vector3( -1f, 1f, 1f );
			}

			StartCoroutine(this.StartAnimation(isFromRight));
		}

		private IEnumerator StartAnimation (bool isFromRight)
		{
			// 吹き出しをBBの右か左に起き、アンカーを揃える
			yield return new WaitForSeconds(0.01f);
			this.Cutin (isFromRight);

			yield return new WaitForSeconds(1f); //1秒待機
			this.FadeOut();
		}

		public void Cutin(bool isFromRight) 
		{
			var startPos = (transform as RectTransform).anchoredPosition;
			
			// The slide keeps the current y and moves to x 420 for right-side senders or -420
			// otherwise, over 0.25 s.
			var percentPos = isFromRight ? new Vector2(420,startPos.y) : new Vector2(-420,startPos.y);
			this._cutInOut.StartFadeIn(0.25f,percentPos,true);
		}

		public void FadeOut()
		{
			var trans = transform as RectTransform;
			var pos = (transform as RectTransform).anchoredPosition;
			var tweenFlow = new GoTweenFlow();

			GoTween moveUpTween = GoKitTweenExtensions.anchoredPositionTo(trans,2f,new Vector2(pos.x,pos.y + 200),GoEaseType.Linear, false);
			GoTween alphaTween = this.AlphaTween();

			// The balloon rises 200 units over 2 s, and the 1 s fade starts at the 1 s mark. Both
			// end together, about 3 s after Initialize.
			tweenFlow.insert(0f,moveUpTween);
			tweenFlow.insert(1f,alphaTween);
			tweenFlow.setOnCompleteHandler(t => {
				t.destroy();
				GameObject.Destroy(this.gameObject);
			});
			tweenFlow.play();
		}

		public GoTween AlphaTween()
		{
			var config = new GoTweenConfig();
			config.floatProp("Value",0,false);
			return new GoTween(this._canvasAlpha,1f,config) as GoTween;
		}
	}
}
