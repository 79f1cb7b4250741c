/*
 * Move-to limits: Default, AnyEnd or Anywhere.
 */
using TinyEngine;

namespace SylaTo
{
	public enum MoveToLimit
	{
		Default,
		AnyEnd,
		Anywhere,
	}
}
