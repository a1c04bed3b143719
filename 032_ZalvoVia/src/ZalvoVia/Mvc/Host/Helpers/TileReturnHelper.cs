/*
 * Starts a flow named by flowId, passing the folder id, page name and page context id as named
 * data pairs, and takes the flow's first output value as its tile result. Both public methods
 * share the private runner and differ only in the result type they expect. An empty flow id, a
 * flow that does not report completion, or an output of another type gives an empty TileReturn or
 * an empty array instead of null.
 */
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public static class TileReturnHelper
    {
        private static object RunFlow(AbstractUserContext userContext, string flowId, string folderId, string pageName, string pageContextId)
        {
            // A blank flow id skips the service call entirely and yields null.
            if (!string.IsNullOrWhiteSpace(flowId))
            {
                var instruction = ServiceHolder.FlowExecutionService.StartFlowWithData(
                    userContext, flowId,
                    new DataPair[] {
                            new DataPair("FolderId", folderId),
                            new DataPair("PageName", pageName),
                            new DataPair("PageContextId", pageContextId)
                    });

                // Only a completed flow carries result data; any other instruction kind falls
                // through to null.
                var tilesInstruction = instruction as TorveNor.Design.Flow.Service.Execution.FlowCompletedInstruction;
                if (tilesInstruction != null)
                {
                    var resultData = tilesInstruction.ResultData ?? new DataPair[0];
                    // Only the first result pair's value is used, so extra outputs are ignored.
                    return resultData.Length > 0 ? resultData[0].OutputValue : null;
                }
            }
            return null;
        }

        public static TileReturn ExecuteFlow(AbstractUserContext userContext, string flowId, string folderId, string pageName, string pageContextId)
        {
            return RunFlow(userContext, flowId, folderId, pageName, pageContextId) as TileReturn ?? new TileReturn();
        }

        public static TileReturn[] ExecuteFlowAndGetTiles(AbstractUserContext userContext, string flowId, string folderId, string pageName, string pageContextId)
        {
            return RunFlow(userContext, flowId, folderId, pageName, pageContextId) as TileReturn[] ?? new TileReturn[0];
        }
    }
}
