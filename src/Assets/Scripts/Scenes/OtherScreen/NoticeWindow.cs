/*
 * Modal notice window that closes through Close without the animation; Dispose runs the base
 * cleanup and then destroys the GameObject.
 */
using System;
using Jalriren.SceneController;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
    public class NoticeWindow : WindowBase
    {
        public void OnClickCloseButton()
        {
            Close();
        }

        protected override void Dispose()
        {
            base.Dispose();
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
