/*
 * Particle emitter tracking: none, new particles only, or all particles.
 */
namespace TinyEngine
{
	public enum ParticleEmitterTrackingMode
	{
		None,
		NewParticles,
		AllParticles,
	}
}
