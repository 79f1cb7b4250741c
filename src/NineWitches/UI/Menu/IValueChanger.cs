/*
 * Steps a value forward or backward; each call returns a bool.
 */
namespace NineWitches.UI.Menu
{
	public interface IValueChanger
	{
		bool NextValue();
		bool PreviousValue();
	}
}
