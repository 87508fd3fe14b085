/*
 * Moves this RectTransform with the mouse. Awake adds a UniRx begin-drag trigger that calls
 * StartDrag, plus a drag trigger, because the EventSystem sends begin-drag only to objects that
 * have a drag handler. StartDrag records the start position, notifies listeners, then subscribes
 * to mouse movement and to the first frame the left button is up, which ends the drag. Cancel puts
 * the rect back at its recorded start, and both paths clear all drag state through LocalDispose.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalriren.UI {
    /// <summary>
    /// ドラッグ挙動を持ったコンポーネント
    /// 使用時にこのコンポーネントとドラッグ挙動の開始点となる Image が必要
    /// </summary>
    [DisallowMultipleComponent]
    public class Draggable :MonoBehaviour {
        /// <summary>
        /// Grab point to keep under the pointer; when unset, the rect itself is used and the offset
        /// in GetPositionFromScreenPoint is zero.
        /// </summary>
        public RectTransform _knob;

        /// <summary>
        /// Start as empty delegates so they can be invoked with no subscribers and no null check.
        /// </summary>
        Action<Vector2> _onStartDrag = delegate { };
        Action<Vector2> _onDragging = delegate { };
        Action<Vector2> _onEndDrag = delegate { };

        RectTransform _rectTransform;

        bool _dragging;
        Camera _eventCamera;
        /// <summary>
        /// Nullable so Cancel can tell whether a start position was recorded.
        /// </summary>
        Vector3? _dragStartPosition;

        IDisposable _draggingSubscription;

        IDisposable _endDragSubscription;

        RectTransform knob {
            get { return _knob ?? (_knob = rectTransform); }
        }

        RectTransform rectTransform {
            get { return _rectTransform ?? (_rectTransform = transform as RectTransform); }
        }

        /// <summary>ドラッグ中かどうかを返します。</summary>
        public bool dragging {
            get { return _dragging; }
        }

        // onStartDrag ドラッグ開始時に呼ばれる 引数にはドラッグ開始地点の座標が渡される
        public event Action<Vector2> onStartDrag {
            add {
                _onStartDrag += value;
            }
            remove {
                _onStartDrag -= value;
            }
        }

        // onDragging ドラッグ中に呼ばれる 引数には現在のドラッグ地点の座標が渡される
        public event Action<Vector2> onDragging {
            add {
                _onDragging += value;
            }
            remove {
                _onDragging -= value;
            }
        }

        // onEndDrag ドラッグ終了時に呼ばれる 引数にはドラッグ終了地点の座標が渡される
        public event Action<Vector2> onEndDrag {
            add {
                _onEndDrag += value;
            }
            remove {
                _onEndDrag -= value;
            }
        }

        void Awake() {
            var beginDragTrigger = gameObject.AddComponent<UniRx.Triggers.ObservableBeginDragTrigger>();
            beginDragTrigger.OnBeginDragAsObservable().Subscribe(eventData => {
                StartDrag(eventData.pressEventCamera);
            });

            gameObject.AddComponent<UniRx.Triggers.ObservableDragTrigger>();
        }

        // ドラッグを開始する
        public void StartDrag(Camera eventCamera) {
            // Needs the left button held and ignores a second start while a drag is running.
            if (!Input.GetMouseButton(0) || _dragging)
                return;

            _eventCamera = eventCamera;
            _dragStartPosition = rectTransform.anchoredPosition3D;
            _dragging = true;

            // Listeners run here and may call Cancel, which clears the dragging flag; the check
            // after it stops the subscriptions from being created for a cancelled drag.
            OnDragStart(Input.mousePosition);

            // ドラッグ開始処理の中でドラッグがキャンセルされていたら終了する。
            if(!dragging)
                return;

            var oldMousePosition = Vector2.zero;
            // Emits when the mouse position changes between frames, moving the rect to the new
            // pointer position.
            _draggingSubscription = this.ObserveEveryValueChanged(self => Input.mousePosition).Subscribe(_ => {
                oldMousePosition = Input.mousePosition;
                OnDragging(Input.mousePosition);
            });

            // First completes after the first frame with the button up, so the drag ends exactly
            // once.
            _endDragSubscription = this.UpdateAsObservable().Where(self => !Input.GetMouseButton(0)).First().Subscribe(_ => {
                OnDragEnd(Input.mousePosition);
            });
        }

        protected void OnDragStart(Vector2 point) {

            Debug.Log("OnDragStart");
            // Listeners are called before the rect moves, so they see its position prior to this
            // step.
            _onStartDrag(point);
            SetPositionFromScreenPoint(point);
        }

        protected void OnDragging(Vector2 point) {
            _onDragging(point);
            SetPositionFromScreenPoint(point);
        }

        protected void OnDragEnd(Vector2 point) {
            Debug.Log("OnDragFinish");
            _onEndDrag(point);
            SetPositionFromScreenPoint(point);
            // Disposes both subscriptions, including the end subscription whose callback is
            // running here.
            LocalDispose();
        }

        /// <summary>
        /// ドラッグをキャンセルする。
        /// </summary>
        public void Cancel() {
            // Restores the anchored position captured in StartDrag; without a recorded start only
            // the state is cleared.
            if (_dragStartPosition != null) {
                rectTransform.anchoredPosition3D = _dragStartPosition.Value;
            }

            LocalDispose();
        }


        private void LocalDispose() {
            _dragging = false;

            if (_draggingSubscription != null) {
                _draggingSubscription.Dispose();
                _draggingSubscription = null;
            }

            if (_endDragSubscription != null) {
                _endDragSubscription.Dispose();
                _endDragSubscription = null;
            }

            _dragStartPosition = null;
            _eventCamera = null;
        }

        /// <summary>
        /// Projects the screen point onto the parent's plane in world space through the event
        /// camera, then adds the pivot-to-knob offset so the knob lands under the pointer. With the
        /// knob 20 units right of the pivot, the offset is −20 in x and the rect is placed 20 left
        /// of the pointer. Subclasses can override the mapping.
        /// </summary>
        protected virtual Vector3 GetPositionFromScreenPoint(Vector2 screenPoint) {
            var dragPos = Vector3.zero;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rectTransform.parent as RectTransform, screenPoint, _eventCamera, out dragPos);

            var caclOffset = rectTransform.position - knob.position;
            return dragPos + caclOffset;
        }

        void SetPositionFromScreenPoint(Vector2 screenPoint) {
            rectTransform.position = GetPositionFromScreenPoint(screenPoint);
        }
    }
}
