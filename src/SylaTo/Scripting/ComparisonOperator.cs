/*
 * Six comparison operators for scripts, with Equality as zero.
 */
namespace SylaTo.Scripting
{
	public enum ComparisonOperator
	{
		Equality,
		Inequality,
		Less,
		LessThan,
		Greater,
		GreaterThan,
	}
}
