/*
 * Declares a WCF contract over the extensible folder service for
 * FolderBehaviorActionsFolderExtention, adding one operation that creates a flow from a folder id,
 * name and template id.
 */
using System.ServiceModel;

using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.EntityActions
{
    [ServiceContract]
    public interface IFolderBehaviorActionsFolderService : IExtensibleFolderService<FolderBehaviorActionsFolderExtention>
    {
        [OperationContract]
        string CreateFolderBehaviorActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
    }
}
