// Replacement for GoKit: GoTweenConfig, the fluent description of a tween (properties, ease, iterations, from, callbacks).
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoTweenConfig
{
	internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();
	internal int iterations = 1;
	internal bool isFrom;
	internal Action<AbstractGoTween> onInitHandler, onBeginHandler, onUpdateHandler, onCompleteHandler;

	/// <summary>
	/// The default ease is fixed to Linear in this stub; GoKit starts each config from
	/// Go.defaultEaseType, which a project can change.
	/// </summary>
	public GoEaseType easeType = GoEaseType.Linear;

	public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProp)
	{
		properties.Add(tweenProp);
		return this;
	}

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { return addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative)); }
	/// <summary>
	/// This stub's intProp takes no isRelative flag, unlike GoKit's intProp, which accepts one.
	/// </summary>
	public GoTweenConfig intProp(string propertyName, int endValue) { return addTweenProperty(new MemberTweenProperty(propertyName, new float[] { endValue }, false)); }
	public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue, bool isRelative = false) { return addTweenProperty(new MemberTweenProperty(propertyName, AbstractTweenProperty.values(endValue), isRelative)); }
	/// <summary>
	/// This stub's vector3Prop has no isRelative flag either, unlike GoKit's vector3Prop.
	/// </summary>
	public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue) { return addTweenProperty(new Vector3TweenProperty(propertyName, endValue)); }
	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) { return addTweenProperty(new MemberTweenProperty(propertyName, AbstractTweenProperty.values(endValue), isRelative)); }
	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) { return addTweenProperty(TweenProperties.localPosition(endValue, isRelative)); }
	public GoTweenConfig scale(float endValue) { return scale(new Vector3(endValue, endValue, endValue)); }
	public GoTweenConfig scale(Vector3 endValue) { return addTweenProperty(new ScaleTweenProperty(endValue)); }
	public GoTweenConfig anchoredPosition(Vector2 endValue, bool isRelative) { return addTweenProperty(new AnchoredPositionTweenProperty(endValue, isRelative)); }
	public GoTweenConfig sizeDelta(Vector2 endValue) { return addTweenProperty(TweenProperties.sizeDelta(endValue)); }
	public GoTweenConfig materialColor(Color endValue, string colorName, bool isRelative = false) { return addTweenProperty(TweenProperties.materialColor(endValue, colorName, isRelative)); }

	public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType, int frameMod = 1, bool useLocalProperties = false)
	{
		return addTweenProperty(new ShakeTweenProperty(shakeMagnitude, shakeType, frameMod, useLocalProperties));
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	// count of plays; -1 repeats forever
	public GoTweenConfig setIterations(int iterations)
	{
		this.iterations = iterations;
		return this;
	}

	// the tween goes from the given values to the current ones
	public GoTweenConfig setIsFrom()
	{
		isFrom = true;
		return this;
	}

	public GoTweenConfig onInit(Action<AbstractGoTween> onInit) { onInitHandler = onInit; return this; }
	public GoTweenConfig onBegin(Action<AbstractGoTween> onBegin) { onBeginHandler = onBegin; return this; }
	public GoTweenConfig onUpdate(Action<AbstractGoTween> onUpdate) { onUpdateHandler = onUpdate; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }

	public GoTweenConfig clearEvents()
	{
		onInitHandler = onBeginHandler = onUpdateHandler = onCompleteHandler = null;
		return this;
	}
}
