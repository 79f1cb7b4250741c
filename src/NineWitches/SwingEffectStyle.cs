/*
 * Swing effect styles: None as the zero default, or Slash.
 */
namespace NineWitches
{
	public enum SwingEffectStyle
	{
		None,
		Slash,
	}
}
