/*
 * Shows queued one-line messages one at a time: each stays fully opaque for showSec, fades out
 * over fadeSec, is hidden, and its callback runs before the next message starts. _sec doubles as
 * the busy flag and is negative while idle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Jalriren.UI.Com
{
	/// <summary>
	/// 一言メッセージを出して、煙のように消していく。重なったメッセージは順番に出す
	/// </summary>
	public class SmokeText : MonoBehaviour {

		public Text text;							// メッセージを出すテキスト
		public float showSec = 2.0f;				// 消え始めるまでの秒数
		public float fadeSec = 0.5f;				// 消えきるまでの秒数

		private readonly List<KeyValuePair<string, Action>> _messages = new List<KeyValuePair<string, Action>>();
		private Action _onFinish;
		private float _sec = -1.0f;					// 表示中の経過秒数 表示していなければ負

		/// <summary>
		/// メッセージを出す。a_interrupt なら今のメッセージを打ち切ってすぐに出す
		/// </summary>
		public void Show(string a_message, Action a_onFinish, bool a_interrupt = false) {
			var message = new KeyValuePair<string, Action>(a_message, a_onFinish);
			if (a_interrupt) {
				// An interrupting message goes to the front of the queue, and Finish ends the
				// current one and runs its callback, so the check below shows the new message at
				// once.
				_messages.Insert(0, message);
				Finish();
			} else {
				_messages.Add(message);
			}
			if (_sec < 0) {
				ShowNext();
			}
		}

		void Update () {
			if (_sec < 0) {
				return;
			}
			_sec += Time.deltaTime;
			// With showSec 2 and fadeSec 0.5, at 2.25 s alpha is 1 - 0.25 / 0.5 = 0.5; Clamp01
			// keeps it from going below zero on the last frame.
			float alpha = _sec <= showSec ? 1.0f : 1.0f - (_sec - showSec) / fadeSec;
			text.color = new Color(text.color.r, text.color.g, text.color.b, Mathf.Clamp01(alpha));
			if (_sec >= showSec + fadeSec) {
				Finish();
				ShowNext();
			}
		}

		void ShowNext() {
			if (_messages.Count == 0) {
				return;
			}
			text.text = _messages[0].Key;
			_onFinish = _messages[0].Value;
			_messages.RemoveAt(0);
			text.gameObject.SetActive(true);
			text.color = new Color(text.color.r, text.color.g, text.color.b, 1.0f);
			_sec = 0.0f;
		}

		// 表示中のメッセージを消して、終わりを知らせる
		void Finish() {
			if (_sec < 0) {
				return;
			}
			_sec = -1.0f;
			text.gameObject.SetActive(false);
			Action onFinish = _onFinish;
			// The field is cleared and _sec made negative before the callback runs, so the
			// callback sees the text as idle and may call Show.
			_onFinish = null;
			if (onFinish != null) {
				onFinish();
			}
		}
	}
}
