/*
 * A window with only a cancel action, which closes it with an animation, and a Dispose that also
 * destroys its GameObject.
 */
using Jalriren.SceneController;
using UnityEngine;

namespace Scenes.Shared
{
    public class SCTLWindow : WindowBase
    {
        public void OnClickCancelButton()
        {
            this.AnimationClose();
        }

        protected override void Dispose()
		{
			base.Dispose();
            Destroy(this.gameObject);
		}
    }
}
