using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TinyEngine
{
    /// <summary>
    /// Text drawn with a <see cref="SpriteFont"/>. A localizable text is a <see cref="TextRepository"/>
    /// key and shows the key's text (or the text itself when the key has none); it follows every
    /// language load. Lines are wrapped at <see cref="MaximumWidth"/> and aligned by the column of
    /// <see cref="Sprite.PivotOrigin"/> (left, centre or right). The text can be typed out character
    /// by character, pausing after punctuation.
    /// </summary>
    public class TextSprite : Sprite
    {
        #region Fields

        /// <summary>Typing pauses this many characters' time after the end of a sentence.</summary>
        private const int SentencePause = 25;
        /// <summary>Typing pauses this many characters' time after a comma, colon or semicolon.</summary>
        private const int ClausePause = 10;

        private CharacterCasing characterCasing;
        private SpriteFont font;
        private bool isLocalizable = true;
        private int? lineSpacing;
        private int maximumWidth;
        private float? spacing;
        private string text;
        private int? typingSpeed;

        // Layout, rebuilt when an input below changes.
        private bool layoutValid;
        private SpriteFont layoutFont;
        private int layoutLoadCount;
        private float layoutScaleX;
        private float layoutSpacing;
        private string displayText = string.Empty;
        private string[] lines = new string[0];
        private float[] lineWidths = new float[0];
        private float textWidth;

        // Typing.
        private int pauseCooldown;
        private int typedCount;
        private int typingElapsed;
        private SoundCueInstance typingSound;

        #endregion Fields

        #region Constructors

        public TextSprite(SpriteFont font)
        {
            this.font = font ?? throw new ArgumentNullException(nameof(font));
        }

        #endregion Constructors

        #region Events

        /// <summary>Occurs when a language load changed the shown text of a localizable sprite.</summary>
        public event EventHandler LocalizedTextChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets the abbreviations (such as "Mr.") whose period does not pause the typing.
        /// </summary>
        public static ICollection<string> Abbreviations { get; } = new List<string>();

        public CharacterCasing CharacterCasing
        {
            get => characterCasing;
            set { characterCasing = value; layoutValid = false; }
        }

        public SpriteFont Font
        {
            get => font;
            set { font = value ?? throw new ArgumentNullException(nameof(value)); layoutValid = false; }
        }

        public override int Height
        {
            get { EnsureLayout(); return lines.Length * LineSpacing; }
        }

        public override bool IsEmpty
        {
            get { EnsureLayout(); return displayText.Length == 0; }
        }

        /// <summary>Gets or sets a value indicating whether <see cref="Text"/> is a text key (true by default).</summary>
        public bool IsLocalizable
        {
            get => isLocalizable;
            set { isLocalizable = value; layoutValid = false; }
        }

        /// <summary>Gets the number of lines after wrapping.</summary>
        public int LineCount
        {
            get { EnsureLayout(); return lines.Length; }
        }

        /// <summary>Gets or sets the distance between lines in font pixels (the font's by default).</summary>
        public int LineSpacing
        {
            get => lineSpacing ?? font.LineSpacing;
            set => lineSpacing = value;
        }

        /// <summary>Gets or sets the width, in scaled pixels, at which lines wrap; 0 for none.</summary>
        public int MaximumWidth
        {
            get => maximumWidth;
            set { maximumWidth = value; layoutValid = false; }
        }

        /// <summary>Gets or sets the space between characters in font pixels (the font's by default).</summary>
        public float Spacing
        {
            get => spacing ?? font.Spacing;
            set { spacing = value; layoutValid = false; }
        }

        /// <summary>Gets or sets the text, or the text key when <see cref="IsLocalizable"/>.</summary>
        public string Text
        {
            get => text;
            set
            {
                if (value == text)
                    return;

                text = value;
                layoutValid = false;
                // Another text ends a running typing, which also silences its sound.
                if (IsTyping)
                    FinishTyping();
            }
        }

        /// <summary>Gets or sets the typing time per character in milliseconds (<see cref="TextTypingSettings.TypingSpeed"/> by default).</summary>
        public int TypingSpeed
        {
            get => typingSpeed ?? TextTypingSettings.TypingSpeed;
            set => typingSpeed = value;
        }

        /// <summary>Gets the typing state: Running while characters appear, Paused after punctuation, Stopped when no typing runs (before or after).</summary>
        public RunningState TypingState { get; private set; }

        public override int Width
        {
            get { EnsureLayout(); return (int)Math.Ceiling(textWidth); }
        }

        private bool IsTyping => TypingState == RunningState.Running || TypingState == RunningState.Paused;

        #endregion Properties

        #region Methods

        private void EnsureLayout()
        {
            int loadCount = TextRepository.LoadCount;
            if (layoutValid && layoutFont == font && layoutLoadCount == loadCount && layoutScaleX == ScaleX && layoutSpacing == Spacing)
                return;

            bool languageChanged = layoutValid && isLocalizable && layoutLoadCount != loadCount;
            string previousText = displayText;

            layoutValid = true;
            layoutFont = font;
            layoutLoadCount = loadCount;
            layoutScaleX = ScaleX;
            layoutSpacing = Spacing;

            string value = text ?? string.Empty;
            if (isLocalizable)
                value = TextRepository.GetValue(value) ?? value;
            if (characterCasing == CharacterCasing.Upper)
                value = value.ToUpperInvariant();
            else if (characterCasing == CharacterCasing.Lower)
                value = value.ToLowerInvariant();

            var result = new List<string>();
            if (value.Length > 0)
            {
                float width = maximumWidth > 0 && ScaleX > 0 ? maximumWidth / ScaleX : float.MaxValue;
                foreach (var paragraph in value.Replace("\r\n", "\n").Split('\n'))
                    Wrap(paragraph, width, result);
            }

            lines = result.ToArray();
            lineWidths = new float[lines.Length];
            textWidth = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                lineWidths[i] = Measure(lines[i]);
                textWidth = Math.Max(textWidth, lineWidths[i]);
            }
            displayText = string.Join("\n", lines);

            if (languageChanged && displayText != previousText)
                LocalizedTextChanged?.Invoke(this, EventArgs.Empty);
        }

        private void FinishTyping()
        {
            TypingState = RunningState.Stopped;
            typingSound?.Stop();
            typingSound = null;
        }

        /// <summary>Returns the pause, in milliseconds, after the character typed last.</summary>
        private int GetTypingPause()
        {
            char c = displayText[typedCount - 1];
            char next = displayText[typedCount];
            // Full-width punctuation needs no following space.
            if (c == '。' || c == '！' || c == '？')
                return SentencePause * TypingSpeed;
            if (c == '，' || c == '、' || c == '；' || c == '：')
                return ClausePause * TypingSpeed;
            if (next != ' ' && next != '\n')
                return 0;
            if (c == '!' || c == '?' || c == '…' || (c == '.' && !IsAbbreviation(typedCount - 1)))
                return SentencePause * TypingSpeed;
            if (c == ',' || c == ';' || c == ':')
                return ClausePause * TypingSpeed;
            return 0;
        }

        /// <summary>Determines whether the word ending with the period at index is an abbreviation.</summary>
        private bool IsAbbreviation(int index)
        {
            int start = index;
            while (start > 0 && !char.IsWhiteSpace(displayText[start - 1]))
                start--;
            string word = displayText.Substring(start, index - start + 1);
            foreach (var abbreviation in Abbreviations)
            {
                if (abbreviation.Length > 0 && (string.Equals(word, abbreviation, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(word, abbreviation + ".", StringComparison.OrdinalIgnoreCase)))
                    return true;
            }
            return false;
        }

        /// <summary>Measures a line in font pixels with this sprite's spacing.</summary>
        private float Measure(string line)
        {
            if (line.Length == 0)
                return 0;
            // The shared font is touched only for a spacing of this sprite's own.
            if (spacing == null || spacing.Value == font.Spacing)
                return font.MeasureString(line).X;

            float fontSpacing = font.Spacing;
            font.Spacing = Spacing;
            try
            {
                return font.MeasureString(line).X;
            }
            finally
            {
                font.Spacing = fontSpacing;
            }
        }

        /// <summary>Wraps a paragraph at the width, between words, or between characters for a word too long for a line.</summary>
        private void Wrap(string paragraph, float width, List<string> result)
        {
            if (Measure(paragraph) <= width)
            {
                result.Add(paragraph);
                return;
            }

            string line = string.Empty;
            foreach (var word in paragraph.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (Measure(candidate) <= width)
                {
                    line = candidate;
                    continue;
                }

                if (line.Length > 0)
                    result.Add(line);
                line = string.Empty;
                foreach (char c in word)
                {
                    if (line.Length > 0 && Measure(line + c) > width)
                    {
                        result.Add(line);
                        line = string.Empty;
                    }
                    line += c;
                }
            }
            result.Add(line);
        }

        /// <summary>Measures the text shown now (the typed part while typing), scaled.</summary>
        public Vector2 MeasureDisplayText()
        {
            EnsureLayout();
            int remaining = IsTyping ? typedCount : int.MaxValue;
            float width = 0;
            int lineCount = 0;
            for (int i = 0; i < lines.Length && remaining > 0; i++)
            {
                width = Math.Max(width, remaining >= lines[i].Length ? lineWidths[i] : Measure(lines[i].Substring(0, remaining)));
                lineCount++;
                remaining -= lines[i].Length + 1;
            }
            return new Vector2(width, lineCount * LineSpacing) * Scale;
        }

        protected override void OnDraw(GameTime gameTime)
        {
            EnsureLayout();
            if (lines.Length == 0)
                return;

            DrawVisualEffects(gameTime, VisualEffectDrawOrder.Back);

            var spriteBatch = TinyGame.Instance.SpriteBatch;
            var pivot = Pivot;
            var color = OnGetDrawColor();
            // The pivot column aligns the lines: 0 left, 0.5 centre, 1 right.
            float align = (int)PivotOrigin % 3 / 2f;
            int remaining = IsTyping ? typedCount : int.MaxValue;

            float fontSpacing = font.Spacing;
            if (spacing != null)
                font.Spacing = spacing.Value;
            try
            {
                for (int i = 0; i < lines.Length && remaining > 0; i++)
                {
                    string line = remaining >= lines[i].Length ? lines[i] : lines[i].Substring(0, remaining);
                    var origin = new Vector2(pivot.X - align * (textWidth - lineWidths[i]), pivot.Y - i * LineSpacing);
                    if (line.Length > 0)
                        spriteBatch.DrawString(font, line, Position, color, Rotation, origin, Scale, Effects, 0);
                    remaining -= lines[i].Length + 1;
                }
            }
            finally
            {
                if (spacing != null)
                    font.Spacing = fontSpacing;
            }

            DrawVisualEffects(gameTime, VisualEffectDrawOrder.Front);
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            if (!IsTyping)
                return;

            int time = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (pauseCooldown > 0)
            {
                pauseCooldown -= time;
                if (pauseCooldown > 0)
                    return;
                time = -pauseCooldown;
                pauseCooldown = 0;
                TypingState = RunningState.Running;
            }

            EnsureLayout();
            typingElapsed += time;
            while (typingElapsed >= TypingSpeed)
            {
                typingElapsed -= Math.Max(1, TypingSpeed);
                typedCount++;
                if (typedCount >= displayText.Length)
                {
                    FinishTyping();
                    return;
                }

                pauseCooldown = GetTypingPause();
                if (pauseCooldown > 0)
                {
                    TypingState = RunningState.Paused;
                    typingElapsed = 0;
                    typingSound?.Stop();
                    return;
                }
            }

            // The voice sounds while characters appear; a short sound is started again.
            if (typingSound != null && !typingSound.IsDisposed && !typingSound.IsPlaying)
                typingSound.Play();
        }

        /// <summary>Starts typing the text from its first character.</summary>
        public void StartTyping()
        {
            StartTyping(null);
        }

        /// <summary>Starts typing the text from its first character, playing a sound while characters appear.</summary>
        public void StartTyping(SoundCueInstance sound)
        {
            typingSound?.Stop();
            typingSound = sound;
            typedCount = 0;
            typingElapsed = 0;
            pauseCooldown = 0;
            TypingState = RunningState.Running;

            EnsureLayout();
            if (TypingSpeed <= 0 || displayText.Length == 0)
                FinishTyping();
        }

        /// <summary>Ends a running typing at once, showing the whole text.</summary>
        public void StopTyping()
        {
            if (IsTyping)
                FinishTyping();
        }

        #endregion Methods
    }
}
