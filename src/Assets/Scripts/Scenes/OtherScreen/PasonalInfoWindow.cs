using System;
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class PasonalInfoWindow : WindowBase
    {
        public void OnClickCloseButton()
        {
            AnimationClose();
        }

        /// <summary>
        /// The window was instantiated when opened, so teardown destroys its GameObject.
        /// </summary>
        protected override void Dispose()
        {
            base.Dispose();
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
