// Replacement for GoKit: AbstractGoTween, the tween timeline (elapsed time, iterations, reversal, state, callbacks).
using System;
using UnityEngine;

public abstract class AbstractGoTween
{
	public GoTweenState state { get; protected set; }
	public bool isReversed { get; private set; }
	public bool autoRemoveOnComplete { get; set; }
	public string tag { get; set; }

	internal float duration;		// one iteration
	internal float totalDuration;	// all iterations
	internal int iterations = 1;	// -1: endless
	protected float _elapsed;		// time within the current iteration
	float _totalElapsed;
	bool _didInit, _didBegin;
	internal Action<AbstractGoTween> _onInit, _onBegin, _onUpdate, _onComplete;

	public AbstractGoTween setOnInitHandler(Action<AbstractGoTween> onInit) { _onInit = onInit; return this; }
	public AbstractGoTween setOnBeginHandler(Action<AbstractGoTween> onBegin) { _onBegin = onBegin; return this; }
	public AbstractGoTween setOnUpdateHandler(Action<AbstractGoTween> onUpdate) { _onUpdate = onUpdate; return this; }
	public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete) { _onComplete = onComplete; return this; }

	public void play() { state = GoTweenState.Running; }
	public void pause() { state = GoTweenState.Paused; }
	public virtual void destroy() { state = GoTweenState.Destroyed; }
	public void playForward() { isReversed = false; play(); }
	public void playBackwards() { isReversed = true; play(); }

	// jumps to the end (or the start when reversed), firing the completion at once
	public void complete()
	{
		if (iterations >= 0)
			goTo(isReversed ? 0f : totalDuration);
	}

	// sets the time (clamped to the timeline) and applies it without changing the play state
	public void goTo(float time, bool skipDelay = true)
	{
		time = Math.Max(0f, Math.Min(time, totalDuration));
		if (time == _totalElapsed)
			return;
		if (time == (isReversed ? totalDuration : 0f))
			_didBegin = false;
		if (state == GoTweenState.Complete)
			state = GoTweenState.Paused;
		_totalElapsed = time;
		update(0f);
	}

	public void goToAndPlay(float time, bool skipDelay = true)
	{
		goTo(time, skipDelay);
		play();
	}

	// advances the timeline by deltaTime (backwards when reversed); true when the tween completed in this call
	internal bool update(float deltaTime)
	{
		if (targetLost)
		{
			// as GoKit does (validateTargetObjectsEachTick): the tween ends without its completion
			Debug.LogWarning("target validation failed. destroying the tween to avoid errors.");
			autoRemoveOnComplete = true;
			return true;
		}
		if (!_didInit)
		{
			_didInit = true;
			fire(_onInit);
			prepare();
		}
		if (!_didBegin)
		{
			_didBegin = true;
			fire(_onBegin);
		}
		_totalElapsed = Math.Max(0f, Math.Min(_totalElapsed + (isReversed ? -deltaTime : deltaTime), totalDuration));
		if (duration <= 0f || _totalElapsed >= totalDuration)
		{
			_elapsed = duration;
			if (!isReversed)
				state = GoTweenState.Complete;
		}
		else
			_elapsed = _totalElapsed % duration;
		if (isReversed && _totalElapsed <= 0f)
			state = GoTweenState.Complete;
		apply();
		fire(_onUpdate);
		if (state != GoTweenState.Complete)
			return false;
		fire(_onComplete);
		return true;
	}

	// true once the target is a destroyed Unity object
	internal virtual bool targetLost { get { return false; } }

	// called once before the first update: read start values
	internal virtual void prepare() { }

	// sets the targets to the current time
	internal abstract void apply();

	void fire(Action<AbstractGoTween> handler)
	{
		if (handler != null)
			handler(this);
	}
}
