using Microsoft.Xna.Framework;

using SylaTo.Scripting;
using TinyEngine;

using NineWitches.NPCs.Animals;
using NineWitches.VisualEffects;

namespace NineWitches.Effects {
    /// <summary>
    /// Keeps the environment particle effect that is currently active.
    /// </summary>
    internal static class EnvironmentParticles {

        private static VisualEffect activeEffect;
        private static EnvironmentParticleKind environmentParticle;
        private static readonly DustEffect dustEffect = new DustEffect();

        /// <summary>
        /// Draws the active particle effect, if any.
        /// </summary>
        /// <param name="gameTime">The current <see cref="GameTime"/>.</param>
        internal static void Draw(GameTime gameTime) {
            activeEffect?.Draw(gameTime);
        }

        /// <summary>
        /// Gets or sets the kind of environment particles, starting the matching effect.
        /// </summary>
        internal static EnvironmentParticleKind ParticleKind {
            get => environmentParticle;
            set {
                environmentParticle = value;
                // Only dust has an effect; any other kind clears it, so rain draws nothing here.
                if (ParticleKind == EnvironmentParticleKind.Dust) {
                    activeEffect = dustEffect;
                } else {
                    activeEffect = null;
                }
                // Setting the kind again, even to the same value, restarts the dust effect.
                activeEffect?.Start();
            }
        }

        /// <summary>
        /// Updates the active particle effect, if any.
        /// </summary>
        /// <param name="gameTime">The current <see cref="GameTime"/>.</param>
        internal static void Update(GameTime gameTime) {
            activeEffect?.Update(gameTime);
        }
    }
}
