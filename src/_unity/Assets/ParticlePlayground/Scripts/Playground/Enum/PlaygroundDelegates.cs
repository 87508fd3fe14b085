/*
 * Declares three void callback delegates, each taking one follower, particle or trail-point
 * object.
 */
namespace ParticlePlayground
{
    public delegate void OnPlaygroundFollower(PlaygroundFollower follower);

    public delegate void OnPlaygroundParticle(PlaygroundEventParticle particle);

    public delegate void OnPlaygroundTrailPoint(PlaygroundEventTrailPoint trailPoint);
}
