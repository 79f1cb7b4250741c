namespace SylaTo
{
	/// <summary>
	/// Defines a contract where class instances provide access to an Area instance.
	/// </summary>
	/// <typeparam name="T">
	/// The type of the Area to provide access to.
	/// </typeparam>
	internal interface IAreaProvider<T> where T : Area
	{
		/// <summary>
		/// The constraint limits T to Area or a subclass of it.
		/// </summary>
		T Area { get; }
	}
}
