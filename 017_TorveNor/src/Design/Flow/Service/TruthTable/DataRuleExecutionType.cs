/*
 * Three execution choices for a data rule: First, Last or All.
 */
namespace TorveNor.Design.Flow.Service.TruthTable
{
	public enum DataRuleExecutionType
	{
		First,
		Last,
		All
	}
}
