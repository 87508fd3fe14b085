/*
 * Adds a Mask component when the object wakes; SetMask then puts the serialized texture on this
 * object's mesh material and applies the mask to the child objects.
 */
using UnityEngine;
using ToJ;

public class SetAlphaMask : MonoBehaviour {
    private Mask _mask;

    [SerializeField]
    private Texture _maskImage;

    private void Awake() {
        this.gameObject.AddComponent<Mask>();
        _mask = this.gameObject.GetComponent<Mask>();
    }

    /// <summary>
    /// 適用したいMeshRendererをもったオブジェクトに
    /// アタッチして実行する
    /// </summary>
    public void SetMask() {
        // Reading .material gives this renderer its own material instance, so the shared material
        // asset is left unchanged.
        this.gameObject.GetComponent<MeshRenderer>().material.mainTexture = _maskImage;
        this._mask.ApplyMaskToChildren();
    }
}
