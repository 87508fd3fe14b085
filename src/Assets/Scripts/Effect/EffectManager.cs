/*
 * Plays one-shot animated effects parented under the scene's single EffectManager, and can destroy
 * every effect currently under it.
 */
using UnityEngine;
using System;

namespace Jalriren.Effect
{
public class EffectManager : MonoBehaviour
{
    private static EffectManager _instance;

    public static EffectManager instance {
	    get {
		    if (_instance == null) {
			    _instance = GameObject.FindObjectOfType<EffectManager>();
		    }
		    return _instance;
	    }
    }
    
    /// <summary>
    /// The prefab needs both an Animator and an EventRegister, or the method returns right after
    /// instantiating without parenting or playing it. When the register fires, the optional finish
    /// action runs first, then the effect is destroyed unless destroyOnFinish is false. The string
    /// argument is ignored.
    /// </summary>
    public static void PlayEffect(GameObject effectPrefab, Action onEffectFinishCallBack = null, bool destroyOnFinish = true) {
	    Transform effect = UnityEngine.Object.Instantiate(effectPrefab).transform;
	    Animator animator = effect.GetComponent<Animator>();
	    EventRegister register = effect.GetComponent<EventRegister>();
	    if (animator == null || register == null) return;
	    
	    effect.SetParent(instance.transform, false);
	    animator.Play(0);
	    register.callback = (string mes) => {
		    if (onEffectFinishCallBack != null) onEffectFinishCallBack();
		    if (destroyOnFinish) GameObject.Destroy(effect.gameObject);
	    };
    }

    public static void ClearAllEffects() {
	    // Destroy takes effect at the end of the frame, so the children stay enumerable throughout
	    // this loop.
	    foreach (Transform child in instance.transform) {
		    GameObject.Destroy(child.gameObject);
	    }
    }
}
}
