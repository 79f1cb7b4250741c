/*
 * Runs the reliquary close-up puzzle. A dark bead and a white bead step around an 18-slot ring of
 * screen positions, and the reliquary opens when the white bead sits in slot 0 and the dark bead
 * in slot 1. OnHandleInput changes a bead's Index, and MoveBead then tweens its sprite to that
 * slot. OnBeadMoved checks for the solution when the slide ends; on success it starts a shake
 * whose completion calls OpenReliquary. The open and key flags live on the session's Reliquary,
 * and OnInvalidate refreshes the image and pickup prompt from them. Bead slots are read from the
 * Reliquary in OnLoadContent and written back in OnUnloadContent, so the puzzle resumes where it
 * was left.
 */
namespace NineWitches.UI
{
    using System;
    using System.Globalization;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using NineWitches.InventoryObjects;
    using TinyEngine;

    public sealed class UIReliquary : HUDScene
    {
        /// <summary>
        /// Prepended to every atlas image name used here, e.g. "Reliquary-Background" or
        /// "Reliquary-Open".
        /// </summary>
        private const string reliquarySuffix = "Reliquary-";
        private static readonly InputBinding interactBinding = NWGame.GetInputBinding(GameInputBinding.Interact);
        /// <summary>
        /// Down and Up move the dark bead clockwise and counter-clockwise, and Right and Left do
        /// the same for the white bead; OnHandleInput maps the left stick to the same four
        /// directions.
        /// </summary>
        private static readonly InputBinding moveDarkBeadCW = NWGame.GetInputBinding(GameInputBinding.KeyboardArrowDown);
        private static readonly InputBinding moveDarkBeadCCW = NWGame.GetInputBinding(GameInputBinding.KeyboardArrowUp);
        private static readonly InputBinding moveWhiteBeadCW = NWGame.GetInputBinding(GameInputBinding.KeyboardArrowRight);
        private static readonly InputBinding moveWhiteBeadCCW = NWGame.GetInputBinding(GameInputBinding.KeyboardArrowLeft);
        /// <summary>
        /// Slot centres of the bead ring, indexed by Bead.Index, which wraps within 0..17. Slots 0
        /// and 1 sit four pixels apart at the top and form the unlock pair. The remaining slots run
        /// clockwise on screen from there, so increasing the index moves a bead clockwise.
        /// </summary>
        private static readonly Vector2[] positions = new[]
        {
            new Vector2(169, 42), new Vector2(173, 42), new Vector2(193, 45), new Vector2(207, 57),
            new Vector2(217, 76), new Vector2(221, 94), new Vector2(219, 114), new Vector2(212, 133), new Vector2(200, 146),
            new Vector2(183, 156), new Vector2(166, 157), new Vector2(149, 150), new Vector2(135, 138), new Vector2(126, 121),
            new Vector2(122, 101), new Vector2(124, 81), new Vector2(133, 62), new Vector2(148, 47)
        };

        private readonly UIControlLabel buttonInteract;
        private readonly UIControlLabel buttonMove;
        private readonly ImageSprite background = new ImageSprite(NWGame.UIAtlas.GetImage(reliquarySuffix + "Background"));
        /// <summary>
        /// Index 0 plays when a bead starts moving, and index 1 when it lands without solving the
        /// puzzle. Entries may be null, so every play is null-conditional.
        /// </summary>
        private readonly SoundCue[] beadSounds = new SoundCue[2];
        private readonly Bead darkBead = new Bead(NWGame.UIAtlas.GetImage(reliquarySuffix + "DarkBead"));

        /// <summary>
        /// Drawn only when the reliquary is open and still holds the key.
        /// </summary>
        private readonly ImageSprite key = new ImageSprite(NWGame.UIAtlas.GetImage(reliquarySuffix + "Key"))
        {
            Degrees = 25,
            Position = new Vector2(175, 56)
        };

        private readonly ImageSprite light = new ImageSprite(NWGame.UIAtlas.GetImage(reliquarySuffix + "Light"));
        private readonly ImageSprite reliquaryBorder = new ImageSprite(NWGame.UIAtlas.GetImage(reliquarySuffix + "Border"));
        private readonly ImageSprite reliquaryImage = new ImageSprite();
        /// <summary>
        /// The left stick acts as four direction buttons for bead moves, with an auto-repeat rate
        /// of 300.
        /// </summary>
        private readonly StickAnalogButton stickButton = new StickAnalogButton(AnalogButtonSide.Left)
        {
            AutoRepeatRate = 300
        };

        private readonly Bead whiteBead = new Bead(NWGame.UIAtlas.GetImage(reliquarySuffix + "WhiteBead"));

        /// <summary>
        /// The Back binding closes the scene. Both prompts share one screen position because
        /// DrawCustomButtons shows at most one of them: the move hint while closed, or the pickup
        /// prompt while open.
        /// </summary>
        public UIReliquary()
            : base(GameInputBinding.Back, HUDSceneSettings.PauseScene | HUDSceneSettings.Closeup | HUDSceneSettings.Background)
        {
            this.buttonInteract = this.CreateButton(GameInputBinding.Interact);
            this.buttonMove = this.CreateButton(GameInputBinding.MenuNavigation);
            this.buttonMove.Text = TextRepositoryHelper.EncodeSentenceKey(Sentence.MoveBeads);
            this.buttonMove.Position = this.buttonInteract.Position;
        }

        /// <summary>
        /// Checked right after an Index step to detect landing on the other bead, which the move
        /// handlers then skip past.
        /// </summary>
        private bool AreBeadsAtSamePosition => this.whiteBead.Index == this.darkBead.Index;

        /// <summary>
        /// Called after the sprite batch has ended in OnDraw, and only when CanDrawButtons allows.
        /// </summary>
        private void DrawCustomButtons(GameTime gameTime)
        {
            if (Reliquary.IsOpen)
            {
                if (Reliquary.HasKey)
                {
                    this.buttonInteract.Draw(gameTime);
                }
            }
            else
            {
                this.buttonMove.Draw(gameTime);
            }
        }

        /// <summary>
        /// The bead's Index must already hold the target slot. The start sound plays immediately,
        /// and OnBeadMoved runs when the slide ends.
        /// </summary>
        private void MoveBead(Bead bead)
        {
            bead.Move(bead.Index, this.OnBeadMoved);
            this.beadSounds[0]?.Play();
        }

        private void OnBeadMoved()
        {
            // Solved state. Because of the stepping rules in OnHandleInput, slot 0 can only be
            // reached moving clockwise and slot 1 only counter-clockwise, so the white bead must
            // arrive with Right and the dark bead with Up.
            if (this.whiteBead.Index == 0 && this.darkBead.Index == 1)
            {
                InputEngine.Vibrate(NWGame.PlayerIndex, 1000, 0.3f, 0.3f);
                // Input is suspended for 1320 ms while the closed image and border shake, and the
                // image tween's completion calls OpenReliquary. Shaking both beads replaces their
                // position tweens.
                InputEngine.Suspend(1320);
                this.reliquaryImage.Tweens.PositionTween = Vector2Tween.StartNew(TweenStyle.Linear, Vector2.Zero, Vector2.One, 66, 8, this.OpenReliquary);
                this.reliquaryBorder.Tweens.PositionTween = Vector2Tween.StartNew(TweenStyle.Linear, Vector2.Zero, Vector2.One, 66, 8);
                this.darkBead.Shake(20);
                this.whiteBead.Shake(20);
                NWGame.Session.Location.ContentLibrary.LoadSoundCue("UnlockDoor", SoundCategory.FX)?.PopInstance()?.Play();
                this.Invalidate();
            }
            else
            {
                this.beadSounds[1]?.Play();
            }
        }

        /// <summary>
        /// Completion callback of the image shake. It sets the persistent open flag, and Invalidate
        /// swaps in the open image; from then on OnDraw no longer draws the beads or the border.
        /// </summary>
        private void OpenReliquary()
        {
            Reliquary.IsOpen = true;
            InputEngine.Vibrate(NWGame.PlayerIndex, 200, 0.7f, 0.7f);
            SoundHelper.Play(SoundCueName.LockOpen);
            this.Invalidate();
        }

        /// <summary>
        /// All puzzle state read here lives on the session, so it outlives this scene.
        /// </summary>
        private static Reliquary Reliquary => NWGame.Session.Reliquary;

        protected override void OnDraw(GameTime gameTime)
        {
            // Layering from back to front: background, reliquary image, then either the key (open)
            // or the beads and border (closed), with the light on top.
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            this.background.Draw(gameTime);
            this.reliquaryImage.Draw(gameTime);

            if (Reliquary.IsOpen)
            {
                if (Reliquary.HasKey)
                {
                    this.key.Draw(gameTime);
                }
            }
            else
            {
                // A moving bead that overlaps the other bead is skipped for that frame, unless the
                // other bead's Index is between 0 and 1. The dark bead check below mirrors this
                // rule with the roles swapped.
                if (!this.whiteBead.IsMoving || !this.whiteBead.HitTest(this.darkBead) || GameHelper.IsBetween(this.darkBead.Index, 0, 1))
                {
                    this.whiteBead.Draw(gameTime);
                }

                if (!this.darkBead.IsMoving || !this.whiteBead.HitTest(this.darkBead) || GameHelper.IsBetween(this.whiteBead.Index, 0, 1))
                {
                    this.darkBead.Draw(gameTime);
                }

                this.reliquaryBorder.Draw(gameTime);
            }

            this.light.Draw(gameTime);
            SpriteBatchHelper.End();

            if (this.CanDrawButtons)
            {
                this.DrawCustomButtons(gameTime);
            }

            base.OnDraw(gameTime);
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            // A non-null Text means the prompt is set, which OnInvalidate only does while the
            // reliquary holds the key, so the key can be taken once.
            if (Reliquary.IsOpen && this.buttonInteract.Text != null && interactBinding.IsPressed(NWGame.PlayerIndex))
            {
                SoundHelper.Play(SoundCueName.Pickup);
                Reliquary.HasKey = false;
                NWGame.Session.Avatar.Inventory.Add(NWGame.Session.ReliquaryKey);
                this.Invalidate();
                return InputHandleResult.Handled;
            }

            // Bead moves are ignored while either bead is still tweening. Each call handles at
            // most one direction, tested in the order dark clockwise, dark counter-clockwise,
            // white clockwise, white counter-clockwise.
            if (!Reliquary.IsOpen && !this.darkBead.IsMoving && !this.whiteBead.IsMoving)
            {
                if (moveDarkBeadCW.IsPressed() || this.stickButton.IsDown(NWGame.PlayerIndex))
                {
                    // Clockwise step: from slot 0 it jumps to 2, then skips over the other bead,
                    // then bumps off slot 1, so a bead never lands on slot 1 going clockwise.
                    // Example: dark at 17 and white at 0 gives 18, which wraps to 0; that equals
                    // white, so 1, and 1 becomes 2.
                    this.darkBead.Index += this.darkBead.Index == 0 ? 2 : 1;

                    if (this.AreBeadsAtSamePosition)
                    {
                        this.darkBead.Index++;
                    }

                    if (this.darkBead.Index == 1)
                    {
                        this.darkBead.Index++;
                    }

                    this.MoveBead(this.darkBead);
                    return InputHandleResult.Handled;
                }

                if (moveDarkBeadCCW.IsPressed() || this.stickButton.IsUp(NWGame.PlayerIndex))
                {
                    // Counter-clockwise step mirrors this: from slot 1 it jumps two (to -1, which
                    // wraps to 17), skips the other bead, and never lands on slot 0. Example: dark
                    // at 2 and white at 1 gives 1; that equals white, so 0, and 0 steps to -1,
                    // which wraps to 17.
                    this.darkBead.Index -= this.darkBead.Index == 1 ? 2 : 1;

                    if (this.AreBeadsAtSamePosition)
                    {
                        this.darkBead.Index--;
                    }

                    if (this.darkBead.Index == 0)
                    {
                        this.darkBead.Index--;
                    }

                    this.MoveBead(this.darkBead);
                    return InputHandleResult.Handled;
                }

                if (moveWhiteBeadCW.IsPressed() || this.stickButton.IsRight(NWGame.PlayerIndex))
                {
                    // Same clockwise rule as for the dark bead, with the roles of the two beads
                    // swapped.
                    this.whiteBead.Index += this.whiteBead.Index == 0 ? 2 : 1;

                    if (this.AreBeadsAtSamePosition)
                    {
                        this.whiteBead.Index++;
                    }

                    if (this.whiteBead.Index == 1)
                    {
                        this.whiteBead.Index++;
                    }

                    this.MoveBead(this.whiteBead);
                    return InputHandleResult.Handled;
                }

                if (moveWhiteBeadCCW.IsPressed() || this.stickButton.IsLeft(NWGame.PlayerIndex))
                {
                    // Same counter-clockwise rule as for the dark bead, with the roles of the two
                    // beads swapped.
                    this.whiteBead.Index -= this.whiteBead.Index == 1 ? 2 : 1;

                    if (this.AreBeadsAtSamePosition)
                    {
                        this.whiteBead.Index--;
                    }

                    if (this.whiteBead.Index == 0)
                    {
                        this.whiteBead.Index--;
                    }

                    this.MoveBead(this.whiteBead);
                    return InputHandleResult.Handled;
                }
            }

            return base.OnHandleInput(gameTime);
        }

        protected override void OnInvalidate()
        {
            base.OnInvalidate();

            var imageName = reliquarySuffix + (Reliquary.IsOpen ? "Open" : "Closed");
            this.reliquaryImage.Image = NWGame.UIAtlas.GetImage(imageName);

            // The prompt text also acts as the pickup switch tested in OnHandleInput.
            if (Reliquary.HasKey)
            {
                this.buttonInteract.Text = TextRepositoryHelper.EncodeSentenceKey(Sentence.PickupKey);
            }
            else
            {
                this.buttonInteract.Text = null;
            }
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();

            // A value of -1 on the Reliquary means no saved slot, so the beads start at slots 15
            // and 5. Prepare then snaps each sprite onto its slot without a tween.
            this.darkBead.Index = Reliquary.DarkBeadIndex == -1 ? 15 : Reliquary.DarkBeadIndex;
            this.whiteBead.Index = Reliquary.WhiteBeadIndex == -1 ? 5 : Reliquary.WhiteBeadIndex;
            this.darkBead.Prepare();
            this.whiteBead.Prepare();

            // Reuses Bead1 and Bead2 when the location's content library already has them, and
            // otherwise loads them as effects.
            for (int index = 0; index < this.beadSounds.Length; index++)
            {
                var soundName = "Bead" + (index + 1).ToString(CultureInfo.InvariantCulture);
                var sound = NWGame.Session.Location.ContentLibrary.GetSoundCue(soundName);

                if (sound == null)
                {
                    this.beadSounds[index] = NWGame.Session.Location.ContentLibrary.LoadSoundCue("Bead" + (index + 1).ToString(CultureInfo.InvariantCulture), SoundCategory.FX);
                }
                else
                {
                    this.beadSounds[index] = sound;
                }
            }

            // Sets the open or closed image and the prompt before the first draw.
            this.Invalidate();
            SoundHelper.Play(SoundCueName.ItemOut);
        }

        protected override void OnUnloadContent()
        {
            // Saved indices always fall within 0..17 because the setter wraps, so they never
            // collide with the -1 marker read in OnLoadContent.
            Reliquary.DarkBeadIndex = this.darkBead.Index;
            Reliquary.WhiteBeadIndex = this.whiteBead.Index;
            base.OnUnloadContent();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // Updating the bead and image sprites advances their tweens, which is what eventually
            // fires OnBeadMoved and OpenReliquary.
            this.buttonInteract.Update(gameTime);
            this.darkBead.Update(gameTime);
            this.whiteBead.Update(gameTime);
            this.reliquaryBorder.Update(gameTime);
            this.reliquaryImage.Update(gameTime);
            this.stickButton.Update(gameTime);
            this.buttonMove.Update(gameTime);
            base.OnUpdate(gameTime);
        }

        /// <summary>
        /// A single bead: a sprite plus its logical ring slot. Index changes instantly, and the
        /// sprite only follows when Move or Prepare is called.
        /// </summary>
        private sealed class Bead : GameObject
        {
            private readonly ImageSprite beadSprite = new ImageSprite();
            private int index;

            internal Bead(AtlasImage image) => this.beadSprite.Image = image;

            protected override void OnDraw(GameTime gameTime) => this.beadSprite.Draw(gameTime);

            protected override void OnUpdate(GameTime gameTime) => this.beadSprite.Update(gameTime);

            internal bool HitTest(Bead bead) => this.beadSprite.HitTest(bead.beadSprite);

            /// <summary>
            /// Slots 0 and 1 are the unlock pair.
            /// </summary>
            internal bool IsAtSecretPosition => this.index == 0 || this.index == 1;

            /// <summary>
            /// True while any position tween is set, which covers a Shake as well as a slide.
            /// </summary>
            internal bool IsMoving => this.beadSprite.Tweens.PositionTween != null;

            /// <summary>
            /// Slots 2 and 17 lie on either side of the unlock pair.
            /// </summary>
            internal bool IsBesideSecretPosition => this.index == 2 || this.index == positions.Length - 1;

            /// <summary>
            /// Slides from the sprite's current position to positions[slotIndex] with ease-in-out
            /// over 400 ms, then calls onMoved. A 200 ms scale tween toward 0.6 runs alongside.
            /// </summary>
            internal void Move(int slotIndex, Action onMoved)
            {
                this.beadSprite.Tweens.PositionTween = Vector2Tween.StartNew(
                    TweenStyle.QuadraticEaseInOut,
                    this.beadSprite.Position,
                    positions[slotIndex],
                    400,
                    onMoved);

                this.beadSprite.Tweens.ScaleTween = Vector2Tween.StartNew(
                    TweenStyle.QuadraticEaseInOut,
                    Vector2.One,
                    Vector2.One * 0.6f,
                    200,
                    2);
            }

            internal void Prepare() => this.beadSprite.Position = positions[this.index];

            /// <summary>
            /// Replaces any position tween with a one-pixel horizontal jitter of 66 ms steps,
            /// passing bounceCount through to the tween. It has no callback, so it never triggers
            /// OnBeadMoved.
            /// </summary>
            internal void Shake(int bounceCount = 4) =>
                this.beadSprite.Tweens.PositionTween = Vector2Tween.StartNew(
                    TweenStyle.Linear,
                    this.beadSprite.Position,
                    this.beadSprite.Position + Vector2.UnitX,
                    66,
                    bounceCount);

            internal int Index
            {
                get => this.index;

                // Setting the current value does nothing. Out-of-range values wrap by one lap
                // only: anything at or above 18 becomes 0, and anything negative becomes 17. This
                // covers the ±1 and ±2 steps the move handlers make, e.g. 17 + 1 → 0 and 1 − 2 →
                // 17.
                set
                {
                    if (value != this.index)
                    {
                        this.index = value;

                        if (this.index >= positions.Length)
                        {
                            this.index = 0;
                        }
                        else if (this.index < 0)
                        {
                            this.index = positions.Length - 1;
                        }
                    }
                }
            }
        }
    }
}
