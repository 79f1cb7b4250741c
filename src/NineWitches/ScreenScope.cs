/*
 * Screen scopes: None or Viewport.
 */
namespace NineWitches {
	public enum ScreenScope {
		None,
		Viewport
	}
}
