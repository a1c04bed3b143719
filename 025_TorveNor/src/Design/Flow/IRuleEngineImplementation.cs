/*
 * Loads a Rule object given its rule id string.
 */
namespace TorveNor.Design.Flow
{
	public  interface IRuleEngineImplementation
	{
		Rule LoadRule(string ruleId);
	}
}
