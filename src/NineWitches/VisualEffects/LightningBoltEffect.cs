/*
 * Plays a short burst of rising pixel sparks along the bottom edge of a rectangle. Start(bounds)
 * stores the rectangle that each new particle reads, and OnStart sets two bursts of 15 particles,
 * 100 units apart. Sparks pick a palette color dimmed to 40–60%.
 */
using Microsoft.Xna.Framework;
using NineWitches.Environment;
using TinyEngine;

namespace NineWitches.VisualEffects
{
  internal sealed class LightningBoltEffect : VisualEffect
  {
    readonly Particles particles;
    RectangleF bounds;

    internal LightningBoltEffect()
    {
      particles = new Particles(this);
      RegisterParticles(particles);
    }

    protected override void OnStart()
    {
      base.OnStart();
      particles.ParticlesPerBurst = 15;
      particles.MaximumBursts = 2;
      particles.BurstInterval = 100;
    }

    /// <summary>
    /// bounds is stored before Start() so the first burst spawns inside it.
    /// </summary>
    public void Start(RectangleF bounds)
    {
      this.bounds = bounds;
      Start();
    }

    sealed class Particles : ParticleEffect
    {
      readonly LightningBoltEffect owner;

      internal Particles(LightningBoltEffect owner)
      {
        this.owner = owner;
      }

      protected override void InitializeParticle(Particle particle)
      {
        particle.Image = NWGame.EnvironmentAtlas.Pixel;
        particle.Age = GameHelper.RandomNext(800, 2000);
        // The fade time is the age divided by a random factor, so some sparks turn transparent
        // before their age runs out.
        particle.SetColorBehavior(ColorPalette.HellLightningBoltParticle.GetRandomElement() * GameHelper.RandomNext(0.4f, 0.6f), Color.Transparent, particle.Age / GameHelper.RandomNext(1, 3));
        // Sparks start 2 to 8 units above Bottom.
        particle.Position = new Vector2(GameHelper.RandomNext(owner.bounds.Left, owner.bounds.Right), owner.bounds.Bottom - GameHelper.RandomNext(2, 8));
        particle.Velocity = new Vector2(0, GameHelper.RandomNext(-70, -40));
        // Positive Y acceleration works against the upward velocity, so sparks slow as they rise.
        particle.Acceleration = new Vector2(GameHelper.RandomNext(-8, 8), GameHelper.RandomNext(5, 10));
        particle.SetScaleBehavior(GameHelper.RandomNext(0.2f, 0.6f), 1, 0.3f, 1);
      }
    }
  }
}
