/*
 * The close button starts AnimationClose. Dispose runs the stored callback once after the base
 * disposal, clearing it, and then destroys the window.
 */
using Jalriren.SceneController;

namespace Scenes.WorldMap
{
	/// <summary>
	/// 宝箱獲得ウィンドウ。閉じると callback (宝箱を塔マップに置く)
	/// </summary>
	public class ChestDropWindow : WindowBase
	{
		private System.Action _callback = null;

		public void Initialize(System.Action callback)
		{
			_callback = callback;
		}

		public void OnClickCloseButton()
		{
			AnimationClose();
		}

		protected override void Dispose()
		{
			base.Dispose();
			if (_callback != null)
			{
				_callback();
				_callback = null;
			}
			Destroy(gameObject);
		}
	}
}
