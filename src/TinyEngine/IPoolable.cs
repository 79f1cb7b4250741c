/*
 * Poolable objects expose whether they are reusable and a reset for reuse.
 */
namespace TinyEngine
{
	public interface IPoolable
	{
		bool IsReusable { get; }
		void ResetForReuse();
	}
}
