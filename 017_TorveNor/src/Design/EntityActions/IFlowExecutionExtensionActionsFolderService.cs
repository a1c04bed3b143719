/*
 * Declares a WCF contract over the extensible folder service for
 * FlowExecutionExtensionActionsFolderExtention with a single create operation, which takes
 * templateId before name, unlike the other folder create operations.
 */
using System.ServiceModel;

using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.EntityActions
{
    [ServiceContract]
    public interface IFlowExecutionExtensionActionsFolderService : IExtensibleFolderService<FlowExecutionExtensionActionsFolderExtention>
    {
        [OperationContract]
        string CreateFlowExecutionExtentionActionFlow(AbstractUserContext userContext, string folderId, string templateId, string name);
    }
}
