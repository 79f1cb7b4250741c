/*
 * Shell kickout modes: none, on use, or after use.
 */
namespace NineWitches {
	public enum ShellKickoutMode {
		None,
		OnUse,
		AfterUse,
	}
}
