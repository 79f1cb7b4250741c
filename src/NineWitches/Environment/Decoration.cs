/*
 * A scene thing whose animation plays at double speed while the session's wind intensity is high
 * and at normal speed otherwise.
 */
using SylaTo.Scripting;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches.Environment
{
    [TinyEntity]
    public class Decoration : Thing25D
    {
        public Decoration(string name) : base(name) { }
        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            PlaySpeedFactor = NWGame.Session!.Environment.WindIntensity == WindIntensity.High ? 2 : 1;
        }
        #region Properties
        /// <summary>
        /// Settable from thing declarations in scripts.
        /// </summary>
        [TinyProperty(CodingContext.ThingDeclaration)]
        public bool IsWindSensitive { get; set; }
        #endregion
    }
}
