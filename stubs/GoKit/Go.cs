// Replacement for GoKit: Go, the tween runner (a hidden GameObject whose Update advances every running tween each frame).
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	static Go _instance;
	static readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		config.isFrom = false;
		var tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static GoTween from(object target, float duration, GoTweenConfig config)
	{
		config.isFrom = true;
		var tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween)
	{
		if (_instance == null)
		{
			// first use, or the runner was destroyed (engine reset): start afresh
			_tweens.Clear();
			var runner = new GameObject("GoKit");
			DontDestroyOnLoad(runner);
			_instance = runner.AddComponent<Go>();
		}
		if (_tweens.Contains(tween))
			return;
		_tweens.Add(tween);
		// a from-tween shows its start values at once
		var goTween = tween as GoTween;
		if (goTween != null && goTween.isFrom && tween.state != GoTweenState.Paused)
			tween.update(0f);
	}

	// true while a tween that ends runs (a window opening or closing): the host waits for it before the next tap
	public static bool tweening { get { return _instance != null && _tweens.Exists(t => t.state == GoTweenState.Running && t.iterations >= 0); } }

	public static bool removeTween(AbstractGoTween tween)
	{
		return _tweens.Remove(tween);
	}

	void Update()
	{
		var tweens = _tweens.ToArray();
		for (var i = tweens.Length - 1; i >= 0; i--)
		{
			var tween = tweens[i];
			if (!_tweens.Contains(tween))
				continue;
			if (tween.state == GoTweenState.Destroyed)
				removeTween(tween);
			else if (tween.state == GoTweenState.Running && advance(tween)
				&& (tween.state == GoTweenState.Destroyed || tween.autoRemoveOnComplete))
			{
				removeTween(tween);
				tween.destroy();
			}
		}
	}

	// a failing callback is logged and does not hold up the other tweens
	static bool advance(AbstractGoTween tween)
	{
		try
		{
			return tween.update(Time.deltaTime);
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
			return false;
		}
	}
}
