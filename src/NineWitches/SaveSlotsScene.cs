/*
 * Presents a 3×3 grid of save slots for either loading or saving, depending on Mode. The nine
 * UISaveSlot objects are static: they are built once in the static constructor and shared by every
 * instance. Other code queues them through ReloadSlot or ReloadAllSlots, and the queue is drained
 * the next time this scene loads content. Directional input moves currentIndex, and OnInvalidate
 * then moves the highlight frame and animates the select button. A valid selection, after an
 * optional confirmation box, sets selectionDone to block input and starts a transition. That
 * transition's completion callback pushes a FileProgressScene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using NineWitches.UI;
using System;
using System.Collections.Generic;
using SylaTo;
using TinyEngine;

namespace NineWitches
{
    // Inside the namespace, so these bridge properties win over the bridge types of the same name from SylaTo.
    using static SylaTo.PlatformBridge;

    public sealed class SaveSlotsScene : MenuScreenScene
    {
        #region Constructors

        public SaveSlotsScene()
        {
            // The highlight frame fades from full white to 20% white over 500 ms. The -1 is passed
            // as the tween's count argument.
            activeFrame.Tweens.ColorTween = ColorTween.StartNew
                (TweenStyle.Linear, Color.White, Color.White * 0.2f, 500, -1);
            selectButton = new UIControl(GameInputBinding.MenuSelectSaveSlot);
        }

        #endregion Constructors

        #region Internal Methods

        private void BeginLoadOperation(int transitionDuration)
        {
            // Blocks all further input once a load is committed; LoadGame runs as the transition's
            // completion callback.
            selectionDone = true;
            ScreenTransition.Start(TransitionMode.In, transitionDuration, TransitionAudioBehaviors.All, LoadGame);
        }

        private bool CanUseSelectButton
        {
            get
            {
                // In Load mode only used slots can be selected. In Save mode slot 0 is the
                // auto-save slot, selectable only when canOverwriteAutoSaveSlot is set, and every
                // other slot is allowed.
                if (Mode == SaveSlotMenuMode.Load)
                    return CurrentSlot.State == SlotState.Used;
                else if (currentIndex == 0 && canOverwriteAutoSaveSlot)
                    return true;
                return currentIndex > 0;
            }
        }

        private void LoadGame()
        {
            var scene = new FileProgressScene(CurrentSlot, SaveFileAction.Load);
            // Clearing the whole scene stack removes this menu and everything beneath it, so the
            // progress scene becomes the only scene.
            TinyGame.Instance.ClearScenes();
            SoundEngine.StopAll();
            scene.PushScene();
            // The transition is reset so it no longer shows the faded-in state if this scene is
            // shown again.
            ScreenTransition.Reset();
        }

        private void SaveGame()
        {
            var scene = new FileProgressScene(CurrentSlot, SaveFileAction.Save);
            // Unlike loading, saving pops only this menu and keeps the scenes underneath.
            PopScene();
            scene.PushScene();
            ScreenTransition.Reset();
        }

        private void SaveGameCore()
        {
            NWGame.PlayMenuSound(MenuSoundName.MenuSelection);
            selectionDone = true;
            // A zero-length transition that fades only sounds, so SaveGame runs without a visible
            // fade.
            ScreenTransition.Start(TransitionMode.In, 0, TransitionAudioBehaviors.FadeSounds, SaveGame);
        }

        #endregion Internal Methods

        #region Update & Draw

        /// <summary>
        /// Layers from back to front: the background, the slot contents, the gamepad-only glow, the
        /// frame overlay, the highlight, and the select button. The base call then draws the title
        /// and back prompt on top.
        /// </summary>
        protected override void OnDraw(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            back.Draw(gameTime);
            SpriteBatchHelper.End();

            foreach (var slot in slots)
                slot?.Draw(gameTime);

            // The glow is skipped while the select button is animating, because its position is
            // only refreshed once the button stops moving.
            if (NWGame.Instance.ActiveDevice == InputDevice.Gamepad && !selectButton.Tweens.IsMoving)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
                buttonGlow.Draw(gameTime);
                SpriteBatchHelper.End();
            }

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            frames.Draw(gameTime);
            activeFrame.Draw(gameTime);
            selectButton.Draw(gameTime);
            SpriteBatchHelper.End();

            base.OnDraw(gameTime);
        }

        protected override InputHandleResult OnHandleInput(GameTime gameTime)
        {
            // Input is ignored after a selection is committed and while a position tween is
            // assigned to the select button, whether that tween is a move or the error shake.
            if (selectionDone || !(selectButton.Tweens.PositionTween is null))
                return InputHandleResult.Handled;
            else if (moveLeftBinding.IsPressed(NWGame.PlayerIndex) || stick.IsLeft(NWGame.PlayerIndex))
            {
                // slotsPositions is laid out in rows of three, so for example index 4 is the
                // middle slot at (120, 70).
                GameHelper.GetRowCol(currentIndex, 3, out int row, out int col);
                // In Save mode, moving left from index 1 would land on the auto-save slot 0, so an
                // error sound plays instead. Index 3 going up is blocked the same way. At the grid
                // edges the cursor stops rather than wrapping.
                if (Mode == SaveSlotMenuMode.Save && col == 1 && row == 0)
                    NWGame.PlayMenuSound(MenuSoundName.InputError);
                else if (col > 0)
                {
                    currentIndex = GameHelper.GetIndexFromRowCol(row, col - 1, 3);
                    NWGame.PlayMenuSound(MenuSoundName.MenuNavigation, true);
                    Invalidate();
                }
                return InputHandleResult.Handled;
            }
            else if (moveRightBinding.IsPressed(NWGame.PlayerIndex) || stick.IsRight(NWGame.PlayerIndex))
            {
                GameHelper.GetRowCol(currentIndex, 3, out int row, out int col);
                if (col < 2)
                {
                    currentIndex = GameHelper.GetIndexFromRowCol(row, col + 1, 3);
                    NWGame.PlayMenuSound(MenuSoundName.MenuNavigation, true);
                    Invalidate();
                }
                return InputHandleResult.Handled;
            }
            else if (moveUpBinding.IsPressed(NWGame.PlayerIndex) || stick.IsUp(NWGame.PlayerIndex))
            {
                GameHelper.GetRowCol(currentIndex, 3, out int row, out int col);
                if (Mode == SaveSlotMenuMode.Save && col == 0 && row == 1)
                    NWGame.PlayMenuSound(MenuSoundName.InputError);
                else if (row > 0)
                {
                    currentIndex = GameHelper.GetIndexFromRowCol(row - 1, col, 3);
                    NWGame.PlayMenuSound(MenuSoundName.MenuNavigation, true);
                    Invalidate();
                }
                return InputHandleResult.Handled;
            }
            else if (moveDownBinding.IsPressed(NWGame.PlayerIndex) || stick.IsDown(NWGame.PlayerIndex))
            {
                GameHelper.GetRowCol(currentIndex, 3, out int row, out int col);
                if (row < 2)
                {
                    currentIndex = GameHelper.GetIndexFromRowCol(row + 1, col, 3);
                    NWGame.PlayMenuSound(MenuSoundName.MenuNavigation, true);
                    Invalidate();
                }
                return InputHandleResult.Handled;
            }
            else if (selectButtonBinding.IsPressed(NWGame.PlayerIndex))
            {
                if (CanUseSelectButton)
                {
                    if (Mode == SaveSlotMenuMode.Load)
                    {
                        NWGame.PlayMenuSound(MenuSoundName.MenuSelection);
                        // An immediate load uses a 500 ms transition when there is no session or
                        // it has no elapsed outcomes. Otherwise the player must confirm losing
                        // progress, and the confirmed load uses a 0 ms transition.
                        if (NWGame.Session is null || NWGame.Session.ElapsedOutcomeCount == 0)
                            BeginLoadOperation(500);
                        else
                        {
                            var messageBox = new MessageBoxScene("MessageBox.UnsavedProgress", () => BeginLoadOperation(0), null);
                            messageBox.PushScene();
                        }
                    }
                    else if (CurrentSlot.State != SlotState.Empty)
                    {
                        var messageBox = new MessageBoxScene("MessageBox.OverwriteSaveSlot", SaveGameCore, null);
                        messageBox.PushScene();
                    }
                    else
                        SaveGameCore();
                }
                else
                {
                    // A refused selection nudges the button 1 pixel right over 100 ms with a count
                    // of 2, as a shake, and plays an error sound.
                    selectButton.Tweens.PositionTween = Vector2Tween.StartNew
                        (TweenStyle.Linear, selectButton.Position, selectButton.Position + Vector2.UnitX, 100, 2);
                    NWGame.PlayMenuSound(MenuSoundName.InputError);
                }
                return InputHandleResult.Handled;
            }
            return base.OnHandleInput(gameTime);
        }

        protected override void OnInvalidate()
        {
            // The frame is offset by one pixel up and left from the slot's position so that its
            // border surrounds the slot.
            activeFrame.Position = slotsPositions[currentIndex] - Vector2.One;
            var selectButtonPosition = activeFrame.BoundingBox.GetPoint(RectanglePoint.LeftTop, 4, 8);
            // A zero position marks the first placement, so the button jumps straight to the
            // frame. Later moves pulse its scale from 1 to 1.4 over 150 ms and slide it over 300
            // ms.
            if (selectButton.Position == Vector2.Zero)
                selectButton.Position = selectButtonPosition;
            else
            {
                selectButton.Tweens.ScaleTween = Vector2Tween.StartNew
                    (TweenStyle.QuadraticEaseInOut, Vector2.One, Vector2.One * 1.4f, 150, 2);
                selectButton.Tweens.PositionTween = Vector2Tween.StartNew
                    (TweenStyle.QuadraticEaseInOut, selectButton.Position, selectButtonPosition, 300);
            }
            // Zero is used as a marker so that OnUpdate re-centres the glow on the button once the
            // button stops moving.
            buttonGlow.Position = Vector2.Zero;
        }

        protected override void OnLoadContent()
        {
            // Title receives a text key such as "Menu.Buttons.SaveGame".
            Title = "Menu.Buttons." + (Mode == SaveSlotMenuMode.Load ? "LoadGame" : "SaveGame");
            InvalidateSlots();
            // Save mode starts on index 1 so the cursor does not open on the auto-save slot.
            currentIndex = Mode == SaveSlotMenuMode.Save ? 1 : 0;
            selectionDone = false;
            // reload save slots
            if (reloadList.Count > 0)
            {
                // Slots queued since the last visit are reloaded in one batch with MassAccess on,
                // then the queue is cleared so each slot reloads only once.
                IOBridge.MassAccess = true;
                foreach (var slot in reloadList)
                    slot.Reload();
                IOBridge.MassAccess = false;
                reloadList.Clear();
            }
            // Runs after currentIndex is reset so the frame and button move to the starting slot.
            Invalidate();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            activeFrame.Update(gameTime);
            selectButton.Update(gameTime);
            stick.Update(gameTime);
            timer.Update(gameTime);
            foreach (var slot in slots)
                slot?.Update(gameTime);
            // Places the glow at the button's middle once, after OnInvalidate has cleared it to
            // zero and the button's tweens have stopped.
            if (buttonGlow.Position == Vector2.Zero && !selectButton.Tweens.IsMoving)
                buttonGlow.Position = selectButton.BoundingBox.GetPoint(RectanglePoint.Middle);
            base.OnUpdate(gameTime);
        }

        #endregion Update & Draw

        #region Public Methods

        /// <summary>
        /// Acts on the shared static slots, so it affects every instance of this scene.
        /// </summary>
        public static void InvalidateSlots()
        {
            foreach (var slot in slots)
                slot.Invalidate();
        }

        public static void ReloadAllSlots()
        {
            for (var i = 0; i < slots.Length; i++)
            {
                var slot = slots[i];
                // The Contains check keeps a slot from being queued twice; the reload itself
                // happens in OnLoadContent.
                if (!reloadList.Contains(slot))
                    reloadList.Add(slot);
            }
        }

        public static void ReloadAutoSaveSlot()
        {
            ReloadSlot(0);
        }

        public static void ReloadSlot(int index)
        {
            // index must be 0 to 8; any other value throws when the array is indexed.
            var slot = slots[index];
            if (!reloadList.Contains(slot))
                reloadList.Add(slot);
        }

        #endregion Public Methods

        #region Properties

        public UISaveSlot CurrentSlot
        {
            get
            {
                return slots[currentIndex];
            }
        }

        /// <summary>
        /// Mode should be set before content loads, because OnLoadContent reads it to choose the
        /// title and the starting slot.
        /// </summary>
        public SaveSlotMenuMode Mode
        {
            get;
            set;
        }

        #endregion Properties

        #region Fields

        private static readonly InputBinding
            moveDownBinding = NWGame.GetInputBinding(GameInputBinding.MenuOptionDown),
            moveLeftBinding = NWGame.GetInputBinding(GameInputBinding.MenuOptionLeft),
            moveRightBinding = NWGame.GetInputBinding(GameInputBinding.MenuOptionRight),
            moveUpBinding = NWGame.GetInputBinding(GameInputBinding.MenuOptionUp),
            selectButtonBinding = NWGame.GetInputBinding(GameInputBinding.MenuSelectSaveSlot);
        private bool canOverwriteAutoSaveSlot;
        private int currentIndex;
        private static readonly List<UISaveSlot> reloadList = new List<UISaveSlot>();
        private bool selectionDone;
        /// <summary>
        /// Three columns at x 37, 120 and 203, and three rows at y 23, 70 and 117, in row-major
        /// order matching the slots array.
        /// </summary>
        private static readonly Vector2[] slotsPositions = new Vector2[]
        {
            new Vector2(37, 23), new Vector2(120, 23), new Vector2(203, 23),
            new Vector2(37, 70), new Vector2(120, 70), new Vector2(203, 70),
            new Vector2(37, 117), new Vector2(120, 117), new Vector2(203, 117)
        };
        private readonly UIControl selectButton;
        private static readonly UISaveSlot[] slots = new UISaveSlot[9];

        #region Drawable components

        private readonly ImageSprite
            activeFrame = new ImageSprite(NWGame.UIAtlas.ActiveSaveSlot),
            back = new ImageSprite(NWGame.UIAtlas.BackgroundBlue),
            buttonGlow = new ImageSprite(NWGame.MenuAtlas.ButtonGlow)
            {
                Color = Color.White * 0.3f,
                PivotOrigin = RectanglePoint.Middle
            },
            frames = new ImageSprite(NWGame.UIAtlas.SaveSlots);

        #endregion Drawable components

        #region Update

        /// <summary>
        /// The left stick repeats a held direction every 250 ms, so a held stick keeps stepping
        /// through the grid.
        /// </summary>
        private readonly StickAnalogButton stick = new StickAnalogButton(AnalogButtonSide.Left) { AutoRepeatRate = 250 };
        private readonly TinyTimer timer = new TinyTimer();

        #endregion Update

        #endregion Fields

        static SaveSlotsScene()
        {
            // All nine slots are created with MassAccess on and their positions taken from
            // slotsPositions. The first slot is built with true as its second argument.
            IOBridge.MassAccess = true;
            for (var i = 0; i < slots.Length; i++)
            {
                string slotName = SaveFile.EncodeName(i);
                slots[i] = new UISaveSlot(slotName, i == 0) { Position = slotsPositions[i] };
            }
            IOBridge.MassAccess = false;
        }
    }
}
