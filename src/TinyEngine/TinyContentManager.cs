using System;
using Microsoft.Xna.Framework.Content;

namespace TinyEngine
{
    /// <summary>
    /// The content manager of the game and of every <see cref="ContentLibrary"/>. Each instance keeps
    /// its own asset cache, so disposing one unloads only what was loaded through it.
    /// </summary>
    public class TinyContentManager : ContentManager
    {
        public TinyContentManager(IServiceProvider serviceProvider, string rootDirectory)
            : base(serviceProvider, rootDirectory)
        {
        }
    }
}
