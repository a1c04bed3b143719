/*
 * A flow designer action that builds input data for a session and reports whether it is allowed
 * there.
 */
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.ToolboxFilter
{
    public interface IFlowDesignerAction
    {
        DataPair[] CreateInputData(string sessionId);

        bool IsActionAllowed(string sessionId);
    }
}
