/*
 * Holds the game's fixed tuning values in one static class: screen geometry built on a 320 by 180
 * base resolution, durations, counts, ranges, file and folder names and a version string. Several
 * values are derived from BaseWidth, BaseHeight and SafeAreaPadding during type initialization:
 * the base and safe areas, the safe-area vertices, the virtual centre and the control-help
 * positions. Changing those constants moves all of them together.
 */
using System;
using Microsoft.Xna.Framework;
using TinyEngine;

namespace NineWitches
{
    static class GameConfig
    {
        internal const int AstralPlaneEnterInterval = 2000;
        internal const int AstralPlaneExitInterval = 2000;
        internal const int AutoSaveInterval = 180000;
        internal const int AvatarMarkerDelayDuration = 1500;
        internal const int BaseHeight = 180;
        internal const int BaseWidth = 320;
        internal const int BleedIntervalDuration = 3000;
        internal const int BleedSubIntervalDuration = 300;
        internal const float CameraFollowSpeedFactor = 0.075f;
        internal const int ChickenSeedDetectionRange = 60;
        internal const int CompassQuadrantSize = 10;
        internal const int DefaultMessageDuration = 2000;
        internal const int DefaultNoiseMessageDuration = 2000;
        internal const int DefaultPillarboxDuration = 350;
        internal const int DefaultTransitionDuration = 300;
        internal const int DisplayOptionInterval = 100;
        internal const string EncryptionKey = "ENCRYPTION_KEY";
        internal const int FleshImpactDuration = 1000;
        internal const int FollowCooldownDuration = 1500;
        internal const string GameFolder = "Nine Witches Family Disruption";
        internal const int ProfessorGoosebumpsCooldown = 3000;
        internal const string LogFileName = "Log.txt";
        internal const int MapQuadrantSize = 40;
        internal const int MaximumRatCount = 5;
        internal const int MaximumRavenCount = 10;
        internal const int MaximumSuggestionDistance = 190;
        internal const int MaximumWormCount = 500;
        internal const string DefaultWeaponName = "Nambu";
        internal const int SafeAreaPadding = 5;
        internal const int SoulDepthOffset = 10000;
        internal const int SoulMaximumSpeed = 80;
        internal const int SoulSpeed = 40;
        internal const int SoulSpeedTweenDuration = 1000;
        internal const int SpeechBubbleButtonDelay = 400;
        internal const int SpeechBubbleMaximumWidth = 100;
        internal const int PlayerCharacterFollowDistance = 10;
        internal const int PlayerCharacterFollowDistanceInMap = 2;
        internal const int SplashImageDuration = 1800;
        internal const int TutorialInputDelay = 2000;
        internal const int TypingSpeed = 20;
        internal const string UserSettingsFileName = "UserSettings.xml";
        private const string Version = "v7.1.1";

        /// <summary>
        /// Joins the private version constant and CommitHash with a dash. CommitHash starts empty,
        /// so the result ends in a bare dash until something assigns it.
        /// </summary>
        internal static string GetVersionInfo()
        {
            return $"{Version}-{CommitHash}";
        }

        /// <summary>
        /// The full base-resolution rectangle, (0, 0, 320, 180).
        /// </summary>
        internal static Rectangle BaseArea = new Rectangle(0, 0, BaseWidth, BaseHeight);

        internal static readonly Vector2 ChickenThreatDetectionRange = new Vector2(25, 15);
        /// <summary>
        /// Horizontally centred at BaseWidth / 2 = 160. The top and bottom control-help positions
        /// differ only in y (25 versus 162).
        /// </summary>
        internal static readonly Vector2 ControlHelpBottomPosition = new Vector2(BaseWidth / 2f, 162);
        internal static readonly Vector2 ControlHelpTopPosition = new Vector2(BaseWidth / 2f, 25);
        internal static readonly Vector2 FontCorrectionOffset = new Vector2(0, -0.5f);
        /// <summary>
        /// With padding 5 this is (5, 5, 310, 170), which is the base area shrunk by the padding on
        /// every side.
        /// </summary>
        internal static RectangleF SafeArea = new RectangleF(SafeAreaPadding, SafeAreaPadding, BaseWidth - SafeAreaPadding * 2, BaseHeight - SafeAreaPadding * 2);
        /// <summary>
        /// Computed once during type initialization from SafeArea, which is declared above it and
        /// so is already set. A later reassignment of SafeArea does not update these vertices.
        /// </summary>
        internal static readonly Vector2[] SafeAreaVertices = SafeArea.GetVertices();
        internal static readonly Vector2 SpeechBubbleTextPadding = new Vector2(6, 2);
        internal static readonly Vector2 SpeechBubbleMargin = new Vector2(0, 2);
        internal static readonly Int32Range TelephoneNumberRange = new Int32Range(200, 999);
        internal static readonly int[] TelephoneReservedNumbers = new int[] { 110 };
        /// <summary>
        /// The midpoint of the base resolution, (160, 90).
        /// </summary>
        internal static Vector2 VirtualCenter = new Vector2(BaseWidth / 2f, BaseHeight / 2f);

        /// <summary>
        /// Public and writable so it can be filled in at run time. GetVersionInfo reads it on every
        /// call.
        /// </summary>
        public static string CommitHash = string.Empty;
    }
}
