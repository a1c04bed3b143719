/*
 * Declares a WCF service contract for creating action flows and rules inside a folder, plus two
 * plain interfaces: one holds a user-defined action's permission flags, display settings and valid
 * states, and the other holds a type name. Every create operation takes the caller's user context,
 * a target folder id, a name and a template id, and returns a string. The description-generating
 * operations also take the field to generate for, and the folder state transition operation also
 * takes a forFlow flag.
 */
using System.ServiceModel;

using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// Inherits every member of IExtensibleFolderService closed over EntityActionsFolderExtention,
    /// and the operations below are added on top of them.
    /// </summary>
    [ServiceContract]
    public interface IEntityActionsFolderService : IExtensibleFolderService<EntityActionsFolderExtention>
    {
        /// <summary>
        /// Each kind of item has its own operation with the same parameters, so a caller picks the
        /// kind by choosing which operation to call.
        /// </summary>
        [OperationContract]
        string CreateEntityActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        [OperationContract]
        string CreateEntityGroupActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract]
        string CreateValidationEntityActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        [OperationContract]
        string CreateEntityBeforeSaveFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        [OperationContract]
        string CreateEntityAfterSaveFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        [OperationContract]
        string CreateEntityBeforeDeleteFlow(AbstractUserContext userContext, string folderId, string name, string templateId);
        [OperationContract]
        string CreateEntityAfterDeleteFlow(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract]
        string CreateEntityValidationSimpleRule(AbstractUserContext userContext, string folderId, string name, string templateId);
        [OperationContract]
        string CreateEntityValidationAdvanceRule(AbstractUserContext userContext, string folderId, string name, string templateId);

        /// <summary>
        /// Because these are WCF operations, GenerateDescriptionField values must be serializable
        /// to cross the service boundary.
        /// </summary>
        [OperationContract]
        string CreateGenerateDescriptionFlow(AbstractUserContext userContext, string folderId, string name, string templateId, GenerateDescriptionField forField);
        [OperationContract]
        string CreateGenerateDescriptionTextMerge(AbstractUserContext userContext, string folderId, string name, string templateId, GenerateDescriptionField forField);

        [OperationContract]
        string CreateFolderStateTransitionFlow(AbstractUserContext userContext, string folderId, string name, string templateId, bool forFlow);
    }

    /// <summary>
    /// The Can...Required flags are set independently of one another; the remaining members name,
    /// group, order and place the action, and list the states it is valid in.
    /// </summary>
    public interface IUserDefinedActionData
    {
        bool CanAddRequired { get; set; }
        bool CanDeleteRequired { get; set; }
        bool CanViewRequired { get; set; }
        bool CanEditRequired { get; set; }

        bool CanAdministrateRequired { get; set; }

        bool CanSeeHiddenRequired { get; set; }
        bool CanSeeArchivedRequired { get; set; }
        bool CanViewBrowsePageRequired { get; set; }

        bool CanOpenRequired { get; set; }
        bool CanUseRequired { get; set; }

        string ActionName { get; set; }
        string CategoryName { get; set; }
        int Order { get; set; }
        ServiceLayer.Actions.ActionDisplayType DisplayType { get; set; }
        bool IsDefaultGridAction { get; set; }
        bool ShowLoadingIndicatorOutsideDialog { get; set; }

        string[] ValidInStates { get; set; }
    }

    public interface IExtensionTypeFolderBehavior
    {
        string TypeName { get; set; }
    }
}
