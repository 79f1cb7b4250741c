/*
 * Emits a looping column of astral sparkles from an InteractiveThing while the astral plane is
 * entering or active. Start(emitter) records the emitter, then OnStart sets the burst settings: 8
 * particles per burst, every 100 units, with MaximumBursts set to -1. Each new particle reads the
 * emitter's InteractionBox through the owner, so Emitter must be set before bursts begin.
 */
using Microsoft.Xna.Framework;
using NineWitches.Environment;
using TinyEngine;

namespace NineWitches.VisualEffects
{
  public sealed class AstralParticleEmitter : VisualEffect
  {
    readonly Particles particles;

    public AstralParticleEmitter()
    {
      particles = new Particles(this);
      RegisterParticles(particles);
    }

    protected override void OnStart()
    {
      base.OnStart();
      particles.ParticlesPerBurst = 8;
      particles.MaximumBursts = -1;
      particles.BurstInterval = 100;
    }

    public InteractiveThing Emitter { get; private set; }

    /// <summary>
    /// Emitter is assigned before Start() so InitializeParticle never reads the box of a null
    /// emitter.
    /// </summary>
    public void Start(InteractiveThing emitter)
    {
      Emitter = emitter;
      Start();
    }

    sealed class Particles : ParticleEffect
    {
      readonly AstralParticleEmitter owner;

      internal Particles(AstralParticleEmitter owner)
      {
        this.owner = owner;
      }

      protected override void InitializeParticle(Particle particle)
      {
        particle.Image = NWGame.EnvironmentAtlas.AstralParticles.GetRandomElement();
        particle.Age = GameHelper.RandomNext(500, 1000);
        var emitterBox = owner.Emitter.InteractionBox;
        // Spawn point is uniform inside the box, for example anywhere from Left to Right and from
        // Top to Bottom.
        particle.Position = new Vector2(GameHelper.RandomNext(emitterBox.Left, emitterBox.Right), GameHelper.RandomNext(emitterBox.Top, emitterBox.Bottom));
        particle.SetColorBehavior(Color.White, Color.Transparent, particle.Age);
        // Velocity and acceleration are both negative on Y, so particles move toward Top and speed
        // up as they go.
        particle.Velocity = new Vector2(0, GameHelper.RandomNext(-20, -10));
        particle.Acceleration = new Vector2(0, GameHelper.RandomNext(-30, -15));
        particle.SetScaleBehavior(0, 0.8f, 0.6f, 1);
      }

      public override bool CanBurst
      {
        // Both the astral plane state and base.CanBurst must allow a burst.
        get { return (NWGame.Session.AstralPlane.State == AstralPlaneState.Entering || NWGame.Session.AstralPlane.State == AstralPlaneState.Active) && base.CanBurst; }
      }
    }
  }
}
