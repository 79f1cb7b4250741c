/*
 * Keeps named text sprites shown over the game, keyed by string through a custom comparer. Show
 * builds a sprite and stores it under its name, and Hide fades a stored sprite out and then
 * removes it. Update and Draw pass each frame's time to every stored sprite in key order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using TinyEngine;


namespace NineWitches
{
    public sealed class OverlayTextManager
    {
        /// <summary>
        /// Values are read by index in sorted-key order, so the comparer decides the order in which
        /// overlays are updated and drawn.
        /// </summary>
        readonly SortedList<string, TextSprite> textOverlays = new SortedList<string, TextSprite>(new AOT_StringComparer());

        internal void Clear()
            => textOverlays.Clear();

        internal int Count { get => textOverlays.Count; }

        internal void Draw(GameTime gameTime)
        {
            if (textOverlays.Count > 0)
            {
                for (int i = 0; i < textOverlays.Values.Count; i++)
                {
                    textOverlays.Values[i].Draw(gameTime);
                }
            }
        }

        internal void Hide(string name, int fadeOutDuration)
        {
            if (textOverlays.TryGetValue(name, out TextSprite txtSprite))
            {
                // The fade starts from the sprite's current color. When it completes, the callback
                // removes the entry by name. An unknown name does nothing.
                txtSprite.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.CubicEaseIn, txtSprite.Color, Color.Transparent, fadeOutDuration, () =>
                {
                    textOverlays.Remove(name);
                });
            }
        }

        /// <summary>
        /// Same as the full overload with no fade-in, zero velocity and a maximum width of 0.
        /// </summary>
        internal TextSprite Show(string name, string text, SpriteFont font, RectanglePoint pivotOrigin, Vector2 position, Color color, Vector2 scale)
            => Show(name, text, font, pivotOrigin, position, color, 0, Vector2.Zero, scale, 0);

        internal TextSprite Show(string name, string text, SpriteFont font, RectanglePoint pivotOrigin, Vector2 position, Color color, int fadeDuration, Vector2 velocity, Vector2 scale, int maximumWidth)
        {
            TextSprite textOverlay = new TextSprite(font)
            {
                MaximumWidth = maximumWidth,
                PivotOrigin = pivotOrigin,
                Position = position,
            };

            // The caller's scale is multiplied by the shared font factor. For example, scale (1,1)
            // with factor 2 gives (2,2).
            textOverlay.Scale = scale * SpriteFonts.ScaleFactor;

            textOverlay.Text = text;
            textOverlay.Velocity = velocity;

            // A positive duration tweens from transparent to the target color. Zero or a negative
            // value sets the color at once.
            if (fadeDuration > 0)
            {
                textOverlay.Tweens.ColorTween = ColorTween.StartNew(TweenStyle.CubicEaseIn, Color.Transparent, color, fadeDuration);
            }
            else
            {
                textOverlay.Color = color;
            }

            // Indexer assignment replaces any overlay already stored under this name instead of
            // throwing as Add would.
            textOverlays[name] = textOverlay;

            return textOverlay;
        }

        internal void Update(GameTime gameTime)
        {
            if (textOverlays.Count > 0)
            {
                for (int i = 0; i < textOverlays.Values.Count; i++)
                {
                    textOverlays.Values[i].Update(gameTime);
                }
            }
        }
    }
}
