/*
 * Shows a raid boss description text set by Initialize; the close button animates the window shut,
 * and Dispose then destroys its GameObject.
 */
using System;
using Jalriren.SceneController;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Matching {
public class RaidBossDescriptionWindow : WindowBase {

    [SerializeField]
    private Text _descriptionText;

    public void Initialize(string descriptionText) {
        this._descriptionText.text = descriptionText;
    }

    public void OnClickCloseButton() {
        AnimationClose (null);
    }

    protected override void Dispose () {
        base.Dispose ();
        UnityEngine.Object.Destroy (gameObject);
    }
}
}
