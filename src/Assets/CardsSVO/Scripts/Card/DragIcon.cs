/*
 * Makes a UI icon follow the mouse after it is pressed. OnPointerDown sets the attached flag, and
 * Update then moves the icon with the pointer on each frame while the left button is held. On the
 * first frame of a press it fires the start callback and plays a scale pulse once; on release it
 * fires the end callback and detaches. Drag positions are offsets from an anchor captured by
 * SetUIPosFromScreenPos. ShrinkAndDestroy scales the icon to zero and then destroys its
 * GameObject. Subclasses can hook the press and replace the pulse animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace Jalriren.UI
{
	public class DragIcon :  MonoBehaviour, IPointerDownHandler
	{
		/// <summary>
		/// Pointer position in parent-local space and the panel's local position, both captured as
		/// an anchor; ConvertScreenToUIPosition moves the panel by how far the pointer has moved
		/// from the first, added to the second.
		/// </summary>
		Vector2 _originalLocalPointerPosition;
		Vector3 _originalPanelLocalPosition;
		RectTransform _parentRectTransform;
		RectTransform _rectTransform;

		Action _onEndDragCallBack = null;
		Action _onStartDragCallBack = null;

		GoTweenChain _chain;

		bool _attached = false;
		public bool attached{get{ return _attached;	}}

		bool _uiFlg;

		/// <summary>
		/// Keeps the start callback and pulse to once per press; it is cleared again on release.
		/// </summary>
		bool _onStartFuncCalled = false;

		RectTransform parentRectTransform
		{
			get{ 
				if (_parentRectTransform == null)
					_parentRectTransform = transform.parent as RectTransform;
				return _parentRectTransform;
			}
		}

		RectTransform rectTransform
		{
			get{ 
				if(_rectTransform == null)
					_rectTransform = transform as RectTransform;
				return _rectTransform;
			}
		}

		GoTweenChain chain
		{
			get{ 
				// Built lazily. The default pulse is four 0.1 s steps to scales 1.3, 1, 1.1 and 1,
				// lasting 0.4 s in all; the completion handler destroys the chain and clears the
				// field so the next access builds a fresh one.
				if (_chain == null) 
				{
					var customizeChain = CustomizeChain ();
					if (customizeChain == null) {
						_chain = new GoTweenChain ();
						_chain.append (transform.scaleTo (0.1f, 1.3f, GoEaseType.Linear));
						_chain.append (transform.scaleTo (0.1f, 1f, GoEaseType.Linear ));
						_chain.append (transform.scaleTo (0.1f, 1.1f, GoEaseType.Linear ));
						_chain.append (transform.scaleTo (0.1f, 1f, GoEaseType.Linear ));
					} 
					else 
					{
						_chain = customizeChain;
					}

					_chain.setOnCompleteHandler(tween =>
					{
						_chain.destroy();
						_chain = null;
					});
				}
				return _chain;
			}
		}

		/// <summary>
		/// With attached true, the icon follows the pointer on the next Update without any
		/// pointer-down event; uiFlg false makes it use raw screen coordinates instead of the
		/// parent-local conversion.
		/// </summary>
		public void Initialize(Action onStartDragCallBack, Action onEndDragCallBack, bool attached, bool uiFlg = true)
		{
			_onEndDragCallBack = onEndDragCallBack;
			_onStartDragCallBack = onStartDragCallBack;
			_attached = attached;
			_uiFlg = uiFlg;
		}

		// クリックしてる間はアイテム追従処理
		// クリック終了でドラッグ終了処理
		void Update()
		{
			if (!_attached) {
				return;
			}

			if (Input.GetMouseButton (0)) {
				if (_uiFlg) {
					ConvertScreenToUIPosition (new Vector2 (Input.mousePosition.x, Input.mousePosition.y));
				} else {
					// Assigns screen pixel coordinates directly as the world position, with no
					// camera conversion.
					transform.position = Input.mousePosition;
				}
				if (!_onStartFuncCalled) {
					_onStartFuncCalled = true;
					if (_onStartDragCallBack != null) {
						_onStartDragCallBack ();
					}
					chain.play ();
				}
			} else 
			{
				// Runs on the first Update after the button is up, so the end callback fires once
				// and a new press is needed to attach again.
				if (_onEndDragCallBack != null) 
				{
					_onEndDragCallBack ();
				}

				_attached = false;
				_onStartFuncCalled = false;
			}
		}

		// スクリーン上の任意の座標からオフセットを算出
		public void SetUIPosFromScreenPos(Vector2 screenPos)
		{
			// Order matters: the move uses the old anchor, then the anchor is replaced. On a fresh
			// icon both anchors are zero, so a pointer at local (50,20) places the icon at (50,20)
			// and that pair becomes the new anchor.
			ConvertScreenToUIPosition (screenPos);
			_originalPanelLocalPosition = rectTransform.localPosition;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, screenPos, Camera.main, out _originalLocalPointerPosition);
		}

		public void ShrinkAndDestroy()
		{
			(transform as RectTransform).pivot = new Vector2 (0.5f, 0.5f);
			if (_chain != null)
			{
				_chain.complete();
				_chain.destroy();
				_chain = null;
			}

			transform.scaleTo(0.1f, 0f, GoEaseType.Linear)
				.setOnCompleteHandler(tween2 => {
					Dispose ();
				});
		}

		// スクリーン座標系からUI座標系に変換
		public void ConvertScreenToUIPosition(Vector2 screenPosition)
		{
			Vector2 currentLocalPointerPosition;
			// The icon stays put when the point can't be mapped onto the parent's plane through
			// Camera.main.
			if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, screenPosition, Camera.main, out currentLocalPointerPosition))
			{
				//現在のマウスの位置とパネルをドラッグした時の
				//位置のズレ
				Vector3 pointerDelta = currentLocalPointerPosition - _originalLocalPointerPosition;
				//マウスの位置とUIの位置のズレをUIの移動に足しているだけ！
				rectTransform.localPosition = _originalPanelLocalPosition + pointerDelta;
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			OnPointerDownInternal();
			_attached = true;
		}

		private void Dispose()
		{
			if (_chain != null)
			{
				_chain.destroy();
				_chain = null;
			}

			Destroy (gameObject);
		}

		protected virtual void OnPointerDownInternal()
		{
		}

		protected virtual GoTweenChain CustomizeChain()
		{
			return null;
		}
	}
}
