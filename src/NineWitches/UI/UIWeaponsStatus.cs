/*
 * Shows the equipped weapon's icon in the safe area's bottom-left corner, with an ammo count
 * beside it. OnUpdate invalidates when the equipped item changes or its Count differs from the
 * last seen value. OnInvalidate then reloads the icon, text and colour, and OnDraw renders only
 * while a weapon is equipped.
 */
#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;
using NineWitches;

#endregion

namespace NineWitches.UI
{
    public sealed class UIWeaponsStatus : UIComponent
    {
        private readonly TextSprite ammoText = new TextSprite(SpriteFonts.Outlined) { PivotOrigin = RectanglePoint.LeftBottom, Scale = ScaleInfo.AmmoMeter * SpriteFonts.ScaleFactor };
        private readonly ImageSprite icon = new ImageSprite() { PivotOrigin = RectanglePoint.LeftBottom };
        private int lastKnownAmount;
        private NineWitches.Items.Weapon weapon;

        public UIWeaponsStatus()
        {
            // Invalidating here resolves the weapon before the first update or draw.
            Invalidate();
        }              

        protected override void OnDraw(GameTime gameTime)
        {
            if (weapon != null)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);

                icon.Draw(gameTime);

                SpriteBatchHelper.End();

                // The icon uses a point-clamp batch and the text a separate linear-clamp batch.
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);

                if (!ammoText.IsEmpty)
                {
                    ammoText.Draw(gameTime);
                }

                SpriteBatchHelper.End();
            }
        }        

        protected override void OnInvalidate()
        {
            weapon = NWGame.Session.Avatar?.Item as NineWitches.Items.Weapon;

            if (weapon == null) return;

            icon.Image = NWGame.UIAtlas.GetImage($"{weapon.Name}Icon");

            icon.Position = GameConfig.SafeArea.GetPoint(RectanglePoint.LeftBottom);

            // With a MaximumCount of 10, a Count of 0 uses the empty colour, 5 to 10 the normal
            // colour, and 1 to 4 the low colour.
            if (weapon.Count == 0)
            {
                ammoText.Color = ColorPalette.AmmoEmpty;
            }
            else if (weapon.Count >= weapon.MaximumCount / 2)
            {
                ammoText.Color = ColorPalette.Text;
            }
            else
            {
                ammoText.Color = ColorPalette.AmmoLow;
            }

            // Only weapons that degrade show an amount.
            ammoText.Text = weapon.AllowDegradation ? weapon.DisplayAmount : null;

            // The text is placed before IconOffset is applied, so the offset moves only the icon.
            ammoText.Position = icon.BoundingBox.GetPoint(RectanglePoint.RightBottom, -5, 0);

            lastKnownAmount = weapon.Count;

            icon.Position += weapon.IconOffset;

        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // Compares references, so swapping to another item or unequipping triggers a reload.
            if (NWGame.Session.Avatar?.Item != weapon)
            {
                Invalidate();

                return;
            }

            if (weapon != null && weapon.Count != lastKnownAmount)
            {
                Invalidate();
            }
        }
    }
}
