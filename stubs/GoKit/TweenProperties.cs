// Replacement for GoKit: tween properties, what a tween changes on its target (a member found by name, or a Transform/RectTransform/Material value).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public abstract class AbstractTweenProperty
{
	internal GoTween owner;
	readonly string _member;	// for properties found by name on the target
	readonly float[] _end;
	readonly bool _isRelative;
	float[] _start, _diff;
	Func<float[]> _get;
	Action<float[]> _set;

	internal AbstractTweenProperty(string member, float[] endValue, bool isRelative)
	{
		_member = member;
		_end = endValue;
		_isRelative = isRelative;
	}

	internal AbstractTweenProperty clone() { return (AbstractTweenProperty)MemberwiseClone(); }

	// connects to the target's value; false when the target does not have it
	internal virtual bool bind(object target)
	{
		if (target == null)
			return false;
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		var property = target.GetType().GetProperties(flags).FirstOrDefault(p => p.Name == _member && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);
		if (property != null)
			return use(() => values(property.GetValue(target)), v => property.SetValue(target, value(v, property.PropertyType)));
		var field = target.GetType().GetFields(flags).FirstOrDefault(f => f.Name == _member);
		return field != null && use(() => values(field.GetValue(target)), v => field.SetValue(target, value(v, field.FieldType)));
	}

	protected bool use(Func<float[]> get, Action<float[]> set)
	{
		_get = get;
		_set = set;
		return true;
	}

	// start and end: the current value and the given one (swapped for a from-tween; a relative value is an offset to the current one)
	internal virtual void prepare()
	{
		var current = _get();
		var given = _isRelative ? add(current, _end, 1f) : _end;
		_start = owner.isFrom ? given : current;
		_diff = add(owner.isFrom ? current : given, _start, -1f);
	}

	internal virtual void tick(float elapsed)
	{
		_set(add(_start, _diff, GoEase.at(owner.easeType, elapsed, owner.duration)));
	}

	static float[] add(float[] a, float[] b, float factor)
	{
		var sum = new float[a.Length];
		for (var i = 0; i < a.Length; i++)
			sum[i] = a[i] + b[i] * factor;
		return sum;
	}

	internal static float[] values(Vector2 v) { return new[] { v.x, v.y }; }
	internal static float[] values(Vector3 v) { return new[] { v.x, v.y, v.z }; }
	internal static float[] values(Color c) { return new[] { c.r, c.g, c.b, c.a }; }
	internal static Vector2 vector2(float[] v) { return new Vector2(v[0], v[1]); }
	internal static Vector3 vector3(float[] v) { return new Vector3(v[0], v[1], v[2]); }
	internal static Color color(float[] v) { return new Color(v[0], v[1], v[2], v[3]); }

	static float[] values(object o)
	{
		if (o is int)
			return new[] { (float)(int)o };
		if (o is Vector2)
			return values((Vector2)o);
		if (o is Vector3)
			return values((Vector3)o);
		if (o is Color)
			return values((Color)o);
		return new[] { (float)o };
	}

	static object value(float[] v, Type type)
	{
		if (type == typeof(int))
			return (int)Math.Round(v[0]);
		if (type == typeof(Vector2))
			return vector2(v);
		if (type == typeof(Vector3))
			return vector3(v);
		if (type == typeof(Color))
			return color(v);
		return v[0];
	}
}

// floatProp, intProp, vector2Prop, colorProp: a member of the target found by name
sealed class MemberTweenProperty : AbstractTweenProperty
{
	internal MemberTweenProperty(string propertyName, float[] endValue, bool isRelative) : base(propertyName, endValue, isRelative) { }
}

public class FloatTweenProperty : AbstractTweenProperty
{
	public FloatTweenProperty(string propertyName, float endValue, bool isRelative = false) : base(propertyName, new[] { endValue }, isRelative) { }
}

public class Vector3TweenProperty : AbstractTweenProperty
{
	public Vector3TweenProperty(string propertyName, Vector3 endValue, bool isRelative = false) : base(propertyName, values(endValue), isRelative) { }
}

// a value of the target (when it is a T) read and written directly
sealed class AccessorTweenProperty<T> : AbstractTweenProperty where T : class
{
	readonly Func<object, T> _resolve;
	readonly Func<T, float[]> _read;
	readonly Action<T, float[]> _write;

	internal AccessorTweenProperty(float[] endValue, bool isRelative, Func<object, T> resolve, Func<T, float[]> read, Action<T, float[]> write) : base(null, endValue, isRelative)
	{
		_resolve = resolve;
		_read = read;
		_write = write;
	}

	internal override bool bind(object target)
	{
		var t = _resolve(target);
		return t != null && use(() => _read(t), v => _write(t, v));
	}
}

static class TweenProperties
{
	internal static AbstractTweenProperty localPosition(Vector3 endValue, bool isRelative)
	{
		return new AccessorTweenProperty<Transform>(AbstractTweenProperty.values(endValue), isRelative, o => o as Transform,
			t => AbstractTweenProperty.values(t.localPosition), (t, v) => t.localPosition = AbstractTweenProperty.vector3(v));
	}

	// Euler angles, interpolated per axis
	internal static AbstractTweenProperty rotation(Vector3 endValue, bool local)
	{
		return new AccessorTweenProperty<Transform>(AbstractTweenProperty.values(endValue), false, o => o as Transform,
			t => AbstractTweenProperty.values((local ? t.localRotation : t.rotation).eulerAngles),
			(t, v) =>
			{
				if (local)
					t.localRotation = Quaternion.Euler(AbstractTweenProperty.vector3(v));
				else
					t.rotation = Quaternion.Euler(AbstractTweenProperty.vector3(v));
			});
	}

	internal static AbstractTweenProperty sizeDelta(Vector2 endValue)
	{
		return new AccessorTweenProperty<RectTransform>(AbstractTweenProperty.values(endValue), false, o => o as RectTransform,
			t => AbstractTweenProperty.values(t.sizeDelta), (t, v) => t.sizeDelta = AbstractTweenProperty.vector2(v));
	}

	// the color named colorName of a Material, or of the material of a Renderer (or of the Renderer of a Component)
	internal static AbstractTweenProperty materialColor(Color endValue, string colorName, bool isRelative)
	{
		return new AccessorTweenProperty<Material>(AbstractTweenProperty.values(endValue), isRelative, materialOf,
			m => AbstractTweenProperty.values(m.GetColor(colorName)), (m, v) => m.SetColor(colorName, AbstractTweenProperty.color(v)));
	}

	static Material materialOf(object target)
	{
		var renderer = target as Renderer;
		if (renderer == null && target is Component)
			renderer = ((Component)target).GetComponent<Renderer>();
		return target as Material ?? (renderer == null ? null : renderer.material);
	}
}

public class ScaleTweenProperty : AbstractTweenProperty
{
	public ScaleTweenProperty(Vector3 endValue, bool isRelative = false) : base(null, values(endValue), isRelative) { }

	internal override bool bind(object target)
	{
		var t = target as Transform;
		return t != null && use(() => values(t.localScale), v => t.localScale = vector3(v));
	}
}

public class AnchoredPositionTweenProperty : AbstractTweenProperty
{
	public AnchoredPositionTweenProperty(Vector2 endValue, bool isRelative) : base(null, values(endValue), isRelative) { }

	internal override bool bind(object target)
	{
		var t = target as RectTransform;
		return t != null && use(() => values(t.anchoredPosition), v => t.anchoredPosition = vector2(v));
	}
}

// random offsets around the start position that die away over the tween (GoShakeType.Position)
sealed class ShakeTweenProperty : AbstractTweenProperty
{
	static readonly System.Random random = new System.Random();
	readonly Vector3 _magnitude;
	readonly GoShakeType _shakeType;
	readonly int _frameMod;
	readonly bool _local;
	Transform _target;
	Vector3 _startPosition;
	int _frames;

	internal ShakeTweenProperty(Vector3 magnitude, GoShakeType shakeType, int frameMod, bool useLocalProperties) : base(null, null, false)
	{
		_magnitude = magnitude;
		_shakeType = shakeType;
		_frameMod = frameMod;
		_local = useLocalProperties;
	}

	internal override bool bind(object target)
	{
		_target = target as Transform;
		return _target != null;
	}

	internal override void prepare()
	{
		_startPosition = _local ? _target.localPosition : _target.position;
	}

	internal override void tick(float elapsed)
	{
		// This stub shakes only the position; GoKit's shake also moves the scale and the Euler
		// angles when the GoShakeType flags for them are set, and those flags are ignored here.
		if ((_shakeType & GoShakeType.Position) == 0 || (_frameMod > 1 && ++_frames % _frameMod != 0))
			return;
		var falloff = 1f - GoEase.at(owner.easeType, elapsed, owner.duration);
		var position = _startPosition + new Vector3(offset(_magnitude.x * falloff), offset(_magnitude.y * falloff), offset(_magnitude.z * falloff));
		if (_local)
			_target.localPosition = position;
		else
			_target.position = position;
	}

	static float offset(float range)
	{
		return (float)(random.NextDouble() * 2 - 1) * range;
	}
}
