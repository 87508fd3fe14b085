// Replacement for GoKit: tween collections (GoTweenChain plays tweens one after another, GoTweenFlow at given start times).
using System;
using System.Collections.Generic;

public abstract class AbstractGoTweenCollection : AbstractGoTween
{
	struct Item
	{
		public float startTime;
		public AbstractGoTween tween;	// null for a delay
	}

	readonly List<Item> _items = new List<Item>();

	// a collection starts paused and lives in Go until destroyed
	protected AbstractGoTweenCollection()
	{
		state = GoTweenState.Paused;
		Go.addTween(this);
	}

	protected void add(float startTime, AbstractGoTween tween, float length)
	{
		// the collection drives the tween from now on
		if (tween != null)
			Go.removeTween(tween);
		var index = _items.FindIndex(item => item.startTime > startTime);
		_items.Insert(index < 0 ? _items.Count : index, new Item { startTime = startTime, tween = tween });
		duration = totalDuration = Math.Max(duration, startTime + length);
	}

	public override void destroy()
	{
		base.destroy();
		foreach (var item in _items)
			if (item.tween != null)
				item.tween.destroy();
		_items.Clear();
	}

	// each tween goes to its own time; backwards in reverse so that earlier tweens set the values last
	internal override void apply()
	{
		for (var n = 0; n < _items.Count; n++)
		{
			var item = _items[isReversed ? _items.Count - 1 - n : n];
			if (item.tween == null || item.tween.state == GoTweenState.Destroyed)
				continue;
			// (compared with the end time as summed in add, so that float rounding cannot stop a tween just short of its end)
			var end = item.startTime + item.tween.totalDuration;
			item.tween.goTo(_elapsed >= end ? item.tween.totalDuration : Math.Max(0f, _elapsed - item.startTime));
		}
	}
}

public class GoTweenChain : AbstractGoTweenCollection
{
	public GoTweenChain() { }

	public GoTweenChain(GoTweenCollectionConfig config) { }

	public GoTweenChain append(AbstractGoTween tween)
	{
		add(duration, tween, tween.totalDuration);
		return this;
	}

	public GoTweenChain appendDelay(float delay)
	{
		add(duration, null, delay);
		return this;
	}
}

public class GoTweenFlow : AbstractGoTweenCollection
{
	public GoTweenFlow insert(float startTime, AbstractGoTween tween)
	{
		add(startTime, tween, tween.totalDuration);
		return this;
	}
}

public class GoTweenCollectionConfig { }
