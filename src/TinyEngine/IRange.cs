/*
 * Range over T with bounds, delta, an emptiness check and a random pick.
 */
using System;

namespace TinyEngine
{
	public interface IRange<T>
	{
		bool IsEmpty { get; }
		T Delta { get; }
		T Maximum { get; }
		T Minimum { get; }
		T Random();
	}
}
