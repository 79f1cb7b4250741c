/*
 * Interim screen for loading or saving a game, showing an animated icon, a message, cycling dots
 * and a chapter tip. After a 2000 ms wait it starts the load or save on a background task, then
 * checks that task on every update. When the task is done and the session is not saving, any
 * exception is rethrown on the update thread, and the matching completion runs a fade that leads
 * back into the session. OnInitialize resets the wait and the task state before each use.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;
using SylaTo;
using NineWitches.UI;

namespace NineWitches
{
    /// <summary>
    /// Represents the scene showing the progress of a save/load game operation.
    /// </summary>
    internal sealed class FileProgressScene : Scene
    {
        #region Private Fields
        /// <summary>
        /// Specifies the type of progress being represented.
        /// </summary>
        private readonly SaveFileAction action;
        /// <summary>
        /// Specifies the cooldown for load/save game operation completion.
        /// </summary>
        private int cooldown;
        /// <summary>
        /// Contains information about the save file, such as location name, chapter name, etc.
        /// </summary>
        private readonly UISaveSlot slot;
        /// <summary>
        /// LoadGame or SaveGame sets both in the same update, before the completion check reads
        /// them.
        /// </summary>
        private Task task;
        private Action taskCompletedAction;
        private readonly AnimatedSprite container = new AnimatedSprite { Color = Color.White, PivotOrigin = RectanglePoint.Middle, Position = GameConfig.VirtualCenter };
        #endregion

        #region Private Readonly Fields
        private readonly TextSprite dots = new TextSprite(SpriteFonts.Bold) { Color = ColorPalette.FileProgress, IsLocalizable = false, PivotOrigin = RectanglePoint.LeftBottom };
        private readonly TextSprite message = new TextSprite(SpriteFonts.Regular) { CharacterCasing = CharacterCasing.Upper, Color = ColorPalette.FileProgress, PivotOrigin = RectanglePoint.Top };
        private readonly ImageSprite ornament = new ImageSprite(NWGame.UIAtlas.MessageBoxBottom) { Color = ColorPalette.FileProgress, PivotOrigin = RectanglePoint.Top };
        private readonly TinyTimer dotTimer = new TinyTimer();
        private readonly UITip tip = new UITip();
        #endregion

        internal FileProgressScene(UISaveSlot slot, SaveFileAction action)
            : base(SceneSettings.Background)
        {
            // Any action other than Load shows the saving text.
            message.Text = TextRepository.GetValue(action == SaveFileAction.Load ? "Misc.LoadingGame" : "Misc.SavingGame");
            message.Scale = ScaleInfo.TextLarge * SpriteFonts.ScaleFactor;
            dots.Scale = ScaleInfo.TextLarge * SpriteFonts.ScaleFactor;

            this.slot = slot;
            this.action = action;

            container.Atlas = NWGame.UIAtlas;
            // The six frame durations add up to 3200 ms.
            var animation = container.Animations.Add("");
            animation.Frames.Add("FileProgress01", 1000);
            animation.Frames.Add("FileProgress02", 400);
            animation.Frames.Add("FileProgress03", 200);
            animation.Frames.Add("FileProgress02", 400);
            animation.Frames.Add("FileProgress04", 200);
            animation.Frames.Add("FileProgress02", 1000);

            // Moved 15 units above the virtual center. The message, dots and ornament are then
            // laid out from this box, so this step must come first.
            container.PositionX = GameConfig.VirtualCenter.X;
            container.PositionY = GameConfig.VirtualCenter.Y - 15;
            message.Position = container.BoundingBox.GetPoint(RectanglePoint.Bottom);

            // The message is lifted 3 units for the Chinese font set and 5 for the others.
            if (SpriteFonts.CurrentSet == FontSet.Chinese)
            {
                message.PositionY -= 3;
            }
            else
            {
                message.PositionY -= 5;
            }

            // The dots sit at the message's bottom right and the ornament at its bottom center, so
            // both depend on the message's final position.
            dots.Position = message.BoundingBox.GetPoint(RectanglePoint.RightBottom, 1, 0);
            ornament.Position = message.BoundingBox.GetPoint(RectanglePoint.Bottom);
            ScreenTransition = new FadeTransition();
        }

        /// <summary>
        /// Each call advances one step: empty, ".", "..", "...", then empty again. At one call per
        /// 300 ms, a full cycle takes 1200 ms.
        /// </summary>
        private void AnimateDots()
        {
            if (dots.IsEmpty)
            {
                dots.Text = ".";
                return;
            }
            if (dots.Text.Length == 1)
            {
                dots.Text = "..";
                return;
            }
            if (dots.Text.Length == 2)
            {
                dots.Text = "...";
                return;
            }
            dots.Text = "";
        }

        private void LoadGame()
        {
            // The current session is closed on the update thread before the background load
            // starts.
            NWGame.CloseSession();
            task = Task.Run(() =>
            {
                NWGame.LoadSession(slot.FileName);
            });
            taskCompletedAction = LoadGameCompleted;
        }

        private void LoadGameCompleted()
        {
            void backToGame()
            {
                TinyGame.Instance.ClearScenes();
                NWGame.Session.PushScene();
                NWGame.Session.Run();
            }
            // The callback runs only after the fade-in completes, and then replaces all scenes
            // with the loaded session.
            TinyGame.Instance.ResetElapsedTime();
            ScreenTransition.Start(TransitionMode.In, 500, TransitionAudioBehaviors.None, backToGame);
        }

        private void SaveGame()
        {
            // The screenshot is taken here, before the save task starts.
            NWGame.Session?.Room?.CaptureScreenshot();
            task = Task.Run(() => NWGame.Session.Save(slot.FileName, false));
            taskCompletedAction = SaveGameCompleted;
        }

        private void SaveGameCompleted()
        {
            void backToGame()
            {
                TinyGame.Instance.PopScenesUntil(NWGame.Session);
                NWGame.Session.ScreenTransition.Start(TransitionMode.Out, 500, TransitionAudioBehaviors.All);
            }

            // Reload save file info.
            slot.Reload();

            // Back to session.
            ScreenTransition.Start(TransitionMode.In, 500, TransitionAudioBehaviors.All, backToGame);
        }

        protected override void OnDraw(GameTime gameTime)
        {
            // The icon and ornament use point sampling, and the text uses linear sampling in a
            // second batch. The tip is drawn outside both batches.
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            container.Draw(gameTime);
            ornament.Draw(gameTime);
            SpriteBatchHelper.End();
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            message.Draw(gameTime);
            dots.Draw(gameTime);
            SpriteBatchHelper.End();
            tip.Draw(gameTime);
        }

        protected override void OnDrawScreenTransition(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            ScreenTransition.Draw(gameTime);
            SpriteBatchHelper.End();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            Invalidate();

            // Every use waits 2000 ms before the work starts and clears any task left from an
            // earlier run.
            cooldown = 2000;
            task = null;
            taskCompletedAction = null;
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // A load shows the chapter stored in the slot, and a save shows the current session's
            // chapter.
            tip.Show(action == SaveFileAction.Load ? slot.Info.Chapter : NWGame.Session.Chapter);
            dots.Text = null;
        }

        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();
            // Stopping the timer means the first update after the next load restarts it and shows
            // the first dot at once.
            dotTimer.Stop();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            // The timer is restarted whenever it is no longer running, so the dots advance about
            // every 300 ms.
            if (dotTimer.IsRunning)
            {
                dotTimer.Update(gameTime);
            }
            else
            {
                dotTimer.Start(300);
                AnimateDots();
            }

            tip.Update(gameTime);
            container.Update(gameTime);
            message.Update(gameTime);

            // The cooldown is reduced by each frame's milliseconds. The update where it reaches
            // zero or below starts the work, and because the cooldown is then no longer positive,
            // the work never starts twice. At 16 ms per frame, 2000 ms takes 125 updates.
            if (cooldown > 0)
            {
                cooldown -= gameTime.ElapsedGameTime.Milliseconds;
                if (cooldown <= 0)
                {
                    if (action == SaveFileAction.Load)
                    {
                        LoadGame();
                    }
                    else
                    {
                        SaveGame();
                    }
                }
            }

            // Also waits for the session to stop saving, so completion never runs while a save is
            // still in progress. A failed load or save throws its own exception.
            if (task != null && task.IsCompleted && !NWGame.Session.IsSaving)
            {
                task.GetAwaiter().GetResult();
                // Cleared before the completion runs, so the completion can fire only once.
                task = null;
                taskCompletedAction?.Invoke();
            }
        }
    }
}
