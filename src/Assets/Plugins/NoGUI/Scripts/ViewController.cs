/*
 * Base view component that hands out its RectTransform, fetched once and cached. It also has a
 * virtual Title that by default reads as empty and ignores writes, for subclasses to override.
 */
using UnityEngine;

namespace Jalriren.UI
{
    /// <summary>
    /// View.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ViewController : MonoBehaviour
    {
        private RectTransform cachedRectTransform;

        public RectTransform CachedRectTransform
        {
            get
            {
                // RequireComponent guarantees a RectTransform, so this lookup finds one.
                if (cachedRectTransform == null)
                {
                    cachedRectTransform = GetComponent<RectTransform>();
                }
                return cachedRectTransform;
            }
        }

        public virtual string Title
        {
            get { return string.Empty; }
            set { }
        }
    }
}
