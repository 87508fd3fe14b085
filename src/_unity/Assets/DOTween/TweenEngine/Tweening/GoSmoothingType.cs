/// <summary>
/// Two interpolation choices, with Lerp as the zero default.
/// </summary>
public enum GoSmoothingType
{
	Lerp,
	Slerp
}
