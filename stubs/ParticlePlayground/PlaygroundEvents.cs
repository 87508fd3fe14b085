// Stand-in for Particle Playground (ParticlePlayground.PlaygroundFollower, PlaygroundEventParticle, PlaygroundEventTrailPoint):
// the parameter types of the delegates in src/_unity/Assets/ParticlePlayground; no particles are simulated.
namespace ParticlePlayground
{
	public class PlaygroundFollower
	{
	}

	public class PlaygroundEventParticle
	{
	}

	public class PlaygroundEventTrailPoint
	{
	}
}
