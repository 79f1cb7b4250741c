/*
 * Shows the avatar's inventory as a paged strip of nine slots. The player can move the selection
 * across slots and pages, examine the selected object, or use it on the avatar's current
 * interactive target. Refresh copies the inventory into objects and splits the stored absolute
 * index into a page and an in-page slot; ReloadPageObjects then fills pageObjects with the nine
 * entries of that page. OnInvalidate rebuilds the name label and secondary button for the selected
 * object, and OnDraw positions the slots and lays out the context menu around the selected one.
 * OnUpdate drives the fade-in and a periodic shake, and OnUnloadContent writes the absolute index
 * back to the avatar.
 */
#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using SylaTo;
using SylaTo.Scripting;
using TinyEngine;

#endregion

namespace NineWitches.UI
{
    public sealed class UIInventory : HUDScene
    {
        /// <summary>
        /// Gap in pixels between slots, added to SlotWidth when stepping to the next slot;
        /// DrawPageBullets also uses it.
        /// </summary>
        private const int CellSpacing = 1;
        private const int FadeTweenDuration = 300;
        /// <summary>
        /// Page size; after a reload pageObjects holds exactly this many entries, and an absolute
        /// inventory index is CurrentPage * SlotsPerPage + selectedIndex.
        /// </summary>
        private const int SlotsPerPage = 9;
        /// <summary>
        /// Only used in OnInvalidate to lift the labels above the container's bottom edge.
        /// </summary>
        private const int SlotHeight = 14;

        /// <summary>
        /// With CellSpacing each slot steps 21 px, so nine slots starting at x = 76 put the last
        /// one at 76 + 8 * 21 = 244.
        /// </summary>
        private const int SlotWidth = 20;

        private static readonly InputBinding examineBinding = NWGame.GetInputBinding(GameInputBinding.ExamineInventoryObject);

        private static readonly InputBinding useBinding = NWGame.GetInputBinding(GameInputBinding.UseInventoryObject);
        
        private static readonly InputBinding nextObjectBinding = NWGame.GetInputBinding(GameInputBinding.NextInventoryObject);
        
        private static readonly InputBinding previousObjectBinding = NWGame.GetInputBinding(GameInputBinding.PreviousInventoryObject);

        /// <summary>
        /// Captured from the avatar in OnLoadContent; null disables the use-with action and greys
        /// the secondary button.
        /// </summary>
        private InteractiveThing interactiveTarget;

        /// <summary>
        /// Set when examine is pressed, which hides both buttons and drops the name label; OnUpdate
        /// clears it once the session allows interactions again.
        /// </summary>
        private bool isExamining;

        /// <summary>
        /// Count of non-null entries on the current page, used by the right stick to land on the
        /// last object of the last page.
        /// </summary>
        private int objectsInPage;

        /// <summary>
        /// Slot within the current page (0 to SlotsPerPage - 1), not an index into objects.
        /// </summary>
        private int selectedIndex = 0;

        /// <summary>
        /// Milliseconds left before the next shake starts; it counts down only while the shake
        /// tween is idle.
        /// </summary>
        private int shakeInterval;

        private const int shakeIntervalDuration = 1500;

        /// <summary>
        /// Every other layout position (amount text, arrows, labels) is derived from this sprite's
        /// bounding box, so it must be positioned first.
        /// </summary>
        private readonly ImageSprite container = new ImageSprite(NWGame.UIAtlas.InventoryContainer) { PivotOrigin = RectanglePoint.Bottom, PositionX = 160, PositionY = GameConfig.SafeArea.Bottom - 2 };

        private readonly UIControlLabel examineButton = UIControlLabel.CreateSmallButton(GameInputBinding.ExamineInventoryObject, RectanglePoint.Bottom, true);

        private readonly TextSprite objectAmountText = new TextSprite(SpriteFonts.Outlined) { Color = ColorPalette.Text, IsLocalizable = false, PivotOrigin = RectanglePoint.Bottom, Scale = ScaleInfo.TextInventoryObjectAmount };

        private readonly TextSprite objectNameText = new TextSprite(SpriteFonts.Outlined) { Color = ColorPalette.InventoryObjectLabel, PivotOrigin = RectanglePoint.Bottom, Scale = ScaleInfo.TextInventoryObjectName * SpriteFonts.ScaleFactor };

        /// <summary>
        /// Snapshot of every InventoryObject the avatar carries, in inventory order, retaken on
        /// each Refresh.
        /// </summary>
        private readonly List<InventoryObject> objects = new List<InventoryObject>();

        private readonly ImageSprite pageBullet = new ImageSprite(NWGame.UIAtlas.InventoryPageBullet) { PivotOrigin = RectanglePoint.Bottom, PositionY = GameConfig.SafeArea.Bottom };

        private readonly ImageSprite pageBulletEmpty = new ImageSprite(NWGame.UIAtlas.InventoryPageBulletEmpty) { PivotOrigin = RectanglePoint.Bottom, PositionY = GameConfig.SafeArea.Bottom };

        /// <summary>
        /// Null entries only trail the real objects, which is why the draw and update loops stop at
        /// the first null.
        /// </summary>
        private readonly List<InventoryObject> pageObjects = new List<InventoryObject>();

        /// <summary>
        /// The left stick steps between slots and the right stick flips whole pages; AutoRepeatRate
        /// sets the repeat interval while the stick is held.
        /// </summary>
        private readonly StickAnalogButton leftStickButton = new StickAnalogButton(AnalogButtonSide.Left) { AutoRepeatRate = 200 };

        private readonly StickAnalogButton rightStickButton = new StickAnalogButton(AnalogButtonSide.Right) { AutoRepeatRate = 300 };

        private readonly ImageSprite leftArrow = new ImageSprite(NWGame.UIAtlas.InventoryLeftArrow) { PivotOrigin = RectanglePoint.Right };

        private readonly ImageSprite rightArrow = new ImageSprite(NWGame.UIAtlas.InventoryRightArrow) { PivotOrigin = RectanglePoint.Left };

        private readonly UIControlLabel secondaryButton = UIControlLabel.CreateSmallButton(GameInputBinding.None, RectanglePoint.LeftBottom, true);

        private readonly ImageSprite shade = new ImageSprite(NWGame.UIAtlas.BottomLayerShade) { PivotOrigin = RectanglePoint.Top, PositionX = GameConfig.VirtualCenter.X, PositionY = 130 };

        private readonly ImageSprite slotGlow = new ImageSprite(NWGame.UIAtlas.InventorySlotGlow) { PivotOrigin = RectanglePoint.Middle };

        /// <summary>
        /// Its value is applied as Rotation to shaking objects while it runs.
        /// </summary>
        private readonly FloatTween shakeTween = new FloatTween();        

        /// <summary>
        /// Tints the container and visible objects from transparent to white when the inventory
        /// opens.
        /// </summary>
        private readonly ColorTween fadeTween = new ColorTween();

        /// <summary>
        /// Layout that depends only on the container's bounds is fixed once here; for example, the
        /// amount text sits 4 px above the container's bottom.
        /// </summary>
        public UIInventory() : base(GameInputBinding.Close)
        {
            objectAmountText.PositionY = container.BoundingBox.GetPoint(RectanglePoint.Bottom, 0, -4).Y;

            examineButton.TextScale = ScaleInfo.TextInventoryButtonText;
            secondaryButton.TextScale = ScaleInfo.TextInventoryButtonText;

            leftArrow.Position = container.BoundingBox.GetPoint(RectanglePoint.Left, 0, -1);
            rightArrow.Position = container.BoundingBox.GetPoint(RectanglePoint.Right, 2, -1);
        }

        /// <summary>
        /// Runs after OnDraw has closed its point-clamp batch, because the name text needs its own
        /// linear-clamp batch; nothing is drawn without a selected object.
        /// </summary>
        private void DrawContextMenu(GameTime gameTime)
        {
            if (SelectedObject == null) return;

            if (!isExamining)
            {
                examineButton.Draw(gameTime);
                secondaryButton.Draw(gameTime);
            }

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);

            // The shadow is drawn first so the name text renders over it.
            if (SpriteFonts.SingleBackgroundShadow)
            {
                SingleFontShadow.Draw(gameTime, objectNameText);
            }

            objectNameText.Draw(gameTime);

            SpriteBatchHelper.End();
        }

        /// <summary>
        /// Runs inside OnDraw's batch; with fewer than two pages no bullets are shown.
        /// </summary>
        private void DrawPageBullets(GameTime gameTime)
        {
            if (PageCount < 2) return;

            // Centres the row in the 320 px width; for 3 pages and bullet width w the row starts
            // at (320 - (3w + 3)) / 2.
            float x = (320f - (PageCount * pageBullet.BoundingBox.Width + PageCount * CellSpacing)) / 2;

            for (int i = 0; i < PageCount; i++)
            {
                if (i == CurrentPage)
                {
                    pageBullet.PositionX = x;

                    pageBullet.Draw(gameTime);
                }
                else
                {
                    pageBulletEmpty.PositionX = x;

                    pageBulletEmpty.Draw(gameTime);
                }
                // Each bullet advances x by CellSpacing * 5, i.e. 5 px.
                x += CellSpacing * 5;
            }
        }

        /// <summary>
        /// Resolves a script in a fixed fallback order: the exact target/object pair, then the
        /// target's any-object outcome, then the object's Refuse outcome for its current state,
        /// then its stateless Refuse, then a generic routine. Returning false lets the caller play
        /// the error sound; the lookups use SelectedObject's names.
        /// </summary>
        private bool PerformCompoundInteraction(InventoryObject obj)
        {
            if (obj == null || interactiveTarget == null || obj.Verb != Verb.UseWith || !interactiveTarget.AllowCompoundInteraction) return false;

            Script script = NWGame.Session.ScriptLibrary.GetCompoundOutcome(interactiveTarget.BaseName, SelectedObject.BaseName);

            // first event with no object means the intearctive target is compatible with any object

            if (script == null) script = NWGame.Session.ScriptLibrary.GetCompoundOutcome(interactiveTarget.BaseName, null);

            if (script == null)
            {
                script = NWGame.Session.ScriptLibrary.GetOutcome(SelectedObject.BaseName, SelectedObject.State, SupportedVerb.Refuse.ToString());

                if (script == null) script = NWGame.Session.ScriptLibrary.GetOutcome(SelectedObject.BaseName, (string)null, SupportedVerb.Refuse.ToString());
            }
            
            if (script == null) script = NWGame.Session.ScriptLibrary.GetRoutine("Unhandled-Compound-Outcome");

            // The scene is popped before the outcome begins, so the inventory is closed while the
            // script runs.
            if (script != null)
            {
                PopScene();

                NWGame.Session.BeginOutcome(script, interactiveTarget);
            }

            return script != null;
        }

        /// <summary>
        /// Looks the outcome up by the selected object's Name; if none exists nothing happens and
        /// no error sound plays.
        /// </summary>
        private void PerformCustomVerbInteraction(InventoryObject obj)
        {
            if (obj == null || obj.Verb == Verb.None) return;

            Script script = NWGame.Session.ScriptLibrary.GetOutcome(SelectedObject.Name);

            if (script != null)
            {
                PopScene();

                NWGame.Session.BeginOutcome(script, obj);
            }
        }

        /// <summary>
        /// Called from OnDraw each frame for the selected slot. It centres the name and examine
        /// button under the slot's bottom and aligns the secondary button's left edge with the
        /// examine button's; the vertical positions come from OnInvalidate.
        /// </summary>
        private void LayoutContextMenu(RectangleF bounds)
        {
            objectNameText.Color = ColorPalette.InventoryObjectLabel;

            objectNameText.PositionX = bounds.GetPoint(RectanglePoint.Bottom).X;

            examineButton.PositionX = objectNameText.PositionX;

            secondaryButton.PivotOrigin = RectanglePoint.LeftBottom;

            secondaryButton.PositionX = examineButton.BoundingBox.GetPoint(RectanglePoint.LeftBottom).X;
        }

        /// <summary>
        /// Returns false on the last page and leaves the selection unchanged; otherwise it moves to
        /// the first slot of the next page.
        /// </summary>
        private bool NextPage()
        {
            if (CurrentPage == PageCount - 1) return false;

            CurrentPage++;

            selectedIndex = 0;

            ReloadPageObjects();

            return true;
        }

        /// <summary>
        /// Moves to the last slot of the previous page; every page before the last is full, so that
        /// slot always holds an object.
        /// </summary>
        private bool PreviousPage()
        {
            if (CurrentPage <= 0) return false;

            CurrentPage--;

            ReloadPageObjects();

            selectedIndex = SlotsPerPage - 1;

            return true;
        }

        /// <summary>
        /// For example, with 25 objects and a stored index of 20, the page is 20 / 9 = 2 and the
        /// slot is 20 - 18 = 2; stored indices past the end clamp to the last object.
        /// </summary>
        private void Refresh()
        {
            objects.Clear();
            objects.AddRange(NWGame.Session.Avatar.Inventory.OfType<InventoryObject>());

            selectedIndex = MathHelper.Clamp(NWGame.Session.Avatar.InventoryObjectIndex, 0, objects.Count - 1);

            CurrentPage = selectedIndex / SlotsPerPage;

            selectedIndex = selectedIndex - (CurrentPage * SlotsPerPage);

            ReloadPageObjects();

            Invalidate();
        }

        /// <summary>
        /// For example, with 12 objects on page 1, entries 9 to 11 are filled and six nulls follow,
        /// so objectsInPage is 3.
        /// </summary>
        private void ReloadPageObjects()
        {
            objectsInPage = 0;

            pageObjects.Clear();

            int baseIndex = CurrentPage * SlotsPerPage;

            for (int i = 0; i < SlotsPerPage; i++)
            {
                int index = baseIndex + i;

                InventoryObject obj = index <= objects.Count - 1 ? objects[index] : null;

                pageObjects.Add(obj);

                if (obj != null)
                {
                    objectsInPage++;
                }
            }

            // Only the HUD is invalidated here; this scene's own labels are rebuilt by callers
            // such as OnHandleInput and Refresh.
            NWGame.Session.HUD.Invalidate();
        }

        /// <summary>
        /// Re-reads the inventory when the scene is reactivated after its content is already
        /// loaded, for example after an outcome; the first load refreshes in OnLoadContent.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            if (LoadState == LoadState.Loaded)
            {
                if (NWGame.Session == null) return;

                Refresh();
            }
        }

        protected override void OnDraw(GameTime gameTime)
        {
            if (NWGame.Session.Avatar == null) return;

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);

            shade.Draw(gameTime);
            shade.Draw(gameTime);
            container.Draw(gameTime);

            if (PageCount > 1)
            {
                if (CurrentPage > 0)
                {
                    leftArrow.Draw(gameTime);
                }
                if (CurrentPage < PageCount - 1)
                {
                    rightArrow.Draw(gameTime);
                }
            }

            // Slots start at (76, 170) and step right by SlotWidth + CellSpacing.
            Vector2 position = new Vector2(76, 170);

            for (int i = 0; i < pageObjects.Count; i++)
            {
                if (pageObjects[i] == null) break;

                pageObjects[i].Position = position;

                if (i == selectedIndex)
                {
                    // The selected object is raised 2 px, and the glow is drawn before it so it
                    // sits behind the object.
                    pageObjects[i].PositionY -= 2;

                    slotGlow.Position = pageObjects[i].BoundingBox.Center;

                    slotGlow.Draw(gameTime);
                }

                // Rotation is reset to 0 when the tween is idle or the object isn't shaking, so no
                // object keeps a leftover tilt.
                pageObjects[i].Rotation = (pageObjects[i].IsShaking && shakeTween.IsRunning) ? shakeTween.CurrentValue : 0;
                pageObjects[i].Draw(gameTime);

                if (pageObjects[i].CanDisplayAmount)
                {
                    objectAmountText.PositionX = pageObjects[i].PositionX;
                    objectAmountText.Text = pageObjects[i].GetDisplayAmount();
                    objectAmountText.Draw(gameTime);
                }

                // The layout runs after the object is positioned so its bounding box includes the
                // 2 px lift.
                if (i == selectedIndex)
                {
                    LayoutContextMenu(pageObjects[i].BoundingBox);
                }

                position.X += SlotWidth + CellSpacing;
            }

            DrawPageBullets(gameTime);

            SpriteBatchHelper.End();

            DrawContextMenu(gameTime);

            base.OnDraw(gameTime);
        }

        /// <summary>
        /// Handles at most one action per call, in priority order. The old slot and page are saved
        /// so any change plays the change-item sound and rebuilds the labels.
        /// </summary>
        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            if (NWGame.Session.HandleMenuInput()) return InputHandleResult.Handled;

            int oldSelectedIndex = selectedIndex;

            int oldCurrentPage = CurrentPage;

            if (previousObjectBinding.IsPressed(NWGame.PlayerIndex) || leftStickButton.IsLeft(NWGame.PlayerIndex))
            {
                // Moving left from slot 0 flips to the previous page's last slot.
                if (selectedIndex > 0)
                {
                    selectedIndex--;

                    NWGame.Session.HUD.Invalidate();
                }
                else
                {
                    PreviousPage();
                }
            }
            else if (nextObjectBinding.IsPressed(NWGame.PlayerIndex) || leftStickButton.IsRight(NWGame.PlayerIndex))
            {
                if (selectedIndex < SlotsPerPage - 1)
                {
                    // Moving right stops at an empty slot on a partial last page; from the last
                    // slot it flips to the next page.
                    if (pageObjects[selectedIndex + 1] != null)
                    {
                        selectedIndex++;

                        NWGame.Session.HUD.Invalidate();
                    }
                }
                else
                {
                    NextPage();
                }
            }
            else if (PageCount > 1 && rightStickButton.IsLeft(NWGame.PlayerIndex))
            {
                // Whole-page jumps. At the first page the selection goes to slot 0, and at the
                // last page it goes to the page's last object; for example, with 12 objects the
                // last page holds 3, giving slot 2.
                if (PreviousPage())
                {
                    selectedIndex = SlotsPerPage - 1;

                    NWGame.Session.HUD.Invalidate();
                }
                else
                {
                    selectedIndex = 0;
                }
            }
            else if (PageCount > 1 && rightStickButton.IsRight(NWGame.PlayerIndex))
            {
                if (NextPage())
                {
                    selectedIndex = 0;

                    NWGame.Session.HUD.Invalidate();
                }
                else
                {
                    selectedIndex = objectsInPage - 1;
                }
            }
            else if (SelectedObject != null && examineBinding.IsPressed(NWGame.PlayerIndex))
            {
                // Set before the outcome starts so the buttons are hidden until interactions are
                // allowed again.
                isExamining = true;

                Invalidate();

                Script script = NWGame.Session.ScriptLibrary.GetOutcome(SelectedObject.Name, (string)null, SupportedVerb.LookAt.ToString());

                if (script != null)
                {
                    if (NWGame.Session.Avatar != null)
                    {
                        // Saving the absolute index lets a later Refresh reselect the same object.
                        NWGame.Session.Avatar.InventoryObjectIndex = selectedIndex + (CurrentPage * SlotsPerPage);
                    }

                    NWGame.Session.BeginOutcome(script, SelectedObject);
                }
            }
            else if (SelectedObject != null && secondaryButton.InputBinding == useBinding && useBinding.IsPressed(NWGame.PlayerIndex))
            {
                if (SelectedObject.Verb == Verb.UseWith)
                {
                    if (!PerformCompoundInteraction(SelectedObject))
                    {
                        // Plays when no compound script resolves or the target refuses compound
                        // interaction.
                        SoundHelper.Play(SoundCueName.InputError);
                    }
                }
                else if (SelectedObject.Verb != Verb.None)
                {
                    PerformCustomVerbInteraction(SelectedObject);
                }
            }
            else
            {
                // Any other input, such as the close binding given to the base constructor, is
                // left to the base scene.
                return base.OnHandleInput(gameTime);
            }

            if (selectedIndex != oldSelectedIndex || oldCurrentPage != CurrentPage)
            {
                SoundHelper.Play(SoundCueName.ChangeItem);
                Invalidate();
            }
            
            return InputHandleResult.Handled;
        }

        protected override void OnInvalidate()
        {
            // Clearing the text first lets null mean "no secondary action" in the layout further
            // down.
            secondaryButton.Text = null;

            if (NWGame.Session.Avatar == null) return;

            InventoryObject obj = SelectedObject;

            if (obj == null) return;

            objectNameText.Text = TextRepository.GetValue(obj.GetCurrentDisplayName());

            if (obj.Verb == Verb.UseWith)
            {
                secondaryButton.InputBinding = useBinding;
                secondaryButton.Text = TextRepositoryHelper.GetLocalizedVerb(Verb.UseWith);

                // The button is greyed, with an ellipsis instead of a target name, when there is
                // no target, the target triggers its outcome by itself, or it disallows compound
                // use.
                if (interactiveTarget == null || interactiveTarget.AutoTriggerOutcome || !interactiveTarget.AllowCompoundInteraction)
                {
                    secondaryButton.ImageColor = ColorPalette.DisabledButton;
                    secondaryButton.TextColor = ColorPalette.DisabledText;

                    secondaryButton.Text = $"{secondaryButton.Text}{TextRepositoryHelper.GetLocalizedEllipsis()}";
                }
                else
                {
                    secondaryButton.ImageColor = Color.White;
                    secondaryButton.TextColor = ColorPalette.Text;
                    secondaryButton.Text = $"{secondaryButton.Text} {TextRepository.GetValue(interactiveTarget.GetCurrentDisplayName())}";
                }
            }
            else if (obj.Verb != Verb.None)
            {
                secondaryButton.ImageColor = Color.White;
                secondaryButton.TextColor = ColorPalette.Text;
                secondaryButton.InputBinding = useBinding;
                secondaryButton.Text = TextRepositoryHelper.GetLocalizedVerb(obj.Verb);
            }

            // Labels stack upward from 24 px (SlotHeight + 10) above the container's bottom B.
            // With a secondary button: button at B - 24, examine at B - 32, name at B - 39.
            // Without one: examine at B - 24, name at B - 31. While examining, the name stays at B
            // - 24.
            float objectTextY = container.BoundingBox.GetPoint(RectanglePoint.Bottom).Y - SlotHeight - 10;

            if (!isExamining)
            {
                if (secondaryButton.Text != null)
                {
                    secondaryButton.PositionY = container.BoundingBox.GetPoint(RectanglePoint.Bottom).Y - SlotHeight - 10;
                    objectTextY -= 8;
                }
                examineButton.PositionY = objectTextY;
                objectTextY -= 7;
            }
            objectNameText.PositionY = objectTextY;

            // The arrows switch to their "On" images when the selection sits at slot 0 (left) or
            // the last slot (right).
            leftArrow.Image = (selectedIndex == 0) ? NWGame.UIAtlas.InventoryLeftArrowOn : NWGame.UIAtlas.InventoryLeftArrow;

            rightArrow.Image = (selectedIndex == SlotsPerPage-1) ? NWGame.UIAtlas.InventoryRightArrowOn : NWGame.UIAtlas.InventoryRightArrow;

            
        }

        /// <summary>
        /// Resets per-opening state, hides the control help when it covers the inventory, then
        /// loads the avatar's target and items and starts the 300 ms fade-in.
        /// </summary>
        protected override void OnLoadContent()
        {
            base.OnLoadContent();

            isExamining = false;

            interactiveTarget = null;

            shakeInterval = shakeIntervalDuration;

            if (NWGame.Session.HUD.ControlHelp.GameplayOptions.HasFlag(GameplayOptions.Inventory))
            {
                NWGame.Session.HUD.ControlHelp.Hide();
            }

            // Without an avatar the scene opens with no items and no fade.
            if (NWGame.Session.Avatar == null) return;

            interactiveTarget = NWGame.Session.Avatar.InteractiveTarget;

            Refresh();

            fadeTween.Start(TweenStyle.Linear, Color.Transparent, Color.White, FadeTweenDuration);
        }

        /// <summary>
        /// Writes the absolute selected index back to the avatar, so the next opening restores the
        /// selection through Refresh.
        /// </summary>
        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();

            objects.Clear();

            if (NWGame.Session != null)
            {
                if (NWGame.Session.Avatar != null)
                {
                    NWGame.Session.Avatar.InventoryObjectIndex = selectedIndex + (CurrentPage * SlotsPerPage);
                }

                NWGame.Session.HUD.Invalidate();
            }
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // Examining ends once the session allows interactions again, which brings the buttons
            // back.
            if (isExamining)
            {
                if (NWGame.Session.AllowInteractions)
                {
                    isExamining = false;

                    Invalidate();
                }
            }

            fadeTween.Update(gameTime);
            shakeTween.Update(gameTime);
            leftStickButton.Update(gameTime);
            rightStickButton.Update(gameTime);
            examineButton.Update(gameTime);
            secondaryButton.Update(gameTime);
            objectNameText.Update(gameTime);
            container.Update(gameTime);

            // The fade colour is reapplied every frame, so the container and visible objects
            // follow the tween until it ends.
            container.Color = fadeTween.CurrentValue;
            
            for (int i = 0; i < pageObjects.Count; i++)
            {
                if (pageObjects[i] == null) break;

                pageObjects[i].Color = fadeTween.CurrentValue;
                pageObjects[i].Update(gameTime);
            }

            // Because shakeInterval is reset to 1500 whenever a shake starts, shakes repeat about
            // every 1.5 s plus the tween's own running time.
            if ((shakeInterval > 0) && !shakeTween.IsRunning)
            {
                shakeInterval -= gameTime.ElapsedGameTime.Milliseconds;

                if (shakeInterval <= 0)
                {
                    shakeInterval = shakeIntervalDuration;
                    shakeTween.Start(TweenStyle.QuadraticEaseInOut, -0.1f, 0.1f, 80, 4);
                }
            }

            base.OnUpdate(gameTime);
        }

        /// <summary>
        /// Control buttons are only drawn while the session allows interactions.
        /// </summary>
        public override bool CanDrawButtons => NWGame.Session.AllowInteractions;

        public int CurrentPage { get; private set; }

        /// <summary>
        /// Rounds up: 9 objects give 1 page, 10 give 2, and 0 give 0.
        /// </summary>
        public int PageCount => (int)Math.Ceiling((double)objects.Count / SlotsPerPage);

        /// <summary>
        /// May still be null when selectedIndex points at a padded empty slot.
        /// </summary>
        public InventoryObject SelectedObject => pageObjects.Count == 0 || selectedIndex == -1 ? null : pageObjects[selectedIndex];
    }
}
