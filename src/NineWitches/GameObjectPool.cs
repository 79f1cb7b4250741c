/*
 * Extends the engine's object pool so the game objects it holds are drawn and updated as a group.
 * Each object is handed back to the pool once it reports itself reusable.
 */
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches
{
    public sealed class GameObjectPool<T> : ObjectPool<T> where T : GameObject, IPoolable, new()
    {
        public void Draw(GameTime gameTime)
        {
            if (Count == 0)
            {
                return;
            }

            for (int i = 0; i < Count; i++)
            {
                if (!this[i].IsReusable)
                {
                    this[i].Draw(gameTime);
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            if (Count == 0)
            {
                return;
            }

            // Walks backwards so that if releasing an object removes its entry, the indices not
            // yet visited are unaffected.
            for (int i = Count - 1; i >= 0; i--)
            {
                this[i].Update(gameTime);
                if (this[i].IsReusable)
                {
                    ReleaseObject(this[i]);
                }
            }
        }
    }
}
