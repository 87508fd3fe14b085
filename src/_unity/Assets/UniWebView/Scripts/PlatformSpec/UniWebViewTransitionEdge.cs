/// <summary>
/// Transition edge enumerate. Describe the edge from which the transition will begin.
/// </summary>
public enum UniWebViewTransitionEdge
{
    /// <summary>
    /// None
    /// </summary>
    None = 0,
    /// <summary>
    /// Top edge
    /// </summary>
    Top = 1,
    /// <summary>
    /// Left edge
    /// </summary>
    Left = 2,
    /// <summary>
    /// Bottom edge
    /// </summary>
    Bottom = 3,
    /// <summary>
    /// Right edge
    /// </summary>
    Right = 4
}
