/*
 * Shows a disclaimer and an animated loading line while a new game session is built on a
 * background task, then fades into that session. OnInitialize resets two countdowns. After 500 ms
 * of updates the task running NWGame.NewSession is started, and the scene stays up for at least
 * 8000 ms counted from initialization. Once the task has completed and that time has passed,
 * OnUpdate rethrows any task failure and runs NewSessionCompleted. That method starts a 500 ms
 * fade which finally clears all scenes, then pushes and runs the session.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TinyEngine;
namespace NineWitches
{
    /// <summary>
    /// Represents the scene that loads data and creates a new game session.
    /// </summary>
    internal sealed class NewGameScene : Scene
    {
        private readonly ImageSprite bottomOrnament = new ImageSprite(NWGame.UIAtlas.MessageBoxBottom)
        {
            Color = ColorPalette.MessageBoxOrnament,
            PivotOrigin = RectanglePoint.Top,
        };
        /// <summary>
        /// Paces the dot animation, restarted for 300 ms each time it stops.
        /// </summary>
        private readonly TinyTimer dotTimer = new TinyTimer();
        /// <summary>
        /// Not localizable, so the dot strings are drawn as they are.
        /// </summary>
        private readonly TextSprite dots = new TextSprite(SpriteFonts.Bold)
        {
            Color = ColorPalette.Text,
            IsLocalizable = false,
            PivotOrigin = RectanglePoint.LeftBottom,
            Scale = ScaleInfo.TextLarge,
        };
        private readonly TextSprite message = new TextSprite(SpriteFonts.Regular)
        {
            Color = ColorPalette.Text,
            MaximumWidth = 190,
            PivotOrigin = RectanglePoint.Middle,
            PositionX = GameConfig.VirtualCenter.X,
            PositionY = GameConfig.VirtualCenter.Y - 15,
        };
        private readonly TextSprite preparingMessage = new TextSprite(SpriteFonts.Regular)
        {
            Color = ColorPalette.Text,
            PivotOrigin = RectanglePoint.Top,
        };
        private readonly ImageSprite topOrnament = new ImageSprite(NWGame.UIAtlas.MessageBoxTop)
        {
            Color = ColorPalette.MessageBoxOrnament,
            PivotOrigin = RectanglePoint.Bottom,
        };
        /// <summary>
        /// Milliseconds left before the loading task is started.
        /// </summary>
        private int cooldown;
        private Task task;
        private Action taskCompletedAction;
        /// <summary>
        /// Milliseconds left before the scene may leave, even if loading finished early.
        /// </summary>
        private int waitSceneCooldown;

        internal NewGameScene() : base(SceneSettings.Background)
        {
            // The disclaimer is resolved to its localized value here, whereas preparingMessage
            // below holds a key.
            message.Text = TextRepository.GetValue("Misc.Disclaimer");
            message.Scale = ScaleInfo.TextMedium * SpriteFonts.ScaleFactor;
            preparingMessage.Scale = ScaleInfo.TextLarge * SpriteFonts.ScaleFactor;
            preparingMessage.Text = "Misc.LoadingGame";
            // Scales are set first because every position below chains from a bounding box. The
            // chain runs message, then ornaments, then the loading line under the bottom ornament,
            // then dots 1 unit right of its right-bottom corner.
            bottomOrnament.Position = message.BoundingBox.GetPoint(RectanglePoint.Bottom, 0, 5);
            topOrnament.Position = message.BoundingBox.GetPoint(RectanglePoint.Top, 0, -5);
            preparingMessage.Position = bottomOrnament.BoundingBox.GetPoint(RectanglePoint.Bottom, 0, 5);
            dots.Position = preparingMessage.BoundingBox.GetPoint(RectanglePoint.RightBottom, 1, 0);
            ScreenTransition = new FadeTransition();
        }

        private void AnimateDots()
        {
            // Successive ticks show ".", "..", "...", then clear the text. At 300 ms per tick one
            // cycle takes about 1.2 seconds.
            if (dots.IsEmpty)
            {
                dots.Text = ".";
            }
            else
            {
                switch (dots.Text.Length)
                {
                    case 1:
                        dots.Text = "..";
                        break;

                    case 2:
                        dots.Text = "...";
                        break;

                    default:
                        dots.Text = "";
                        break;
                }
            }
        }

        /// <summary>
        /// Starts a new game session.
        /// </summary>
        private void NewSession()
        {
            // NWGame.NewSession runs on the thread pool; OnUpdate polls the task rather than
            // awaiting it.
            task = Task.Run(NWGame.NewSession);
            taskCompletedAction = NewSessionCompleted;
        }

        private void NewSessionCompleted()
        {
            // Runs when the fade-in finishes, replacing every scene with the new session's scene.
            void backToGame()
            {
                TinyGame.Instance.ClearScenes();
                NWGame.Session.PushScene();
                NWGame.Session.Run();
            }

            // Resets the game clock so the time spent waiting does not arrive as one large frame
            // delta.
            TinyGame.Instance.ResetElapsedTime();
            ScreenTransition.Start(TransitionMode.In, 500, TransitionAudioBehaviors.None, backToGame);
        }

        protected override void OnDraw(GameTime gameTime)
        {
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
            topOrnament.Draw(gameTime);
            bottomOrnament.Draw(gameTime);
            SpriteBatchHelper.End();
            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);
            message.Draw(gameTime);
            preparingMessage.Draw(gameTime);
            dots.Draw(gameTime);
            SpriteBatchHelper.End();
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
            // An immediate In transition with zero duration, then a 2000 ms Out transition.
            ScreenTransition.Start(TransitionMode.In, default(int));
            ScreenTransition.Start(TransitionMode.Out, 2000);
            Invalidate();
            cooldown = 500;
            waitSceneCooldown = 8000;
            // Clearing the task and callback lets a re-initialized scene start loading from
            // scratch.
            task = null;
            taskCompletedAction = null;
        }

        protected override void OnLoadContent()
        {
            base.OnLoadContent();
            // Clearing the dots restarts the animation from the first tick.
            dots.Text = null;
        }

        protected override void OnUnloadContent()
        {
            base.OnUnloadContent();
            dotTimer.Stop();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);
            // Whenever the timer is not running, including the first frame, it is restarted and
            // the dots advance one step.
            if (dotTimer.IsRunning)
            {
                dotTimer.Update(gameTime);
            }
            else
            {
                dotTimer.Start(300);
                AnimateDots();
            }
            message.Update(gameTime);
            preparingMessage.Update(gameTime);
            if (cooldown > 0)
            {
                // This decrements only while positive, so NewSession is called exactly once. With
                // 16 ms frames that happens after about 32 frames.
                cooldown -= gameTime.ElapsedGameTime.Milliseconds;
                if (cooldown <= 0)
                {
                    NewSession();
                }
            }
            if (waitSceneCooldown > 0)
            {
                waitSceneCooldown -= gameTime.ElapsedGameTime.Milliseconds;
            }
            // Continues only when loading has finished and the minimum display time has passed;
            // a failed load throws its own exception; clearing task first makes the callback run
            // once.
            if (task != null && task.IsCompleted && waitSceneCooldown <= 0)
            {
                task.GetAwaiter().GetResult();
                task = null;
                taskCompletedAction?.Invoke();
            }
        }
    }
}
