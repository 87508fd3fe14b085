/*
 * Shows the katagami animation for a given count, hands it the shared flash object, and runs a
 * coroutine that calls blastCallback partway through the flash particles and callback once they
 * stop. The flash object is activated by EvolveKatagamiAnimation, and the coroutine waits for that
 * first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Jalriren.SceneController
{
public class EvolveKatagamiController : MonoBehaviour 
{
	[SerializeField]
	List<GameObject> _animationList;
	[SerializeField]
	GameObject _flashAnimation;

	Action _blastCallback;
	Action _callback;

	public void Init(int katagamiNum, Action blastCallback = null,  Action callback = null)
	{
		_callback = callback;
		_blastCallback = blastCallback;

		// katagamiNum is 1-based: a value of 3 activates _animationList[2].
		_animationList[katagamiNum - 1].SetActive(true);
		_animationList[katagamiNum - 1].GetComponent<EvolveKatagamiAnimation>().SetFlashAnimation(_flashAnimation);
		StartCoroutine("WaitFlashAnimation");
	}

	/// <summary>
	/// 閃光アニメーションの終了をまつ
	/// </summary>
	IEnumerator WaitFlashAnimation()
	{
		//	でかい光が出るまで
		yield return new WaitWhile(() =>
		{
			return !_flashAnimation.activeSelf;
		});

		yield return new WaitForSeconds(0.2f);

		//  本体のAnimation
		ParticleSystem particleSystem = _flashAnimation.FindDeep("glitter1 (1)").GetComponent<ParticleSystem>();

		//  パーティクル開始まで待つ
		yield return new WaitWhile(() =>
		{
			return !particleSystem.isPlaying;
		});

		//  光量増えるまで
		yield return new WaitWhile(() =>
		{
			// ParticleSystem.time counts seconds into the current playback, so the blast fires
			// about 0.3 s after the particles start.
			return particleSystem.time < 0.3f;
		});

		//  画面を光量でいっぱいにさせる
		if (_blastCallback != null)
		{
			_blastCallback();
		}

		//  パーティクル終了まで待つ
		yield return new WaitWhile(() =>
		{
			return particleSystem.isPlaying;
		});

		if (_callback != null)
		{
			_callback();
		}
	}
}
}
