/*
 * WCF service contract that takes a flow id, folder, page name and page context id and returns
 * either one TileData or an array of them.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.Tile;

[ServiceContract]
public interface ITileDataReturnService
{
    [OperationContract]
    TileData ExecuteFlowAndGetTile(AbstractUserContext userContext, string flowId, string folderId, string pageName, string pageContextId);

    [OperationContract]
    TileData[] ExecuteFlowAndGetTiles(AbstractUserContext userContext, string flowId, string folderId, string pageName, string pageContextId);
}
