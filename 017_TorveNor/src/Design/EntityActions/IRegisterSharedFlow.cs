/*
 * Declares one method that registers a shared flow for a folder and state names, returning an
 * AbstractRegisterSharedFlow.
 */
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.EntityActions
{
    public interface IRegisterSharedFlow {
        AbstractRegisterSharedFlow RegisterSharedFlow(string flowId, string folderId, string[] stateNames);
    }
}
