using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Locations {
    /// <summary>
    /// A Room to show <see cref="ClosingCredits"/>.
    /// </summary>
    [TinyEntity]
    public sealed class ClosingCreditsLocation : Location {

        private ClosingCredits credits;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name for the new Room.</param>
        public ClosingCreditsLocation(string name) : base(name) {
        }

        /// <summary>
        /// Draws the location, drawing the <see cref="ClosingCredits"/> at the end.
        /// </summary>
        protected override void OnDraw(GameTime gameTime) {
            base.OnDraw(gameTime);
            credits?.Draw(gameTime);
        }

        protected override void OnUpdate(GameTime gameTime) {
            base.OnUpdate(gameTime);
            credits?.Update(gameTime);
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="ClosingCredits"/> are currently visible.
        /// </summary>
        public bool IsShowingCredits => credits != null && credits.IsVisible;

        /// <summary>
        /// Show the <see cref="ClosingCredits"/> object on this location.
        /// </summary>
        [TinyMethod(CodingContext.Execution)]
        public void ShowCredits() {
            // A second call while the credits are visible is ignored, so the running credits are
            // not replaced and restarted.
            if (IsShowingCredits) {
                return;
            }

            // A fresh object is made for each showing, so credits that ended can be shown again
            // from the start.
            credits = new ClosingCredits();
            credits.Show(TextRepository.GetValue("Misc.ClosingCredits"));
        }
    }
}
