/// <summary>
/// Lists four curve kinds, from StraightLine (0) to CatmullRom (3).
/// </summary>
public enum GoSplineType
{
	StraightLine,
	QuadraticBezier,
	CubicBezier,
	CatmullRom
}
