/*
 * Declares control-point alignment modes and a choice between Vector3 and Transform spline points.
 */
namespace PlaygroundSplines
{
    public enum BezierControlPointMode
    {
        Aligned,
        Mirrored,
        Free
    }

    public enum SplineMode
    {
        Vector3,
        Transform
    }
}
