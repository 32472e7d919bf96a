/*
 * Enumerates the five comparison operators a condition can apply, numbered zero to four.
 */
namespace Components.UI.Macros.Input
{
	public enum ConditionComparisonType
	{
		Greater_Than = 0x0,
		Greater_Than_Equals = 0x1,
		Less_Than = 0x2,
		Less_Than_Equals = 0x3,
		Equals = 0x4,
	}
}
