/*
 * Base cell for a table view, typed by its item data, that exposes the size and edge positions of
 * its RectTransform in anchored coordinates. Height and Width edit one component of sizeDelta. The
 * edge properties add or remove the offset of a local corner from the pivot, so a cell can be
 * placed by its top, bottom, left or right edge whatever its pivot. UpdateContent and Dispose are
 * empty hooks for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI {
    public class TableViewCell<T> : ViewController
    {
    	public int DataIndex { get; set; }

        public float Height {
            // sizeDelta matches the drawn size only when the anchors coincide; otherwise it is the
            // difference from the anchor rect.
            get { return CachedRectTransform.sizeDelta.y; }
            set {
                var size = CachedRectTransform.sizeDelta;
                size.y = value;
                CachedRectTransform.sizeDelta = size;
            }
        }

        public float Width {
            get { return CachedRectTransform.sizeDelta.x; }
            set {
                var size = CachedRectTransform.sizeDelta;
                size.x = value;
                CachedRectTransform.sizeDelta = size;
            }
        }

        public Vector2 Top {
            get {
                // GetLocalCorners fills bottom-left, top-left, top-right and bottom-right, so
                // index 1 gives the top edge relative to the pivot. With height 100 and pivot y
                // 0.5 that is 50, so anchoredPosition (0,-200) yields Top (0,-150).
                var corners = new Vector3[4];
                CachedRectTransform.GetLocalCorners(corners);
                return CachedRectTransform.anchoredPosition +
                       new Vector2(0, corners[1].y);
            }
            set {
                var corners = new Vector3[4];
                CachedRectTransform.GetLocalCorners(corners);

                // Moves the pivot so the top edge lands on value.y; x is taken from value
                // unchanged.
                CachedRectTransform.anchoredPosition = value -
                       new Vector2(0, corners[1].y);
            }
        }

        public Vector2 Left {
            get {
                var corners = new Vector3[4];
                CachedRectTransform.GetLocalCorners(corners);
                // Left and Right keep anchoredPosition.y and shift only x; index 0 is the
                // bottom-left corner and index 3 the bottom-right.
                return CachedRectTransform.anchoredPosition +
                       new Vector2(corners[0].x, 0);
            }
            set {
                var corners = new Vector3[4];
                CachedRectTransform.GetLocalCorners(corners);

                CachedRectTransform.anchoredPosition = value -
                       new Vector2(corners[0].x, 0);
            }
        }

        public Vector2 Bottom {
            get {
                var corners = new Vector3[4];
                CachedRectTransform.GetLocalCorners(corners);
                return CachedRectTransform.anchoredPosition +
                       new Vector2(0, corners[3].y);
            }
            set {
                var corners = new Vector3[4];
                CachedRectTransform.GetLocalCorners(corners);

                CachedRectTransform.anchoredPosition = value -
                       new Vector2(0, corners[3].y);
            }
        }

        public Vector2 Right {
            get {
                var corners = new Vector3[4];
                CachedRectTransform.GetLocalCorners(corners);
                return CachedRectTransform.anchoredPosition +
                       new Vector2(corners[3].x, 0);
            }
            set {
                var corners = new Vector3[4];
                CachedRectTransform.GetLocalCorners(corners);

                CachedRectTransform.anchoredPosition = value -
                       new Vector2(corners[3].x, 0);
            }
        }

        public virtual void UpdateContent (T itemData)
        {

        }

        public virtual void Dispose()
        {
            
        }
    }
}
