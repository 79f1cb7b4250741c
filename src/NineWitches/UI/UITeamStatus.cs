namespace NineWitches.UI
{
    using Microsoft.Xna.Framework;
    using TinyEngine;

    public sealed class UITeamStatus : GameObject
    {
        /// <summary>
        /// Each DrawToken call takes the vertices left by the previous one and returns new ones.
        /// The player's token is drawn first, from the first safe-area entry, and companions follow
        /// in list order.
        /// </summary>
        protected override void OnDraw(GameTime gameTime)
        {
            var vertices = GameConfig.SafeAreaVertices[0];

            if (NWGame.Session.Avatar != null)
            {
                vertices = NWGame.Session.Avatar.DrawToken(gameTime, vertices, false);
            }

            // Companion tokens appear only on the earth plane with character switching enabled. The
            // current avatar and avatars on another plane are skipped.
            if (NWGame.Session.CurrentPlane == NineWitches.Plane.Earth && NWGame.Session.GameplayOptions.HasFlag(GameplayOptions.SwitchCharacter) && NWGame.Session.Avatars.Count > 0)
            {
                for (var index = 0; index < NWGame.Session.Avatars.Count; index++)
                {
                    if (!NWGame.Session.Avatars[index].IsCurrentAvatar && NWGame.Session.Avatars[index].IsInCurrentPlane)
                    {
                        vertices = NWGame.Session.Avatars[index].DrawToken(gameTime, vertices, true);
                    }
                }
            }
        }
    }
}
