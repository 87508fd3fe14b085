/// <summary>
/// Four tween states, and Running is 0, so it is the default value.
/// </summary>
public enum GoTweenState
{
	Running,
	Paused,
	Complete,
	Destroyed
}
