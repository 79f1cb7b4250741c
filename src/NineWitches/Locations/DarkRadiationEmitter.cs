/*
 * Scriptable thing that runs a dark radiation effect on itself. Absorb and Expel restart the same
 * effect instance in their mode and attach it as a visual effect. StopEmition tells that instance
 * to stop emitting.
 */
using SylaTo.Scripting;
using TinyEngine;

using NineWitches.VisualEffects;

namespace NineWitches.Locations {
    /// <summary>
    /// Source of <see cref="DarkRadiationSourceEffect"/> visual effect.
    /// </summary>
    [TinyEntity]
    public sealed class DarkRadiationEmitter : Thing25D {
        private readonly DarkRadiationSourceEffect effect = new DarkRadiationSourceEffect();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name for the new <see cref="DarkRadiationEmitter"/>.</param>
        public DarkRadiationEmitter(string name) : base(name) {
        }

        /// <summary>
        /// Restarts the shared effect in absorb mode, anchored to this emitter.
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public void Absorb() {
            effect.Start(this, DarkRadiationEmitterMode.Absorb);
            AddVisualEffect(effect);
        }

        [TinyMethod(CodingContext.Execution)]
        public void Expel() {
            effect.Start(this, DarkRadiationEmitterMode.Expel);
            AddVisualEffect(effect);
        }

        [TinyMethod(CodingContext.Execution)]
        public void StopEmition() {
            effect.StopEmition();
        }
    }
}
