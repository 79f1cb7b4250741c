using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace TinyEngine
{
    /// <summary>
    /// Contains two render targets used when working with post processing effects.
    /// </summary>
    public sealed class RenderTarget2DChain
    {
        /// <summary>
        /// Starts at 0, so CurrentTarget is target0 until the first Swap.
        /// </summary>
        private int index;
        private readonly GraphicsDevice graphicsDevice;
        private readonly RenderTarget2D[] targets = new RenderTarget2D[2];

        /// <summary>
        /// Initializes a new instance of RenderTarget2DChain containing two render target.
        /// </summary>
        /// <param name="graphicsDevice">The current graphics device.</param>
        public RenderTarget2DChain(GraphicsDevice graphicsDevice, RenderTarget2D target0, RenderTarget2D target1)
        {
            this.graphicsDevice = graphicsDevice ?? throw new ArgumentNullException(nameof(graphicsDevice));
            targets[0] = target0 ?? throw new ArgumentNullException(nameof(target0));
            targets[1] = target1 ?? throw new ArgumentNullException(nameof(target1));

            // The names only label the targets, for example in graphics debuggers. The chain never
            // disposes the targets it is given.
            target0.Name = "RenderTarget 0";
            target1.Name = "RenderTarget 1";
        }

        #region Properties

        /// <summary>
        /// Gets the current render target.
        /// </summary>
        public RenderTarget2D CurrentTarget { get { return targets[index]; } }

        /// <summary>
        /// Gets the previous render target.
        /// </summary>
        public RenderTarget2D PreviousTarget { get { return index == 0 ? targets[1] : targets[0]; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Swaps render targets.
        /// </summary>
        /// <returns>The current render target.</returns>
        public RenderTarget2D Swap()
        {
            // After the swap, PreviousTarget holds the output of the last pass, ready to be
            // sampled. The new current target is bound and cleared to black before it is returned.
            index = index == 0 ? 1 : 0;
            graphicsDevice.SetRenderTarget(CurrentTarget);
            graphicsDevice.Clear(Color.Black);
            return CurrentTarget;
        }

        #endregion Methods
    }
}
