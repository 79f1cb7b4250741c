/*
 * Chapter transition screen with no HUD. It shows the current chapter's number and name at the
 * screen centre, with an ornament above and a flipped copy below, while a vignette slides across.
 * The constructor sizes and places the text. OnLoadContent loads the text for the session's
 * chapter, positions the ornaments around it and starts the vignette tween. OnUpdate advances the
 * sprites.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Locations {
    /// <summary>
    /// A <see cref="Location"/> to show the chapter transition.
    /// </summary>
    [TinyEntity]
    public sealed class ChapterLocation : Location {

        private readonly ImageSprite vignette = new ImageSprite(NWGame.UIAtlas.SlideVignette);
        private readonly TextSprite chapterNumberText = new TextSprite(SpriteFonts.Bold) {
            Color = ColorPalette.ChapterText,
            PivotOrigin = RectanglePoint.Bottom,
            PositionX = GameConfig.VirtualCenter.X
        };
        private readonly TextSprite chapterNameText = new TextSprite(SpriteFonts.Regular) {
            Color = ColorPalette.Text,
            PivotOrigin = RectanglePoint.Middle,
            PositionX = GameConfig.VirtualCenter.X
        };
        private readonly ImageSprite topOrnament = new ImageSprite(NWGame.UIAtlas.ChapterOrnament) {
            PivotOrigin = RectanglePoint.Bottom
        };
        /// <summary>
        /// Flipped vertically so it mirrors the top ornament below the text.
        /// </summary>
        private readonly ImageSprite bottomOrnament = new ImageSprite(NWGame.UIAtlas.ChapterOrnament) {
            Effects = SpriteEffects.FlipVertically,
            PivotOrigin = RectanglePoint.Top
        };

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Name.</param>
        public ChapterLocation(string name) : base(name) {
            AtlasPath = "";
            var fontScale = SpriteFonts.ScaleFactor;
            // Caps the font scale at 2, so a scale factor of 3 still gives 2 times the base text
            // scale.
            if (fontScale > 2) {
                fontScale = 2;
            }
            chapterNameText.Scale = ScaleInfo.ChapterName * fontScale;
            chapterNumberText.Scale = ScaleInfo.ChapterNumber * fontScale;
            // Its bottom pivot sits 5 units above centre, placing the number just above the name.
            chapterNumberText.Position = GameConfig.VirtualCenter + new Vector2(0, -5);
            chapterNameText.Position = GameConfig.VirtualCenter;
        }

        /// <summary>
        /// Disable the drawing of the HUD.
        /// </summary>
        /// <param name="gameTime">The current <see cref="GameTime"/>.</param>
        protected override void DrawHUD(GameTime gameTime) {
        }

        protected override void OnDrawGameplayAreaCompleted(GameTime gameTime) {
            // The text is drawn with linear sampling so scaled fonts stay smooth.
            SpriteBatchHelper.Begin(SpriteBatchCamera.Room, SamplerState.LinearClamp);
            chapterNumberText.Draw(gameTime);
            chapterNameText.Draw(gameTime);
            SpriteBatchHelper.End();

            // A second batch uses point sampling for the ornaments and vignette, keeping their
            // pixels sharp.
            SpriteBatchHelper.Begin(SpriteBatchCamera.Room, SamplerState.PointClamp);
            topOrnament.Draw(gameTime);
            bottomOrnament.Draw(gameTime);
            vignette.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        /// <summary>
        /// Load all the text content, and start the animations.
        /// </summary>
        /// <remarks>This method is automatically executed once when the <see cref="Room"/> becomes the current active <see cref="Room"/> in the <see cref="Game.Rooms"/> stack.</remarks>
        protected override void OnLoadContent() {
            base.OnLoadContent();
            // Text is assigned before the ornaments are placed, because their positions come from
            // the text bounding boxes.
            chapterNumberText.Text = TextRepository.GetValue($"Chapters.{NWGame.Session.Chapter}.Number");
            chapterNameText.Text = TextRepository.GetValue($"Chapters.{NWGame.Session.Chapter}.Name");
            vignette.Position = Vector2.Zero;
            // Slides the vignette right from the origin by its own width over 6000 ms.
            vignette.Tweens.PositionXTween = FloatTween.StartNew(TweenStyle.Linear, 0, vignette.BoundingBox.Width, 6000);
            // The top ornament sits 4 units above the number text and the bottom ornament 4 units
            // below the name text.
            topOrnament.Position = chapterNumberText.BoundingBox.GetPoint(RectanglePoint.Top, 0, -4);
            bottomOrnament.Position = chapterNameText.BoundingBox.GetPoint(RectanglePoint.Bottom, 0, 4);
        }

        protected override void OnUpdate(GameTime gameTime) {
            base.OnUpdate(gameTime);
            // Updating the sprites advances their tweens, including the vignette slide.
            chapterNumberText.Update(gameTime);
            chapterNameText.Update(gameTime);
            vignette.Update(gameTime);
        }
    }
}
