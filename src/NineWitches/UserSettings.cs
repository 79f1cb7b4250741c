/*
 * Persists user preferences in UserSettings.xml and keeps a static copy of them. Load applies each
 * attribute found in the file directly to the live engine objects: sound, graphics, game bridge,
 * input and text repository. GatherValues then copies the live values back into the static
 * properties, and HasChanges is cleared. The setters raise HasChanges only when a value actually
 * differs, and Save writes the file only when that flag is set, so callers change engine state,
 * call GatherValues, then Save.
 */
using System;
using System.IO;
using System.Xml;
using SylaTo;
using TinyEngine;

namespace NineWitches
{
    // Inside the namespace, so these bridge properties win over the bridge types of the same name from SylaTo.
    using static SylaTo.PlatformBridge;

    public static class UserSettings
    {
        /// <summary>
        /// Mirror of the live engine settings, filled by GatherValues; fullscreen starts true and
        /// the language tag starts empty.
        /// </summary>
        private static bool allowVibration;
        private static float ambienceVolume;
        private static bool fullscreen = true;
        private static float fxVolume;
        private static GamePadStyle gamePadStyle;
        private static string languageTag = string.Empty;
        private static float musicVolume;
        private static bool muteSpeechBubbles;
        private static bool ottoMode;

        /// <summary>
        /// Member names double as XML attribute names, so renaming one changes the file format.
        /// </summary>
        private enum FieldName
        {
            AmbienceVolume,
            FXVolume,
            Fullscreen,
            GamePadStyle,
            LanguageTag,
            MusicVolume,
            Vibration,
            MuteSpeechBubbles,
            OttoMode
        }

        private static void LoadCore(Stream input)
        {
            using (input)
            {
                var settingsDoc = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched.
                settingsDoc.XmlResolver = null;
                settingsDoc.Load(input);

                var element = settingsDoc.DocumentElement;

                // Each attribute is optional: a missing one leaves the engine value as it is,
                // while a malformed number or boolean makes XmlConvert throw.
                var attribute = element.Attributes[FieldName.AmbienceVolume.ToString()]?.Value;

                if (attribute != null)
                    SoundEngine.AmbienceVolume = XmlConvert.ToSingle(attribute);

                // Fullscreen is only read where the bridge offers windowed mode.
                if (GameBridge.Options.HasFlag(GameBridgeOptions.WindowedMode))
                {
                    attribute = element.Attributes[FieldName.Fullscreen.ToString()]?.Value;

                    if (attribute != null)
                        NWGame.Instance.Graphics.IsFullScreen = XmlConvert.ToBoolean(attribute);
                }

                attribute = element.Attributes[FieldName.FXVolume.ToString()]?.Value;

                if (attribute != null)
                    SoundEngine.FXVolume = XmlConvert.ToSingle(attribute);

                attribute = element.Attributes[FieldName.GamePadStyle.ToString()]?.Value;

                // A style is applied only if it parses and is available on this platform.
                if (attribute != null && Enum.TryParse<GamePadStyle>(attribute, out var gamePadStyle) && GameBridge.IsGamePadStyleAvailable(gamePadStyle))
                    GameBridge.GamePadStyle = gamePadStyle;

                attribute = element.Attributes[FieldName.MusicVolume.ToString()]?.Value;

                if (attribute != null)
                    SoundEngine.MusicVolume = XmlConvert.ToSingle(attribute);

                attribute = element.Attributes[FieldName.OttoMode.ToString()]?.Value;

                if (attribute != null)
                    NWGame.OttoMode = XmlConvert.ToBoolean(attribute);

                attribute = element.Attributes[FieldName.Vibration.ToString()]?.Value;

                if (attribute != null)
                    InputEngine.AllowVibration = XmlConvert.ToBoolean(attribute);

                attribute = element.Attributes[FieldName.LanguageTag.ToString()]?.Value;

                if (attribute != null)
                {
                    // The tag is kept even if no package matches it, in which case no language is
                    // loaded here.
                    LanguageTag = attribute;

                    var languagePackage = LanguagePackage.GetPackage(attribute);

                    if (languagePackage != null)
                        TextRepository.Load(languagePackage);
                }

                attribute = element.Attributes[FieldName.MuteSpeechBubbles.ToString()]?.Value;

                if (attribute != null)
                    SoundEngine.MuteSpeechBubbles = XmlConvert.ToBoolean(attribute);

                // Falls back to the system language when neither the file nor earlier loading
                // produced a package.
                if (TextRepository.LanguagePackage == null)
                {
                    var languagePackage = LanguagePackage.GetPackage(GameBridge.GetSystemLanguageTag(), true);

                    if (languagePackage != null)
                        TextRepository.Load(languagePackage);
                }

                // GatherValues goes through the setters and may raise HasChanges, so the flag is
                // cleared afterwards and freshly loaded settings count as saved.
                GatherValues();
                HasChanges = false;
            }
        }

        public static bool AllowVibration
        {
            get
            {
                return allowVibration;
            }
            set
            {
                if (value != allowVibration)
                {
                    allowVibration = value;
                    HasChanges = true;
                }
            }
        }

        public static float AmbienceVolume
        {
            get
            {
                return ambienceVolume;
            }
            set
            {
                if (value != ambienceVolume)
                {
                    ambienceVolume = value;
                    HasChanges = true;
                }
            }
        }

        public static bool Fullscreen
        {
            get
            {
                return fullscreen;
            }
            set
            {
                // Ignored unless the bridge offers windowed mode, so fullscreen stays fixed
                // elsewhere.
                if (GameBridge.Options.HasFlag(GameBridgeOptions.WindowedMode) && value != fullscreen)
                {
                    fullscreen = value;
                    HasChanges = true;
                }
            }
        }

        public static float FXVolume
        {
            get
            {
                return fxVolume;
            }
            set
            {
                if (value != fxVolume)
                {
                    fxVolume = value;
                    HasChanges = true;
                }
            }
        }

        public static GamePadStyle GamePadStyle
        {
            get
            {
                return gamePadStyle;
            }
            set
            {
                if (value != gamePadStyle)
                {
                    gamePadStyle = value;
                    HasChanges = true;
                }
            }
        }

        /// <summary>
        /// Reads the live engine state into the properties; every value that differs raises
        /// HasChanges.
        /// </summary>
        public static void GatherValues()
        {
            AmbienceVolume = SoundEngine.AmbienceVolume;
            Fullscreen = NWGame.Instance.Graphics.IsFullScreen;
            FXVolume = SoundEngine.FXVolume;
            GamePadStyle = GameBridge.GamePadStyle;
            MusicVolume = SoundEngine.MusicVolume;
            AllowVibration = InputEngine.AllowVibration;
            // With no language package loaded, the tag becomes empty.
            LanguageTag = TextRepository.LanguagePackage?.LanguageTag;
            MuteSpeechBubbles = SoundEngine.MuteSpeechBubbles;
            OttoMode = NWGame.OttoMode;
        }

        public static bool HasChanges { get; private set; }

        public static string LanguageTag
        {
            get
            {
                return languageTag;
            }
            set
            {
                if (value != languageTag)
                {
                    // Null is stored as an empty string.
                    languageTag = value ?? string.Empty;
                    HasChanges = true;
                }
            }
        }

        public static bool Load()
        {
            // Without a file, the current engine values are gathered, and if no language tag
            // results, a package for the system language is loaded; false is returned.
            if (!IOBridge.FileExists("UserSettings.xml"))
            {
                GatherValues();

                if (string.IsNullOrWhiteSpace(LanguageTag))
                {
                    var languagePackage = LanguagePackage.GetPackage(GameBridge.GetSystemLanguageTag(), true);

                    if (languagePackage != null)
                        TextRepository.Load(languagePackage);
                }

                return false;
            }

            var input = IOBridge.ReadFile("UserSettings.xml");

            // Returns true only when the file could be opened and was parsed; a null stream yields
            // false.
            if (input != null)
            {
                using (input)
                {
                    LoadCore(input);
                    return true;
                }
            }

            return false;
        }

        public static float MusicVolume
        {
            get
            {
                return musicVolume;
            }
            set
            {
                if (value != musicVolume)
                {
                    musicVolume = value;
                    HasChanges = true;
                }
            }
        }

        public static bool MuteSpeechBubbles
        {
            get
            {
                return muteSpeechBubbles;
            }
            set
            {
                if (value != muteSpeechBubbles)
                {
                    muteSpeechBubbles = value;
                    HasChanges = true;
                }
            }
        }

        public static bool OttoMode
        {
            get
            {
                return ottoMode;
            }
            set
            {
                if (value != ottoMode)
                {
                    ottoMode = value;
                    HasChanges = true;
                }
            }
        }

        public static void Save()
        {
            // Nothing is written when no setter has recorded a change since the last load or save.
            if (!HasChanges)
                return;

            HasChanges = false;

            var output = new MemoryStream();

            using (var writer = XmlWriter.Create(output))
            {
                writer.WriteStartDocument();
                // Every setting is written as an attribute of one Settings root element, matching
                // what LoadCore reads.
                writer.WriteStartElement("Settings");

                writer.WriteAttributeString(FieldName.LanguageTag.ToString(), LanguageTag);
                writer.WriteAttributeString(FieldName.OttoMode.ToString(), XmlConvert.ToString(OttoMode));
                writer.WriteAttributeString(FieldName.Vibration.ToString(), XmlConvert.ToString(AllowVibration));
                writer.WriteAttributeString(FieldName.AmbienceVolume.ToString(), XmlConvert.ToString(AmbienceVolume));
                writer.WriteAttributeString(FieldName.Fullscreen.ToString(), XmlConvert.ToString(Fullscreen));
                writer.WriteAttributeString(FieldName.FXVolume.ToString(), XmlConvert.ToString(FXVolume));
                // The gamepad style is written by enum name, which LoadCore parses with
                // Enum.TryParse.
                writer.WriteAttributeString(FieldName.GamePadStyle.ToString(), GamePadStyle.ToString());
                writer.WriteAttributeString(FieldName.MusicVolume.ToString(), XmlConvert.ToString(MusicVolume));
                writer.WriteAttributeString(FieldName.MuteSpeechBubbles.ToString(), XmlConvert.ToString(MuteSpeechBubbles));

                writer.Flush();
            }

            // Rewound to the start so the written bytes can be read back by WriteFile.
            output.Position = 0;
            IOBridge.WriteFile("UserSettings.xml", output);
        }
    }
}
