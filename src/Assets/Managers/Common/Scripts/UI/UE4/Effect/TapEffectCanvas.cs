using UnityEngine;

/// <summary>
/// タップエフェクト用キャンバス
/// </summary>
public class TapEffectCanvas : MonoBehaviour {
    [SerializeField]
    private GameObject canvasEffectPrefab;

    private bool _enableEffect = true;
    public bool enableEffect {
        set {
            _enableEffect = value;
        }
    }

    void Update () {
        if(!_enableEffect)
            return;

        if (Input.touchCount > 0) {
            if (Input.GetTouch (0).phase == TouchPhase.Began) {
                var screenPos = new Vector2 (Input.mousePosition.x, Input.mousePosition.y);

                Vector2 localPos;
                // The conversion uses Camera.main and returns true when the screen point maps onto
                // the canvas plane. Only then is an effect spawned.
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle ((transform as RectTransform), screenPos, Camera.main, out localPos)) {
                    var go = Instantiate (canvasEffectPrefab);

                    var rectTransform = go.transform as RectTransform;

                    rectTransform.SetParent (transform, false);
                    rectTransform.localPosition = localPos;

                    // Passing a one-second delay lets the effect play before it is removed, with
                    // no further tracking needed.
                    Destroy (rectTransform.gameObject, 1f);
                }
            }
        }
    }
}
