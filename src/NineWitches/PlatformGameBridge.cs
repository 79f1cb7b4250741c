using System.Windows.Forms;
using System.Globalization;
using SylaTo;

namespace NineWitches
{
	/// <summary>
	/// Represents a bridge to platform-specific functionalities.
	/// </summary>
	public sealed class PlatformGameBridge : GameBridge
	{
		/// <summary>
		/// Enables keyboard input, gamepad styles and windowed mode on this platform.
		/// </summary>
		public PlatformGameBridge()
			: base(GameBridgeOptions.Keyboard | GameBridgeOptions.GamePadStyles | GameBridgeOptions.WindowedMode)
		{
		}

		public override string GetSystemLanguageTag()
		{
			// Returns the current culture's name, such as "en-US"; the invariant culture (a C or POSIX
			// locale) has no name and stands for English.
			return CultureInfo.CurrentCulture.Name is { Length: > 0 } name ? name : LocalizationHelper.English;
		}

		public override bool IsGamePadStyleAvailable(GamePadStyle style)
		{
			// Only the PlayStation 4 and Xbox One styles are reported as available.
			return style == GamePadStyle.PlayStation4 || style == GamePadStyle.XboxOne;
		}
	}
}
