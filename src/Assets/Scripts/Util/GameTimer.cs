/*
 * Runs a callback after a delay, once or repeatedly, as a coroutine started on App.Instance, so
 * the timer needs no MonoBehaviour of its own. Cancel stops the coroutine, and Fire stops it and
 * then invokes the callback immediately.
 */
using Jalriren.Core;
using UnityEngine;
using System;
using System.Collections;

namespace Jalriren.Util
{
	public class GameTimer
	{
		private Coroutine _coroutine;
		private Action _callback;

		public GameTimer(float seconds, Action callback, bool periodic)
		{
			_callback = callback;
			_coroutine = App.Instance.StartCoroutine(WaitAndExec(seconds, callback, periodic));
		}

		public void Cancel()
		{
			App.Instance.StopCoroutine(_coroutine);
		}

		public void Fire()
		{
			App.Instance.StopCoroutine(_coroutine);
			_callback();
		}

		private IEnumerator WaitAndExec(float seconds, Action callback, bool periodic)
		{
			var count = 0;
			// When periodic is set this loops until the coroutine is stopped. Otherwise it makes
			// exactly one pass, because count becomes 1 after the first callback.
			while ((periodic) || (!periodic && count == 0))
			{
				yield return new WaitForSeconds(seconds);
				callback();
				count++;
			}
		}
	}
}
