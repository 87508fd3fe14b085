// Replacement for GoKit: GoTween, a tween of one target's properties.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTween : AbstractGoTween
{
	internal readonly bool isFrom;
	/// <summary>
	/// The target stays private in this stub; GoKit's GoTween exposes it through a public target
	/// property.
	/// </summary>
	readonly object _target;
	readonly List<AbstractTweenProperty> _properties = new List<AbstractTweenProperty>();

	public GoEaseType easeType { get; set; }

	public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
	{
		_target = target;
		this.duration = duration;
		iterations = config.iterations;
		totalDuration = iterations < 0 ? float.PositiveInfinity : iterations * duration;
		easeType = config.easeType;
		isFrom = config.isFrom;
		autoRemoveOnComplete = true;
		_onInit = config.onInitHandler;
		_onBegin = config.onBeginHandler;
		_onUpdate = config.onUpdateHandler;
		_onComplete = onComplete ?? config.onCompleteHandler;
		foreach (var configProperty in config.properties)
		{
			// a config may serve several tweens: each tween gets its own copy
			var property = configProperty.clone();
			property.owner = this;
			if (property.bind(target))
				_properties.Add(property);
			else
				Debug.Log("tween failed to validate target: " + property.GetType().Name + " on " + (target == null ? "null" : target.GetType().Name));
		}
	}

	internal override bool targetLost
	{
		get
		{
			var unityObject = _target as UnityEngine.Object;
			return !ReferenceEquals(unityObject, null) && unityObject == null;
		}
	}

	internal override void prepare()
	{
		foreach (var property in _properties)
			property.prepare();
	}

	internal override void apply()
	{
		foreach (var property in _properties)
			property.tick(_elapsed);
	}
}
