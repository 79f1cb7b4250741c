/*
 * Displays one save slot: a screenshot, play time, chapter and save time, or an empty or obsolete
 * marker. LoadCore reads the save file's info through IOBridge and sets the State. A save whose
 * major version differs from SaveFile.CurrentVersion is Obsolete, one that matches is Used, and a
 * missing save stays Empty. LoadCore also picks a chapter screenshot and, unless default
 * screenshots are enabled, loads the saved screenshot file. Invalidate, run on load and on every
 * Position change, reapplies fonts and scales and lays out all labels relative to the slot's 80x45
 * area. OnDraw draws images with point sampling and labels with linear sampling.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SylaTo;
using TinyEngine;

namespace NineWitches.UI
{
    // Inside the namespace, so these bridge properties win over the bridge types of the same name from SylaTo.
    using static SylaTo.PlatformBridge;

    public sealed class UISaveSlot : UIComponent
    {
        /// <summary>
        /// The chapter label is not localizable here because its text is looked up explicitly in
        /// OnInvalidate.
        /// </summary>
        private readonly TextSprite chapterLabel = new TextSprite(SpriteFonts.Regular)
        {
            Color = ColorPalette.Text * 0.5f,
            IsLocalizable = false,
            PivotOrigin = RectanglePoint.Top,
        };

        /// <summary>
        /// Drawn at a quarter scale when the platform option for default screenshots is on.
        /// </summary>
        private readonly ImageSprite defaultScreenshot = new ImageSprite()
        {
            Scale = new Vector2(0.25f),
        };

        /// <summary>
        /// The empty and obsolete labels are centred on the slot and rotated 30 degrees.
        /// </summary>
        private readonly TextSprite emptyLabel = new TextSprite(SpriteFonts.Bold)
        {
            Color = ColorPalette.SlotEmpty,
            PivotOrigin = RectanglePoint.Middle,
            Degrees = 30,
        };

        private readonly TextSprite lastSavedLabel = new TextSprite(SpriteFonts.Outlined)
        {
            Color = ColorPalette.Text,
            PivotOrigin = RectanglePoint.Bottom,
        };

        private readonly ImageSprite emptySlot = new ImageSprite(NWGame.UIAtlas.EmptySaveSlot)
        {
            Color = Color.White * 0.2f,
        };

        private readonly TextSprite obsoleteLabel = new TextSprite(SpriteFonts.Bold)
        {
            Color = ColorPalette.SlotObsolete,
            Text = "Misc.Obsolete",
            PivotOrigin = RectanglePoint.Middle,
            Degrees = 30,
        };

        private readonly TextSprite playTimeLabel = new TextSprite(SpriteFonts.Regular)
        {
            Color = ColorPalette.Text,
            PivotOrigin = RectanglePoint.Top,
        };

        /// <summary>
        /// A single pixel scaled to 78x11, shared by all slots, darkening a band over the
        /// screenshot. Each slot moves it to its own position just before drawing it.
        /// </summary>
        private static readonly ImageSprite slotBand = new ImageSprite(NWGame.EnvironmentAtlas.Pixel)
        {
            Color = Color.Black * 0.7f,
            Scale = new Vector2(78, 11),
        };

        /// <summary>
        /// Size of a slot in UI units. The layout in OnInvalidate is derived from it.
        /// </summary>
        public static readonly Vector2 SlotSize = new Vector2(80, 45);

        private Vector2 position;
        private TextureSprite screenshot;

        public UISaveSlot(string fileName, bool isAutoSave)
        {
            FileName = fileName;
            IsAutoSave = isAutoSave;

            LoadCore();
        }

        private static string FormatPlayTime(TimeSpan value)
        {
            // Up to and including exactly one minute, only the less-than-a-minute text is
            // returned.
            if (value.TotalMilliseconds <= 60000)
            {
                return TextRepository.GetValue("PlayTime.LessThanAMinute");
            }

            string suffix1;
            // Whole hours, truncated. For example, 2.9 hours gives 2, and 1 picks the singular
            // suffix.
            double hours = Math.Truncate(value.TotalHours);
            if (hours == 0)
            {
                suffix1 = string.Empty;
            }
            else if (hours == 1)
            {
                suffix1 = TextRepository.GetValue("PlayTime.Hour");
            }
            else
            {
                suffix1 = TextRepository.GetValue("PlayTime.Hours");
            }

            // The hour number is shown only when its suffix text is non-blank.
            string hoursText = string.IsNullOrWhiteSpace(suffix1) ? string.Empty : hours.ToString(CultureInfo.InvariantCulture);

            string suffix2;
            if (value.Minutes == 0)
            {
                suffix2 = string.Empty;
            }
            else if (value.Minutes == 1)
            {
                suffix2 = TextRepository.GetValue("PlayTime.Minute");
            }
            else
            {
                suffix2 = TextRepository.GetValue("PlayTime.Minutes");
            }

            string minutes = string.IsNullOrWhiteSpace(suffix2) ? suffix2 : value.Minutes.ToString(CultureInfo.InvariantCulture);

            // The "and" text appears only when both the hour and minute parts have suffixes.
            string join = !string.IsNullOrWhiteSpace(suffix1) && !string.IsNullOrWhiteSpace(suffix2) ? TextRepository.GetValue("Misc.And") : string.Empty;

            // Example: 2 h 5 min gives "2" plus the Hours text, then the And text, then "5" plus
            // the Minutes text. The parts are joined by single spaces.
            string result = (hoursText + " " + suffix1).Trim();
            result += " " + join + " ";
            result += (minutes + " " + suffix2).Trim();

            if (SpriteFonts.CurrentSet == FontSet.Chinese)
            {
                // The Chinese font set drops every space from the result.
                result = result.Replace(" ", string.Empty);
            }

            return result;
        }

        private void InvalidateFontAndScale()
        {
            chapterLabel.Font = SpriteFonts.Regular;
            chapterLabel.Scale = ScaleInfo.TextSaveSlotSmall * SpriteFonts.ScaleFactor;

            emptyLabel.Font = SpriteFonts.Bold;
            emptyLabel.Scale = ScaleInfo.TextEmptySlot * SpriteFonts.ScaleFactor;

            lastSavedLabel.Font = SpriteFonts.Outlined;
            lastSavedLabel.Scale = ScaleInfo.TextSaveSlot * SpriteFonts.ScaleFactor;

            obsoleteLabel.Font = SpriteFonts.Bold;
            obsoleteLabel.Scale = ScaleInfo.TextEmptySlot;

            playTimeLabel.Font = SpriteFonts.Regular;
            playTimeLabel.Scale = ScaleInfo.TextSaveSlot * SpriteFonts.ScaleFactor;

            chapterLabel.Scale = ScaleInfo.TextSaveSlotSmall * SpriteFonts.ScaleFactor;
        }

        private void LoadCore()
        {
            this.Info = null;
            this.State = SlotState.Empty;

            // An autosave slot shows the uppercased Autosave text in place of the empty-slot
            // marker. Other slots keep the raw key string.
            emptyLabel.Text = IsAutoSave ? TextRepository.GetValue("Misc.Autosave").ToUpper(CultureInfo.InvariantCulture) : "Misc.EmptySlot";

            SaveFileInfo saveFileInfo = IOBridge.GetSaveFileInfo(FileName);

            if (saveFileInfo != null)
            {
                this.Info = saveFileInfo;

                // Only the major version is compared, so minor version differences still count as
                // Used.
                if (saveFileInfo.Version.Major != SaveFile.CurrentVersion.Major)
                {
                    this.State = SlotState.Obsolete;
                }
                else
                {
                    this.State = SlotState.Used;
                }

                // Chapters 1 through 9 map to atlas screenshots 0 through 8. Other chapters leave
                // the previous image in place.
                if (GameHelper.IsBetween(saveFileInfo.Chapter, 1, 9))
                {
                    defaultScreenshot.Image = NWGame.UIAtlas.Screenshots[saveFileInfo.Chapter - 1];
                }

                if (!GameBridge.Options.HasFlag(GameBridgeOptions.DefaultScreenshots))
                {
                    // The screenshot sits beside the save file, with the same name and the
                    // screenshot extension.
                    string screenshotFile = Path.ChangeExtension(FileName, SaveFile.ScreenshotExtension);
                    Stream stream = IOBridge.ReadFile(screenshotFile);

                    if (stream != null)
                    {
                        // The stream is disposed once the texture has been created from it.
                        using (stream)
                        {
                            screenshot = new TextureSprite(NWGame.Instance.GraphicsDevice, stream);
                        }
                    }
                }
            }

            Invalidate();
        }

        protected override void OnDraw(GameTime gameTime)
        {
            // An empty slot shows only the faint placeholder image. A slot without a screenshot
            // gets no image layer at all.
            if (this.State == SlotState.Empty)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);
                emptySlot.Draw(gameTime);
                SpriteBatchHelper.End();
            }
            else if (this.HasScreenshot)
            {
                SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.PointClamp);

                if (GameBridge.Options.HasFlag(GameBridgeOptions.DefaultScreenshots))
                {
                    defaultScreenshot.Draw(gameTime);
                }
                else
                {
                    screenshot.Draw(gameTime);
                }

                // The band shares the slot's top-left corner and is drawn after the screenshot so
                // it overlays it.
                slotBand.Position = Position;
                slotBand.Draw(gameTime);

                SpriteBatchHelper.End();
            }

            SpriteBatchHelper.Begin(SpriteBatchCamera.UI, SamplerState.LinearClamp);

            if (this.State == SlotState.Obsolete)
            {
                obsoleteLabel.Draw(gameTime);
            }
            else if (this.State == SlotState.Empty)
            {
                emptyLabel.Draw(gameTime);
            }

            // Every non-empty slot, obsolete ones included, shows play time, chapter and save
            // time.
            if (this.State != SlotState.Empty)
            {
                playTimeLabel.Draw(gameTime);
                chapterLabel.Draw(gameTime);
                lastSavedLabel.Draw(gameTime);
            }

            SpriteBatchHelper.End();
        }

        protected override void OnInvalidate()
        {
            InvalidateFontAndScale();

            // Slot centre: for a slot at (10, 20), both markers sit at (50, 42.5).
            emptyLabel.Position = new Vector2(Position.X + (SlotSize.X * 0.5f), Position.Y + (SlotSize.Y * 0.5f));
            obsoleteLabel.Position = new Vector2(Position.X + (SlotSize.X * 0.5f), Position.Y + (SlotSize.Y * 0.5f));

            defaultScreenshot.Position = Position;
            // Offset by one pixel up and left of the slot position.
            emptySlot.Position = Position - Vector2.One;

            // Without save info only the empty and obsolete markers are placed, and the text
            // labels keep their old values.
            if (this.Info == null)
            {
                return;
            }

            playTimeLabel.Text = FormatPlayTime(this.Info.PlayTime);
            // Uses the chapter's Number text with its colons removed. A null lookup stays null.
            chapterLabel.Text = TextRepository.GetValue(string.Format("Chapters.{0}.Number", this.Info.Chapter))?.Replace(":", "");

            // An autosave shows the uppercased Autosave text in the highlight colour. Other saves
            // show the last-saved time in the invariant culture's general short pattern, in the
            // normal text colour.
            lastSavedLabel.Text = IsAutoSave ? TextRepository.GetValue("Misc.Autosave").ToUpper(CultureInfo.InvariantCulture) : this.Info.LastSaved.ToString("g", CultureInfo.InvariantCulture);
            lastSavedLabel.Color = IsAutoSave ? ColorPalette.HighlightedText : ColorPalette.Text;
            playTimeLabel.Position = new Vector2(Position.X + (SlotSize.X * 0.5f), Position.Y);

            if (SpriteFonts.CurrentSet == FontSet.Chinese)
            {
                playTimeLabel.PositionY += 1;
            }

            // The chapter label hangs just under the play time, so it must be placed after the
            // play time's position and text are final.
            chapterLabel.Position = playTimeLabel.BoundingBox.GetPoint(RectanglePoint.Bottom, 0, -1);
            lastSavedLabel.Position = new Vector2(Position.X + (SlotSize.X * 0.5f), Position.Y + SlotSize.Y - 3);

            if (screenshot != null)
            {
                screenshot.Position = Position;
                // Stretches any texture into 79x44. For example, a 320x180 texture gets a scale of
                // about (0.247, 0.244).
                screenshot.Scale = new Vector2((SlotSize.X - 1) / screenshot.Texture.Width, (SlotSize.Y - 1) / screenshot.Texture.Height);
            }
        }

        public string FileName { get; private set; }

        public bool HasScreenshot
        {
            // True with default screenshots even when no file was loaded.
            get { return (screenshot?.Texture != null) || GameBridge.Options.HasFlag(GameBridgeOptions.DefaultScreenshots); }
        }

        public SaveFileInfo Info { get; private set; }

        public bool IsAutoSave { get; private set; }

        public TimeSpan PlayTime { get; private set; }

        public Vector2 Position
        {
            get { return position; }
            set
            {
                position = value;
                // Each move re-runs the full layout.
                Invalidate();
            }
        }

        /// <summary>
        /// Re-reads the save info and screenshot, for example after the file on disk has changed.
        /// </summary>
        public void Reload()
        {
            LoadCore();
        }

        public SlotState State { get; private set; }
    }
}
