/*
 * Sets raycast to false on the shared CanvasModal instance, so the blank modal stops catching
 * taps.
 */
using Scenes.Shared;

namespace Jalriren.Battle
{
    /// <summary>
    /// タップを遮る透明なモーダル(CanvasModal)
    /// </summary>
    public static class UiComBlankModal
    {
        public static void Hide()
        {
            CanvasModal.Instance.raycast = false;
        }
    }
}
