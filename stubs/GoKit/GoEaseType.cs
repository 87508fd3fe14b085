// Replacement for GoKit: GoEaseType (the ease types the project uses) and their Penner easing curves.
using System;

public enum GoEaseType
{
	Linear,
	QuadOut,
	CubicIn,
	CubicOut,
	QuartOut,
	QuintIn,
	QuintOut,
	ExpoIn,
	ExpoOut,
	CircOut,
	ElasticOut,
	BackIn,
	BackOut,
	BounceOut
}

static class GoEase
{
	const float Back = 1.70158f;

	// eased progress (0 at the start, 1 at the end; Back and Elastic overshoot) at time t of a tween lasting d
	internal static float at(GoEaseType type, float t, float d)
	{
		if (d <= 0f || t >= d)
			return 1f;
		float p = Math.Max(0f, t / d), q = p - 1f;
		switch (type)
		{
			case GoEaseType.QuadOut: return -p * (p - 2f);
			case GoEaseType.CubicIn: return p * p * p;
			case GoEaseType.CubicOut: return q * q * q + 1f;
			case GoEaseType.QuartOut: return 1f - q * q * q * q;
			case GoEaseType.QuintIn: return p * p * p * p * p;
			case GoEaseType.QuintOut: return q * q * q * q * q + 1f;
			case GoEaseType.ExpoIn: return p == 0f ? 0f : (float)Math.Pow(2, 10 * q);
			case GoEaseType.ExpoOut: return 1f - (float)Math.Pow(2, -10 * p);
			case GoEaseType.CircOut: return (float)Math.Sqrt(1f - q * q);
			case GoEaseType.ElasticOut: return p == 0f ? 0f : (float)(Math.Pow(2, -10 * p) * Math.Sin((p - 0.075) * 2 * Math.PI / 0.3)) + 1f;
			case GoEaseType.BackIn: return p * p * ((Back + 1f) * p - Back);
			case GoEaseType.BackOut: return q * q * ((Back + 1f) * q + Back) + 1f;
			case GoEaseType.BounceOut: return bounceOut(p);
			default: return p;
		}
	}

	static float bounceOut(float p)
	{
		if (p < 1f / 2.75f)
			return 7.5625f * p * p;
		if (p < 2f / 2.75f)
			return 7.5625f * (p -= 1.5f / 2.75f) * p + 0.75f;
		if (p < 2.5f / 2.75f)
			return 7.5625f * (p -= 2.25f / 2.75f) * p + 0.9375f;
		return 7.5625f * (p -= 2.625f / 2.75f) * p + 0.984375f;
	}
}
