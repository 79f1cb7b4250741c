/*
 * Soul variant that draws suggestion particles behind itself: the effect is created in the
 * constructor with back draw order, then started and attached once content loads.
 */
using TinyEngine;
using SylaTo.Scripting;
using NineWitches.VisualEffects;

namespace NineWitches.Characters
{
    [TinyEntity]
    public sealed class FatherSoul : Soul
    {
        private readonly SuggestionParticlesEffect suggestionParticles;

        public FatherSoul(string name) : base(name)
        {
            suggestionParticles = new SuggestionParticlesEffect(this) { DrawOrder = VisualEffectDrawOrder.Back };
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();

            suggestionParticles.Start();
            AddVisualEffect(suggestionParticles);
        }
    }
}
