/*
 * Drives the title and settings menus of the shared test game with simulated key presses, then
 * checks the engine statics each option changes and the attributes written to UserSettings.xml.
 * OpenTitle clears the session and scene stack and pushes a fresh MainTitleScene. Press waits
 * until input is accepted before sending a key. Choose walks down the current group with Press,
 * and Saved reads back what the settings file holds. All game state is read and written through
 * fixture.Invoke, and several tests set those statics back in finally blocks or at their end,
 * because the game is shared by the whole collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using NineWitches;
using NineWitches.UI;
using SylaTo;
using TinyEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The title and settings menus, driven by key presses as a player does.</summary>
	[Collection("Game")]
	public class FrontEndTests
	{
		private readonly GameFixture fixture;
		/// <summary>
		/// Set by OpenTitle; tests compare the current scene with it to prove that a menu or child
		/// scene returned to the title.
		/// </summary>
		private MainTitleScene title;

		public FrontEndTests(GameFixture fixture) => this.fixture = fixture;

		/// <summary>
		/// The one settings file that WriteSettings writes, Saved reads and ResetSettings deletes.
		/// </summary>
		private string SettingsPath => Path.Combine(fixture.DataDirectory, "UserSettings.xml");

		// The title as NWGame.ReturnToMainMenu pushes it; its menu takes input once the fade-in is over.
		private UIMenu OpenTitle()
		{
			fixture.Invoke(() =>
			{
				// Closing the session and clearing the stack leaves the new title as the only
				// scene, so nothing left over from an earlier test sits above it or keeps its
				// selection.
				NWGame.CloseSession();
				TinyGame.Instance.ClearScenes();
				title = new MainTitleScene();
				title.PushScene();
			});
			// Fails the test if the title is not on top with its fade finished within the limit;
			// until then its menu takes no keys.
			Assert.True(fixture.StepUntil(() => TinyGame.Instance.CurrentScene == title && !title.IsScreenTransitionRunning, 600));
			// The menu is a private field reached by reflection, so renaming the field "menu"
			// breaks every test in this class.
			return (UIMenu)typeof(MainTitleScene).GetField("menu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(title);
		}

		// No input is taken while a scene fades, nor for 100 ms after a scene is popped.
		private void Press(Keys key)
		{
			// Without this wait a key sent during a fade, or during the pause after a pop, would
			// be dropped and the next selection assertion would fail.
			Assert.True(fixture.StepUntil(() => !TinyGame.Instance.CurrentScene.IsScreenTransitionRunning && !InputEngine.IsSuspended, 300));
			fixture.Press(key, 1, 1);
		}

		private MenuButtonKind Selected(UIMenu menu) => fixture.Invoke(() => menu.CurrentMenuGroup.SelectedButton.ButtonKind);

		// Moves down the current group to the option and, unless it holds a value, selects it with Enter.
		private void Choose(UIMenu menu, MenuButtonKind kind, bool select = true)
		{
			// At most 8 Down presses; the groups wrap (Up from LoadGame reaches Exit), so any
			// option in a group of up to 8 is reached, and the assertion after the loop catches an
			// option that is missing.
			for (int i = 0; i < 8 && Selected(menu) != kind; i++)
				Press(Keys.Down);
			Assert.Equal(kind, Selected(menu));
			if (select)
				Press(Keys.Enter);
		}

		private void WriteSettings(string xml)
		{
			Directory.CreateDirectory(fixture.DataDirectory);
			File.WriteAllText(SettingsPath, xml);
		}

		/// <summary>
		/// Returns null for a missing attribute; values compare as the strings written, such as
		/// "0.9" or "true".
		/// </summary>
		private string Saved(string name) => XDocument.Load(SettingsPath).Root.Attribute(name)?.Value;

		[Fact]
		public void TitleMenuMovesWrapsAndOpensAndClosesSettings()
		{
			var menu = OpenTitle();
			Assert.Equal(MenuButtonKind.LoadGame, Selected(menu));
			// LoadGame is first and Exit is last, so Up wraps to Exit and Down wraps back.
			Press(Keys.Up);
			Assert.Equal(MenuButtonKind.Exit, Selected(menu));
			Press(Keys.Down);
			Assert.Equal(MenuButtonKind.LoadGame, Selected(menu));

			Choose(menu, MenuButtonKind.Settings);
			Assert.Equal(MenuButtonKind.Language, Selected(menu));
			Choose(menu, MenuButtonKind.Audio);
			Assert.Equal(MenuButtonKind.FXVolume, Selected(menu));
			// Esc (or Q) closes one group at a time; a closed group starts again at its first option.
			Press(Keys.Escape);
			Assert.Equal(MenuButtonKind.Audio, Selected(menu));
			Press(Keys.Q);
			Assert.Equal(MenuButtonKind.Settings, Selected(menu));
			// Enter reopens Settings at its first option, Language, and not at Audio, which was
			// open before.
			Press(Keys.Enter);
			Assert.Equal(MenuButtonKind.Language, Selected(menu));
			Assert.Same(title, fixture.Invoke(() => TinyGame.Instance.CurrentScene));
		}

		[Fact]
		public void LanguageCyclesPackagesSwitchesFontsAndIsSaved()
		{
			// Starting from English fixes the index from which the cycle below is counted.
			fixture.Invoke(() => TextRepository.Load(LanguagePackage.GetPackage(LocalizationHelper.English)));
			var menu = OpenTitle();
			Choose(menu, MenuButtonKind.Settings);
			var packages = fixture.Invoke(() => LanguagePackage.GetPackages().ToList());
			var english = packages.IndexOf(fixture.Invoke(() => TextRepository.LanguagePackage));
			try
			{
				var seen = new List<string>();
				for (int i = 1; i <= packages.Count; i++)
				{
					Press(Keys.Right);
					// The i-th Right press should land on index (english + i) % Count; with 5
					// packages and English at 1, the presses reach 2, 3, 4, 0 and then 1, back at
					// English.
					var package = packages[(english + i) % packages.Count];
					Assert.Same(package, fixture.Invoke(() => TextRepository.LanguagePackage));
					var chinese = package.LanguageTag.StartsWith("zh-");
					Assert.Equal(chinese ? FontSet.Chinese : FontSet.Default, fixture.Invoke(() => SpriteFonts.CurrentSet));
					// Chinese packages have their own logo and prologue card, in the same script.
					var suffix = package.LanguageTag == "zh-CN" ? "ChineseSimplified" : package.LanguageTag == "zh-TW" ? "ChineseTraditional" : "";
					Assert.Equal(("GameLogo" + suffix, "Prologue" + suffix), fixture.Invoke(() => (NWGame.Instance.GameLogoImage.Name, NWGame.Instance.PrologueImage.Name)));
					// The label shows the language's own name, refreshed with the texts.
					var label = fixture.Invoke(() => menu.CurrentMenuGroup.SelectedButton.Text);
					Assert.EndsWith("<" + fixture.Invoke(() => TextRepository.GetValue("Languages." + package.LanguageTag)) + ">", label);
					seen.Add(label);
				}
				// As many distinct labels as packages shows that every language shows a label of
				// its own.
				Assert.Equal(packages.Count, seen.Distinct().Count());
				Press(Keys.Left);
				// Adding Count before the modulus keeps the index non-negative: with English at 0
				// of 5, one step back gives (0 + 5 - 1) % 5 = 4.
				var previous = packages[(english + packages.Count - 1) % packages.Count];
				Assert.Same(previous, fixture.Invoke(() => TextRepository.LanguagePackage));

				Press(Keys.Escape);
				// Leaving the group writes the file with the last language chosen.
				Assert.Equal(previous.LanguageTag, Saved("LanguageTag"));
			}
			finally
			{
				fixture.Invoke(() => TextRepository.Load(packages[english]));
			}
		}

		[Fact]
		public void GamePreferencesSwitchPadStyleOttoModeAndVibrationAndAreSaved()
		{
			fixture.Invoke(() =>
			{
				// Known starting values make each Left or Right press have one expected result.
				PlatformBridge.GameBridge.GamePadStyle = GamePadStyle.XboxOne;
				NWGame.OttoMode = false;
				InputEngine.AllowVibration = true;
			});
			var menu = OpenTitle();
			Choose(menu, MenuButtonKind.Settings);
			Choose(menu, MenuButtonKind.Game);
			Assert.Equal(MenuButtonKind.GamePadStyle, Selected(menu));
			Press(Keys.Right);
			Assert.Equal(GamePadStyle.PlayStation4, fixture.Invoke(() => PlatformBridge.GameBridge.GamePadStyle));
			// Only the styles the platform offers are cycled: the next one wraps back to the first.
			Press(Keys.Right);
			Assert.Equal(GamePadStyle.XboxOne, fixture.Invoke(() => PlatformBridge.GameBridge.GamePadStyle));
			// Back to PlayStation4, the style the file must hold at the end.
			Press(Keys.Left);
			// false because these options change with Left and Right; Enter on them does nothing.
			Choose(menu, MenuButtonKind.OttoMode, false);
			Press(Keys.Right);
			Assert.True(fixture.Invoke(() => NWGame.OttoMode));
			Choose(menu, MenuButtonKind.Vibration, false);
			Press(Keys.Left);
			Assert.False(fixture.Invoke(() => InputEngine.AllowVibration));
			// Enter on a value is refused; nothing changes.
			Press(Keys.Enter);
			Assert.False(fixture.Invoke(() => InputEngine.AllowVibration));

			// Saved when leaving the settings.
			Press(Keys.Escape);
			// The first Escape leaves the Game group and the second leaves Settings, which writes
			// the file.
			Press(Keys.Escape);
			Assert.Equal(("PlayStation4", "true", "false"), (Saved("GamePadStyle"), Saved("OttoMode"), Saved("Vibration")));
			fixture.Invoke(() => NWGame.OttoMode = false);
		}

		[Fact]
		public void FullscreenSwitchesBackFromWindowedAndIsSaved()
		{
			var graphics = fixture.Game.Graphics;
			// Starting in a window makes the first Right switch to full screen.
			fixture.Invoke(() => fixture.Game.SwitchToWindowedMode(GraphicsAdapter.DefaultAdapter.CurrentDisplayMode));
			try
			{
				var menu = OpenTitle();
				// Opening the title stores the current display mode.
				Assert.Equal("false", Saved("Fullscreen"));
				Choose(menu, MenuButtonKind.Settings);
				Choose(menu, MenuButtonKind.Video);
				Press(Keys.Right);
				Assert.True(fixture.Invoke(() => graphics.IsFullScreen));

				// Back to a window only where a display mode fits one (else an error sound, still full screen).
				var windowed = fixture.Invoke(() => fixture.Game.GetDisplayModeForWindowedMode());
				Press(Keys.Right);
				// When no display mode fits a window, the press keeps full screen; otherwise it
				// goes windowed and the next Right returns to full screen, so the file records
				// "true" in both cases.
				Assert.Equal(windowed == null, fixture.Invoke(() => graphics.IsFullScreen));
				if (windowed != null)
					Press(Keys.Right);
				Press(Keys.Escape);
				Press(Keys.Escape);
				Assert.Equal("true", Saved("Fullscreen"));
			}
			finally
			{
				fixture.Invoke(() => fixture.Game.SwitchToFullScreen());
			}
		}

		[Fact]
		public void VolumesStepByTenthsAndMuteSpeechBubblesAreSaved()
		{
			fixture.Invoke(() =>
			{
				// FX at 1 gives 0.9 after one Left; music at 0.3 gives 0.4 after Right, and then 4
				// Lefts bring it down to exactly 0.
				SoundEngine.FXVolume = 1f;
				SoundEngine.MusicVolume = 0.3f;
				SoundEngine.MuteSpeechBubbles = false;
			});
			var menu = OpenTitle();
			Choose(menu, MenuButtonKind.Settings);
			Choose(menu, MenuButtonKind.Audio);
			Press(Keys.Left);
			Assert.Equal(0.9f, fixture.Invoke(() => SoundEngine.FXVolume));
			Choose(menu, MenuButtonKind.MusicVolume, false);
			Press(Keys.Right);
			Assert.Equal(0.4f, fixture.Invoke(() => SoundEngine.MusicVolume));
			for (int i = 0; i < 4; i++)
				Press(Keys.Left);
			Assert.Equal(0f, fixture.Invoke(() => SoundEngine.MusicVolume));
			// At zero volume the option's label shows the "Misc.Muted" text.
			Assert.Contains(fixture.Invoke(() => TextRepository.GetValue("Misc.Muted")), fixture.Invoke(() => menu.CurrentMenuGroup.SelectedButton.Text));
			Choose(menu, MenuButtonKind.MuteSpeechBubbles, false);
			Press(Keys.Right);
			Assert.True(fixture.Invoke(() => SoundEngine.MuteSpeechBubbles));

			Press(Keys.Escape);
			Press(Keys.Escape);
			// Volumes are saved as plain numbers, "0.9" and "0", whatever the culture.
			Assert.Equal(("0.9", "0", "true"), (Saved("FXVolume"), Saved("MusicVolume"), Saved("MuteSpeechBubbles")));
			fixture.Invoke(() => { SoundEngine.FXVolume = 1f; SoundEngine.MusicVolume = 1f; SoundEngine.MuteSpeechBubbles = false; });
		}

		[Theory]
		[InlineData(GamePadStyle.XboxOne)]
		[InlineData(GamePadStyle.PlayStation4)]
		public void ControlsShowKeyboardAndPadLabelsAndGoBack(GamePadStyle style)
		{
			// Set before the title opens so the controls scene shows labels for this style.
			fixture.Invoke(() => PlatformBridge.GameBridge.GamePadStyle = style);
			var menu = OpenTitle();
			Choose(menu, MenuButtonKind.Settings);
			Choose(menu, MenuButtonKind.Controls);
			Assert.True(fixture.StepUntil(() => TinyGame.Instance.CurrentScene is ControlsScene scene && !scene.IsScreenTransitionRunning, 600));
			var controls = (ControlsScene)fixture.Invoke(() => TinyGame.Instance.CurrentScene);
			// The labels are a private field read by reflection; their Text holds text keys, not
			// resolved texts.
			var labelList = (List<TextSprite>)typeof(ControlsScene).GetField("labelList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controls);

			// Without a pad the keyboard is shown first; Right switches to the pad of the chosen style.
			foreach (var device in new[] { "Keyboard", style.ToString() })
			{
				var labels = fixture.Invoke(() => labelList.Select(l => l.Text).ToList());
				// 11 labels per device, each a key under "Controls.<device>." that the loaded
				// texts contain.
				Assert.Equal(11, labels.Count);
				Assert.All(labels, key => Assert.True(key.StartsWith("Controls." + device + ".") && TextRepository.ContainsKey(key), key));
				Press(Keys.Right);
			}

			// Q leaves the controls scene and returns to the title.
			Press(Keys.Q);
			Assert.Same(title, fixture.Invoke(() => TinyGame.Instance.CurrentScene));
			fixture.Invoke(() => PlatformBridge.GameBridge.GamePadStyle = GamePadStyle.XboxOne);
		}

		[Fact]
		public void CreditsPlayTheirSongAndBackStopsIt()
		{
			var menu = OpenTitle();
			Choose(menu, MenuButtonKind.Settings);
			Choose(menu, MenuButtonKind.Game);
			Choose(menu, MenuButtonKind.Credits);
			Assert.True(fixture.StepUntil(() => TinyGame.Instance.CurrentScene is CreditsScene scene && !scene.IsScreenTransitionRunning, 600));
			// Only the end of the name is compared with the song's enum name.
			Assert.EndsWith(SongName.KeepMoving.ToString(), fixture.Invoke(() => SoundEngine.GetCurrentSongStateInfo()?.SongName));

			Press(Keys.Escape);
			Assert.Same(title, fixture.Invoke(() => TinyGame.Instance.CurrentScene));
			Assert.Null(fixture.Invoke(() => SoundEngine.GetCurrentSongStateInfo()?.SongName));
		}

		[Fact]
		public void ExitAsksFirstCancelStaysAcceptExits()
		{
			int exits = 0;
			EventHandler<EventArgs> onExiting = (s, e) => exits++;
			var menu = OpenTitle();
			// Attached on the game thread and removed in finally, so later tests don't add to the
			// count.
			fixture.Invoke(() => fixture.Game.Exiting += onExiting);
			try
			{
				Choose(menu, MenuButtonKind.Exit);
				var box = Assert.IsType<MessageBoxScene>(fixture.Invoke(() => TinyGame.Instance.CurrentScene));
				// The box shows the texts of "MessageBox.ExitGame.Message/Accept/Cancel".
				Assert.Equal(TextRepository.GetValue("MessageBox.ExitGame.Message"), fixture.Invoke(() => box.Message));
				Assert.All(new[] { "Message", "Accept", "Cancel" }, part => Assert.True(fixture.Invoke(() => TextRepository.ContainsKey("MessageBox.ExitGame." + part)), part));

				// Escape cancels the box without raising Exiting.
				Press(Keys.Escape);
				Assert.Same(title, fixture.Invoke(() => TinyGame.Instance.CurrentScene));
				Assert.Equal(0, exits);

				// Accepting calls Game.Exit, which raises Exiting; the shared test game runs its frames itself, so it
				// goes on running.
				Press(Keys.Enter);
				Assert.IsType<MessageBoxScene>(fixture.Invoke(() => TinyGame.Instance.CurrentScene));
				Press(Keys.Enter);
				Assert.Same(title, fixture.Invoke(() => TinyGame.Instance.CurrentScene));
				Assert.Equal(1, exits);
			}
			finally
			{
				fixture.Invoke(() => fixture.Game.Exiting -= onExiting);
			}
		}

		[Fact]
		public void SettingsFileIsReadBackAtStart()
		{
			// Every value differs from the defaults that ResetSettings sets, so each assertion
			// below proves that the file applied it.
			WriteSettings("<Settings LanguageTag=\"zh-TW\" OttoMode=\"true\" Vibration=\"false\" FXVolume=\"0.2\" " +
				"MusicVolume=\"0.6\" MuteSpeechBubbles=\"true\" GamePadStyle=\"PlayStation4\" Fullscreen=\"false\" />");
			try
			{
				// Load returns true when the file was read.
				fixture.Invoke(() => Assert.True(UserSettings.Load()));
				fixture.Invoke(() =>
				{
					Assert.Equal("zh-TW", TextRepository.LanguagePackage.LanguageTag);
					Assert.Equal(FontSet.Chinese, SpriteFonts.CurrentSet);
					Assert.True(NWGame.OttoMode);
					Assert.False(InputEngine.AllowVibration);
					Assert.Equal((0.2f, 0.6f), (SoundEngine.FXVolume, SoundEngine.MusicVolume));
					Assert.True(SoundEngine.MuteSpeechBubbles);
					Assert.Equal(GamePadStyle.PlayStation4, PlatformBridge.GameBridge.GamePadStyle);
					// The start then opens a window if a display mode fits one.
					Assert.False(fixture.Game.Graphics.IsFullScreen);
					// Values applied from the file don't count as unsaved changes.
					Assert.False(UserSettings.HasChanges);
				});
			}
			finally
			{
				ResetSettings();
			}
		}

		// A style the platform does not offer (or does not know) is skipped; the rest of the file still applies.
		[Theory]
		[InlineData("NintendoSwitch")]
		[InlineData("Gameboy")]
		public void UnavailablePadStyleInSettingsIsIgnored(string style)
		{
			// Starting from XboxOne makes the skipped style visible: the style stays as it was.
			fixture.Invoke(() => PlatformBridge.GameBridge.GamePadStyle = GamePadStyle.XboxOne);
			WriteSettings($"<Settings GamePadStyle=\"{style}\" OttoMode=\"true\" />");
			try
			{
				fixture.Invoke(() => UserSettings.Load());
				Assert.Equal(GamePadStyle.XboxOne, fixture.Invoke(() => PlatformBridge.GameBridge.GamePadStyle));
				Assert.True(fixture.Invoke(() => NWGame.OttoMode));
			}
			finally
			{
				ResetSettings();
			}
		}

		// A settings file that is not XML, or holds a value of the wrong form, stops the load with the parser's
		// exception (the start fails with it): nothing catches it.
		[Theory]
		[InlineData("<Settings OttoMode=\"true\"", typeof(System.Xml.XmlException))]
		[InlineData("<Settings FXVolume=\"loud\" />", typeof(FormatException))]
		public void MalformedSettingsFileThrows(string content, Type error)
		{
			WriteSettings(content);
			try
			{
				// Recording the exception inside Invoke catches it on the game thread and hands it
				// back as a value, so its exact type can be checked.
				Assert.IsType(error, fixture.Invoke(() => Record.Exception(() => UserSettings.Load())));
			}
			finally
			{
				ResetSettings();
			}
		}

		/// <summary>
		/// Deletes the file and puts back the defaults: English, OttoMode off, vibration on, both
		/// volumes at 1, speech bubbles on, XboxOne pads and full screen.
		/// </summary>
		private void ResetSettings()
		{
			File.Delete(SettingsPath);
			fixture.Invoke(() =>
			{
				TextRepository.Load(LanguagePackage.GetPackage(LocalizationHelper.English));
				NWGame.OttoMode = false;
				InputEngine.AllowVibration = true;
				SoundEngine.FXVolume = SoundEngine.MusicVolume = 1f;
				SoundEngine.MuteSpeechBubbles = false;
				PlatformBridge.GameBridge.GamePadStyle = GamePadStyle.XboxOne;
				fixture.Game.Graphics.IsFullScreen = true;
			});
		}
	}
}
