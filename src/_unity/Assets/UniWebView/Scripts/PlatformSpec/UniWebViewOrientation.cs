/// <summary>
/// Describes the display orientation of the <see cref="UniWebView"/> element. Whether the element is in protrait mode
/// or landscape mode.
/// </summary>
public enum UniWebViewOrientation
{
    /// <summary>
    /// Portrait for the vertical mode.
    /// </summary>
    Portrait = 0,
    /// <summary>
    /// Landscape for the horizontal mode.
    /// </summary>
    LandScape = 1
}
