/*
 * Supplies an expression string for a given RuleStep.
 */
namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public interface IExpressionProvider
	{
		string GetExpression(RuleStep step);
    }
}
