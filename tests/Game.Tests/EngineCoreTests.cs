using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using NineWitches;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("Game")]
	public class EngineCoreTests
	{
		private readonly GameFixture fixture;

		public EngineCoreTests(GameFixture fixture) => this.fixture = fixture;

		// Menus and the HUD sit on the scene stack of the running game: only the top scene is active and
		// updated, scenes are drawn back to front down to the first background scene, popping runs top first.
		[Fact]
		public void SceneStackDrawsDownToTheBackgroundAndPopsTopFirst()
		{
			var log = new List<string>();
			var bottom = new LogScene("bottom", SceneSettings.Background, log);
			var middle = new LogScene("middle", SceneSettings.HiddenWhileInactive, log);
			var top = new LogScene("top", SceneSettings.None, log);
			var overlay = new LogScene("overlay", SceneSettings.KeepPreviousScenesAlive, log);
			var cover = new LogScene("cover", SceneSettings.Background, log);
			string[] Frame()
			{
				fixture.Step();
				log.Clear();
				fixture.Step();
				// A late frame may run several updates before its draw.
				return log.Distinct().ToArray();
			}

			int count = fixture.Invoke(() => TinyGame.Instance.SceneCount);
			try
			{
				fixture.Invoke(() =>
				{
					bottom.PushScene();
					middle.PushScene();
					top.PushScene();
					Assert.Same(top, TinyGame.Instance.CurrentScene);
					Assert.True(top.IsSceneActive);
					Assert.False(middle.IsSceneActive);
				});
				Assert.Equal(new[] { "update top", "draw bottom", "draw top" }, Frame());

				fixture.Invoke(() => overlay.PushScene());
				Assert.Equal(new[] { "update bottom", "update middle", "update top", "update overlay", "draw bottom", "draw top", "draw overlay" }, Frame());

				fixture.Invoke(() => cover.PushScene());
				Assert.Equal(new[] { "update cover", "draw cover" }, Frame());

				fixture.Invoke(() =>
				{
					Assert.Same(cover, TinyGame.Instance.PopScene());
					Assert.True(overlay.IsSceneActive);
					log.Clear();
					middle.PopScene();
					Assert.Same(bottom, TinyGame.Instance.CurrentScene);
					Assert.True(bottom.IsSceneActive);
				});
				Assert.Equal(new[] { "deactivate overlay", "activate top", "deactivate top", "activate middle", "deactivate middle", "activate bottom" }, log);
			}
			finally
			{
				fixture.Invoke(() => bottom.PopScene());
			}
			Assert.Equal(count, fixture.Invoke(() => TinyGame.Instance.SceneCount));
		}

		// Menus fetch their images from the atlas by name; a script's unknown image name must come back as null (an asset error).
		[Fact]
		public void AtlasFindsAKnownImageAndNotAnUnknownOne()
		{
			fixture.Invoke(() =>
			{
				var atlas = new Atlas(TinyGame.Instance.Content, PathInfo.EncodeAtlasPath("Menu"), false);
				var image = atlas.GetImage("Background");
				Assert.Equal(new Rectangle(0, 0, 16, 16), image.SourceRect);
				Assert.NotNull(image.Texture);
				Assert.Null(atlas.GetImage("NoSuchImage"));
				Assert.Throws<KeyNotFoundException>(() => atlas["NoSuchImage"]);
			});
		}

		// Texts are keys looked up in the loaded language package; the system language falls back to a package of the same language.
		[Fact]
		public void TextKeysResolveThroughTheLoadedPackage()
		{
			fixture.Invoke(() =>
			{
				var previous = TextRepository.LanguagePackage;
				var package = LanguagePackage.GetPackage("EN-gb", true);
				Assert.Equal("en-US", package.LanguageTag);
				try
				{
					TextRepository.Load(package);
					Assert.Equal("Disclaimer", TextRepository.GetValue("Misc.Disclaimer"));
					Assert.Null(TextRepository.GetValue("Misc.NoSuchKey"));
					Assert.Contains("Mr.", TextSprite.Abbreviations);

					var font = SpriteFonts.Regular;
					Assert.Equal((int)Math.Ceiling(font.MeasureString("LoadingGame").X), new TextSprite(font) { Text = "Misc.LoadingGame" }.Width);
					Assert.Equal((int)Math.Ceiling(font.MeasureString("Misc.NoSuchKey").X), new TextSprite(font) { Text = "Misc.NoSuchKey" }.Width);
				}
				finally
				{
					if (previous != null)
						TextRepository.Load(previous);
				}
			});
		}

		// A sprite's tween (fades, moves) runs to its end value (back to the start after a bounce), calls its callback once and leaves its slot.
		[Theory]
		[InlineData(0, 100f)]
		[InlineData(1, 0f)]
		public void SpriteTweenReachesItsEndValueAndLeavesItsSlot(int bounces, float end)
		{
			fixture.Invoke(() =>
			{
				var sprite = new ImageSprite();
				int stops = 0;
				sprite.Tweens.PositionXTween = FloatTween.StartNew(TweenStyle.QuadraticEaseInOut, 0, 100, 500, bounces, () => stops++);
				var step = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));
				for (int i = 0; i < 4; i++)
					sprite.Update(step);
				Assert.InRange(sprite.PositionX, 1, 99);
				for (int i = 0; i < 20 && sprite.Tweens.PositionXTween != null; i++)
					sprite.Update(step);

				Assert.Null(sprite.Tweens.PositionXTween);
				Assert.Equal(end, sprite.PositionX);
				Assert.Equal(1, stops);
			});
		}

		private sealed class LogScene : Scene
		{
			private readonly string name;
			private readonly List<string> log;

			public LogScene(string name, SceneSettings settings, List<string> log)
				: base(settings)
			{
				this.name = name;
				this.log = log;
			}

			protected override void OnActivate() => log.Add("activate " + name);

			protected override void OnDeactivate() => log.Add("deactivate " + name);

			protected override void OnDraw(GameTime gameTime) => log.Add("draw " + name);

			protected override void OnUpdate(GameTime gameTime)
			{
				base.OnUpdate(gameTime);
				log.Add("update " + name);
			}
		}
	}
}
