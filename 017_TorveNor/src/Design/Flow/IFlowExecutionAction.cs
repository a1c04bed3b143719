/*
 * Runs an action of a given type and returns its result.
 */
namespace TorveNor.Design.Flow
{
    public interface IFlowExecutionAction
    {
        ActionResult Run(ActionType typeOfAction);
    }
}
