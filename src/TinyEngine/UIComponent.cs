/*
 * Invalidate forwards to the OnInvalidate hook, which does nothing unless a subclass overrides it.
 */
namespace TinyEngine
{
	public abstract class UIComponent : GameObject
	{
		public void Invalidate()
		{
			OnInvalidate();
		}

		protected virtual void OnInvalidate()
		{
		}
	}
}
