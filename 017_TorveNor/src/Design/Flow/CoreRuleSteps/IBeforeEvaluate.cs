/*
 * Declares an internal interface with one parameterless BeforeEvaluate method.
 */
namespace TorveNor.Design.Flow.CoreRuleSteps
{
    interface IBeforeEvaluate
    {
        void BeforeEvaluate();
    }
}
