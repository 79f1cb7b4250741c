using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using NineWitches;
using SylaTo;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// One real game for the whole test run, created as PlatformNWGame.Main creates it. MonoGame binds the window
	/// and the GL context to the thread that first touches them, so everything that uses the game runs on one thread
	/// of its own through <see cref="Invoke"/>. User data goes to a fresh folder (NINEWITCHES_DATA_DIR).
	/// </summary>
	public sealed class GameFixture : IDisposable
	{
		// MonoGame's own run loop serves graphics work queued by other threads (a save's screenshot) after each
		// frame; RunOneFrame does not, so the fixture does it.
		private static readonly Action runQueuedGraphicsWork = (Action)typeof(Microsoft.Xna.Framework.Game).Assembly
			.GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
			.CreateDelegate(typeof(Action));
		// MonoGame's SDL platform keeps the keys that are down in this list, which Keyboard.GetState reads.
		private static readonly List<Keys> keysDown = (List<Keys>)typeof(Keyboard).GetField("_keys", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
		private readonly Thread thread;

		public GameFixture()
		{
			DataDirectory = Path.Combine(Path.GetTempPath(), "nw-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable(PlatformIOBridge.DataFolderVariable, DataDirectory);
			thread = new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
			thread.Start();
			Invoke(() =>
			{
				PlatformBridge.GameBridge = new PlatformGameBridge();
				PlatformBridge.IOBridge = new PlatformIOBridge();
				PlatformBridge.AchievementsBridge = new PlatformAchievementsBridge();
				Game = new PlatformNWGame();
				Game.RunOneFrame();
			});
		}

		public PlatformNWGame Game { get; private set; }

		public string DataDirectory { get; }

		public void Invoke(Action action) => Invoke<object>(() => { action(); return null; });

		public T Invoke<T>(Func<T> function)
		{
			if (Thread.CurrentThread == thread)
				return function();
			T result = default;
			ExceptionDispatchInfo error = null;
			using (var done = new ManualResetEventSlim())
			{
				work.Add(() =>
				{
					try { result = function(); }
					catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
					finally { done.Set(); }
				});
				done.Wait();
			}
			error?.Throw();
			return result;
		}

		/// <summary>Runs frames until the condition holds (checked on the game thread); false if it never did.</summary>
		public bool StepUntil(Func<bool> condition, int maxFrames = 3000)
		{
			return Invoke(() =>
			{
				for (int i = 0; i < maxFrames; i++)
				{
					if (condition()) return true;
					Game.RunOneFrame();
					runQueuedGraphicsWork();
				}
				return condition();
			});
		}

		public void Step(int frames = 1) => StepUntil(() => false, frames);

		/// <summary>Holds a key down for some frames, releases it and runs some more frames.</summary>
		public void Press(Keys key, int downFrames, int afterFrames)
		{
			Invoke(() => keysDown.Add(key));
			Step(downFrames);
			Invoke(() => keysDown.Remove(key));
			Step(afterFrames);
		}

		/// <summary>Holds a key down until the condition holds; false if it never did.</summary>
		public bool Hold(Keys key, Func<bool> condition, int maxFrames)
		{
			Invoke(() => keysDown.Add(key));
			try
			{
				return StepUntil(condition, maxFrames);
			}
			finally
			{
				Invoke(() => keysDown.Remove(key));
			}
		}

		/// <summary>The state of the bubble a speech-bubble scene shows (read on the game thread).</summary>
		public static SpeechBubbleState BubbleState(NineWitches.UI.UISpeechBubble scene) =>
			((NineWitches.Effects.SpeechBubble)typeof(NineWitches.UI.UISpeechBubble).GetField("speechBubble", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(scene)).State;

		/// <summary>
		/// Runs frames until the condition holds, closing each speech bubble once its text is typed, as a player who reads
		/// it presses Enter then. A bubble closed while typing would leave its speaker talking.
		/// </summary>
		public bool StepUntilClosingBubbles(Func<bool> condition, int maxFrames) => StepUntil(() =>
		{
			if (TinyGame.Instance.CurrentScene is NineWitches.UI.UISpeechBubble scene && BubbleState(scene) != SpeechBubbleState.Typing)
				scene.PopScene();
			return condition();
		}, maxFrames);

		public void Dispose()
		{
			work.CompleteAdding();
			try { Directory.Delete(DataDirectory, true); } catch (IOException) { }
		}
	}

	[CollectionDefinition("Game")]
	public sealed class GameCollection : ICollectionFixture<GameFixture>
	{
	}
}
