/*
 * A jittering book prop for scripts, linked to an optional AntiRegimeBook whose color and coin
 * reward it exposes. TurnOn saves the current position and starts small position and scale tweens.
 * TurnOff clears all tweens and restores that saved position, so TurnOn has to come first.
 * MoveCoinsToAvatar pays out the reward and detaches the linked book.
 */
using Microsoft.Xna.Framework;
using NineWitches.InventoryObjects;
using NineWitches.VisualEffects;
using SylaTo.Scripting;
using TinyEngine;

namespace NineWitches.Props
{
    [TinyEntity]
    public sealed class Flammenbuch : InteractiveThing
    {
        Vector2 originalPosition;

        public Flammenbuch(string name) : base(name) { }

        [TinyProperty(CodingContext.Any)]
        public AntiRegimeBook Book { get; set; }

        [TinyProperty(CodingContext.Any)]
        public AntiRegimeBookColor BookColor => this.Book == null ? AntiRegimeBookColor.None : this.Book.BookColor;

        /// <summary>
        /// Without a linked book, the reward defaults to 10 coins.
        /// </summary>
        [TinyProperty(CodingContext.Any)]
        public int Coins => this.Book == null ? 10 : this.Book.CoinReward;

        [TinyMethod(CodingContext.Execution)]
        public void MoveCoinsToAvatar()
        {
            // Nothing is paid when there is no avatar or the reward is zero or negative. Otherwise
            // the session coin amount grows by Coins, for example 10 when no book is linked.
            if (NWGame.Session.Avatar != null && this.Coins > 0)
            {
                NWGame.Session.Coin.Amount += this.Coins;
                this.Book?.Unparent();
            }
        }
        [TinyMethod(CodingContext.Execution)]
        public override void ShakeHorizontally() => this.ShakeHorizontallyCore(new Vector2(0.5f), 66, 10);

        [TinyMethod(CodingContext.Execution)]
        public void ShowSmoke()
        {
            var effect = new FlammenbuchSmokeEffect();
            effect.Start(this, new Vector2(10));
            effect.DrawOrder = VisualEffectDrawOrder.Back;
            this.AddVisualEffect(effect);
        }
        [TinyMethod(CodingContext.Execution)]
        public void TurnOff()
        {
            this.Tweens.Clear();
            this.Position = this.originalPosition;
            this.Scale = Vector2.One;
        }
        [TinyMethod(CodingContext.Execution)]
        public void TurnOn()
        {
            this.originalPosition = this.Position;
            // X moves by half a unit and the scale shrinks to 99%, giving a slight jitter and
            // pulse.
            this.Tweens.PositionXTween = FloatTween.StartNew(TweenStyle.Linear, this.PositionX, this.PositionX + 0.5f, 66, -1);
            this.Tweens.ScaleTween = Vector2Tween.StartNew(TweenStyle.Linear, Vector2.One, Vector2.One * 0.99f, 140, -1);
        }
    }
}
