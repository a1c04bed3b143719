/*
 * Runs an action of the given ActionType and returns its ActionResult.
 */
namespace TorveNor.Design.Flow
{
    public interface IFlowExecutionAction
    {
        ActionResult Run(ActionType typeOfAction);
    }
}
