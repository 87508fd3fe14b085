// Replacement for GoKit: GoKitTweenExtensions, one-call tweens on Unity objects (with the project's ease argument), started at once.
using UnityEngine;
using UnityEngine.UI;

public static class GoKitTweenExtensions
{
	public static GoTween scaleTo(this Transform self, float duration, float endValue, GoEaseType style = GoEaseType.Linear, bool isRelative = false)
	{
		return scaleTo(self, duration, new Vector3(endValue, endValue, endValue), style, isRelative);
	}

	public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, GoEaseType style = GoEaseType.Linear, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().addTweenProperty(new ScaleTweenProperty(endValue, isRelative)).setEaseType(style));
	}

	public static GoTween scaleFrom(this Transform self, float duration, Vector3 endValue)
	{
		return Go.from(self, duration, new GoTweenConfig().scale(endValue));
	}

	public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
	}

	public static GoTween rotationTo(this Transform self, float duration, Vector3 endValue)
	{
		return Go.to(self, duration, new GoTweenConfig().addTweenProperty(TweenProperties.rotation(endValue, false)));
	}

	public static GoTween localRotationTo(this Transform self, float duration, Vector3 endValue, GoEaseType style)
	{
		return Go.to(self, duration, new GoTweenConfig().addTweenProperty(TweenProperties.rotation(endValue, true)).setEaseType(style));
	}

	public static GoTween shake(this Transform self, float duration, Vector3 shakeMagnitude, GoShakeType shakeType, int frameMod, bool useLocalProperties)
	{
		return Go.to(self, duration, new GoTweenConfig().shake(shakeMagnitude, shakeType, frameMod, useLocalProperties));
	}

	public static GoTween anchoredPositionTo(this RectTransform self, float duration, Vector2 endValue, GoEaseType style, bool isRelative = false)
	{
		return Go.to(self, duration, new GoTweenConfig().anchoredPosition(endValue, isRelative).setEaseType(style));
	}

	public static GoTween sizeDeltaTo(this RectTransform self, float duration, Vector2 endValue, GoEaseType style)
	{
		return Go.to(self, duration, new GoTweenConfig().sizeDelta(endValue).setEaseType(style));
	}

	public static GoTween colorTo(this Graphic self, float duration, Color endValue)
	{
		return Go.to(self, duration, new GoTweenConfig().colorProp("color", endValue));
	}

	public static GoTween colorTo(this Material self, float duration, Color endValue, string colorName)
	{
		return Go.to(self, duration, new GoTweenConfig().materialColor(endValue, colorName));
	}
}
