/*
 * Runs a flow by id on behalf of a user and returns its first output as tile data. RunFlow starts
 * the flow with the folder id, page name and page context id as data pairs, and returns the first
 * result value only when the flow completes immediately. ExecuteFlowAndGetTile and
 * ExecuteFlowAndGetTiles then cast that value to one TileData or a TileData array. When the cast
 * fails or nothing comes back, they return an empty TileData or an empty array, so callers always
 * get a non-null result.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.Tile
{
    [RegisterUser]
    [AutoRegisterService("TileDataReturnService", typeof(ITileDataReturnService))]
    public class TileDataReturnService : AuthenticatedService, ITileDataReturnService
    {
        public static ITileDataReturnService Instance
        {
            get
            {
                // Returns the service registered for the interface through ServicesHolder, which
                // is given a factory creating this class.
                return ServicesHolder.GetService<ITileDataReturnService>(() => new TileDataReturnService());
            }
        }

        #region ITileDataReturnService Implementation

        public TileData ExecuteFlowAndGetTile(AbstractUserContext userContext, string flowId, string folderId, string pageName, string pageContextId)
        {
            // A null result, or a value of another type, gives a new empty TileData instead of
            // null.
            return this.RunFlow(userContext, flowId, folderId, pageName, pageContextId) as TileData ?? new TileData();
        }

        public TileData[] ExecuteFlowAndGetTiles(AbstractUserContext userContext, string flowId, string folderId, string pageName, string pageContextId)
        {
            // Only a TileData array passes the cast; a single TileData or anything else yields an
            // empty array.
            return this.RunFlow(userContext, flowId, folderId, pageName, pageContextId) as TileData[] ?? new TileData[0];
        }

        private object RunFlow(AbstractUserContext userContext, string flowId, string folderId, string pageName, string pageContextId)
        {
            // A null, empty or whitespace flow id skips execution and returns null.
            if (!string.IsNullOrWhiteSpace(flowId))
            {
                FlowExecutionStateInstruction result = FlowExecutionService.Instance.StartFlowWithData(userContext, flowId, new[] {
                    new ServiceLayer.Services.ContextData.DataPair("FolderId", folderId),
                    new ServiceLayer.Services.ContextData.DataPair("PageName", pageName),
                    new ServiceLayer.Services.ContextData.DataPair("PageContextId", pageContextId) });

                // Any instruction other than a completed flow, such as one that needs further
                // interaction, gives null, so only flows that finish in one call produce tiles.
                if (result is FlowCompletedInstruction completedInstruction)
                {
                    var outputData = completedInstruction.ResultData ?? new ServiceLayer.Services.ContextData.DataPair[0];
                    // An empty ResultData array yields null, so callers fall back to their empty defaults.
                    return outputData.Length > 0 ? outputData[0].OutputValue : null;
                }
            }

            return null;
        }

        #endregion
    }
}
