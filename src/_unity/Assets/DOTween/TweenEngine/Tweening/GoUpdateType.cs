/// <summary>
/// Selects one of four update loops, with Update as the zero default.
/// </summary>
public enum GoUpdateType
{
	Update,
	LateUpdate,
	FixedUpdate,
	TimeScaleIndependentUpdate
}
