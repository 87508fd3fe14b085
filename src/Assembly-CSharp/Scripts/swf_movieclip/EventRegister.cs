/*
 * Relays animation events named OnMotionFinish to a callback, prefixing the label with
 * "MotionFinish:".
 */
using UnityEngine;
using System;

public class EventRegister : MonoBehaviour
{
	public Action<String> callback;

	public void OnMotionFinish(String label) {
		if (callback != null) {
            callback("MotionFinish:" + label);
		}
	}
}
