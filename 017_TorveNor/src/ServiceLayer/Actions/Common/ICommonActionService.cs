namespace TorveNor.ServiceLayer.Actions.Common
{
	using System;
	using System.Security.Cryptography;
    using System.ServiceModel;
    using System.Xml.Serialization;
    using Data.DataTypes;
    using Design.Flow.Service;
    using Design.Flow.Service.Execution;
    using Utilities;
    using Design.Report;
    using TorveNor;
    using TorveNor.Data.ORMapper;
    using TorveNor.Design;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Report.Service.Comunication;
    using TorveNor.Design.Flow;
    using TorveNor.Utilities;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.ConfigurationStorage;
    using System.Linq.Expressions;
    using TorveNor.ServiceLayer.Services.FileReference;
    using TorveNor.Design.Properties.Attributes;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Service contract for processing the common actions available on entities and folders.
    /// </summary>
    [ServiceContract]
    public interface ICommonActionService : IAuthenticatedService
    {
        /// <summary>
        /// The reply of this operation is compressed, so a client must be set up to read a
        /// compressed answer; adding or removing the attribute changes the wire contract.
        /// </summary>
        [OperationContract]
        [TorveNor.ServiceLayer.Utilities.MethodCompressReply]
        ActionHeader[] GetActionHeadersForAnyEntity(AbstractUserContext userContext, EntityActionType[] actionTypes, string typeName, string entityID);

        /// <summary>
        /// Unlike the entity variant there is no type name or entity ID here, so only actions not
        /// bound to one entity can be listed; the reply is compressed like the entity variant.
        /// </summary>
        [OperationContract]
        [TorveNor.ServiceLayer.Utilities.MethodCompressReply]
        ActionHeader[] GetGlobalActionHeaders(AbstractUserContext userContext, EntityActionType[] actionTypes);

        [OperationContract]
        void ProcessTextAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string text);

        /// <summary>
        /// The Multi variants apply one value to every entry in the array; each entry carries its
        /// own action and entity, so no separate action name is passed.
        /// </summary>
        [OperationContract]
        void ProcessMultiTextAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, string text);

        [OperationContract]
        void ProcessIntAction(AbstractUserContext userContext, string actionUniqueName, string entityID, int value);

        [OperationContract]
        void ProcessMultiIntAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, int value);

        [OperationContract]
        void ProcessDecimalAction(AbstractUserContext userContext, string actionUniqueName, string entityID, decimal value);

        /// <summary>
        /// The nullable form lets a caller send no value at all, which the plain decimal operation
        /// cannot express.
        /// </summary>
        [OperationContract]
        void ProcessNullableDecimalAction(AbstractUserContext userContext, string actionUniqueName, string entityID, decimal? value);

        [OperationContract]
        void ProcessMultiDecimalAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, decimal value);

        [OperationContract]
        void ProcessMultiNullableDecimalAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, decimal? value);

        [OperationContract]
        void ProcessDateTimeAction(AbstractUserContext userContext, string actionUniqueName, string entityID, DateTime value);

        [OperationContract]
        void ProcessMultiDateTimeAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, DateTime value);

        [OperationContract]
        void ProcessTimespanAction(AbstractUserContext userContext, string actionUniqueName, string entityID, TimeSpan value);

        [OperationContract]
        void ProcessMultiTimespanAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, TimeSpan value);

        [OperationContract]
        void ProcessFileAction(AbstractUserContext userContext, string actionUniqueName, string entityID, TorveNor.Data.DataTypes.FileData value);

        [OperationContract]
        void ProcessMultiFileAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, TorveNor.Data.DataTypes.FileData value);

        /// <summary>
        /// Returns the file tied to a file action for the given entity, so a client can show the
        /// current file before replacing it.
        /// </summary>
        [OperationContract]
        TorveNor.Data.DataTypes.FileData FetchFileActionFile(AbstractUserContext userContext, string actionUniqueName, string entityID);

        [OperationContract]
        void ProcessBoolAction(AbstractUserContext userContext, string actionUniqueName, string entityID, bool value);

        [OperationContract]
        void ProcessMultiBoolAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, bool value);

        [OperationContract]
        void ProcessTitleAndDescriptionAction(AbstractUserContext userContext, string actionUniqueName, string entityID, TitleAndDescription value);

        [OperationContract]
        void ProcessMultiTitleAndDescriptionAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, TitleAndDescription value);

        [OperationContract]
        void ProcessTitleDescriptionAndFileAction(AbstractUserContext userContext, string actionUniqueName, string entityID, TitleDescriptionAndFile value);

        [OperationContract]
        void ProcessMultiTitleDescriptionAndFileAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, TitleDescriptionAndFile value);

        [OperationContract]
        TorveNor.Data.DataTypes.FileData FetchTitleDescriptionAndFileActionFile(AbstractUserContext userContext, string actionUniqueName, string entityID);

        [OperationContract]
        void ProcessSimpleAction(AbstractUserContext userContext, string actionUniqueName, string entityID);

        [OperationContract]
        void ProcessMultiSimpleAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities);

        [OperationContract]
        void ProcessConfirmAction(AbstractUserContext userContext, string actionUniqueName, string entityID);

        [OperationContract]
        void ProcessMultiConfirmAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities);

        [OperationContract]
        void ProcessConfirmWithBoolAnswerAction(AbstractUserContext userContext, string actionUniqueName, string entityID, bool value);

        [OperationContract]
        void ProcessApproveAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string text);

        [OperationContract]
        void ProcessMultiApproveAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, string text);

        [OperationContract]
        void ProcessRejectAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string text);

        [OperationContract]
        void ProcessMultiRejectAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, string text);

        [OperationContract]
        void ProcessMakeSelectionAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string idOfSelection);

        [OperationContract]
        void ProcessMultiMakeSelectionAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, string idOfSelection);

        [OperationContract]
        void ProcessMakeSelectionSearchAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string idOfSelection);

        [OperationContract]
        void ProcessMultiMakeSelectionSearchAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, string idOfSelection);

        [OperationContract]
        ActionSelectionItem[] SearchMakeSelectionSearchActionItems(AbstractUserContext userContext, string actionUniqueName, string entityID, string searchText);

        [OperationContract]
        void ProcessMakeMultiSelectionAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string[] idsOfSelection);

        [OperationContract]
        void ProcessMultiMakeMultiSelectionAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, string[] idsOfSelection);

        [OperationContract]
        void ProcessEditListAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string[] list);

        [OperationContract]
        void ProcessMultiEditListAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, string[] list);

        /// <summary>
        /// Returns the file contents inline, while the file reference variant below returns a
        /// reference instead of the data.
        /// </summary>
        [OperationContract]
        TorveNor.Data.DataTypes.FileData ProcessDownloadFileAction(AbstractUserContext userContext, string actionUniqueName, string entityID);

        [OperationContract]
        TorveNor.ServiceLayer.Services.FileReference.FileReference ProcessDownloadFileActionForFileReference(AbstractUserContext userContext, string actionUniqueName, string entityID);

        /// <summary>
        /// One file is returned for the whole set of entities, so the result covers every entry in
        /// the array.
        /// </summary>
        [OperationContract]
        TorveNor.Data.DataTypes.FileData ProcessDownloadFileMultipleAction(AbstractUserContext userContext, string actionUniqueName, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities);

        [OperationContract]
        string ProcessDisplayMethodReturnAction(AbstractUserContext userContext, string actionUniqueName, string entityID);

        /// <summary>
        /// The Register operations return an ID that later calls use to refer to the same editing
        /// context; SetFormsTitle and MultiSetFormsTitle take such an ID as their contextId.
        /// </summary>
        [OperationContract]
        string RegisterEditObjectActionContextID(AbstractUserContext userContext, string actionUniqueName);

        /// <summary>
        /// The isSwitch flag is passed through unchanged; the reply is a MergeEditorModel rather
        /// than a plain context ID.
        /// </summary>
        [OperationContract]
        MergeEditorModel RegisterMergeEditorsObjectActionContextID(AbstractUserContext userContext, string actionUniqueName, bool isSwitch);

        [OperationContract]
        string RegisterEditEntityActionContextID(AbstractUserContext userContext, string actionUniqueName, string entityID);

        /// <summary>
        /// Takes the folder the new entity goes into, not an entity ID, since the entity does not
        /// exist yet.
        /// </summary>
        [OperationContract]
        string RegisterAddEntityActionContextID(AbstractUserContext userContext, string actionUniqueName, string entityFolderID);

        [OperationContract]
        string RegisterEditProviderActionContextID(AbstractUserContext userContext, string actionUniqueName);

        [OperationContract]
        void DeleteEntityAction(AbstractUserContext userContext, string actionUniqueName, string entityID);

        [OperationContract]
        void DeleteMultiEntityAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities);

        [OperationContract]
        void PickEntity(AbstractUserContext userContext, string actionUniqueName, string entityID, FolderEntityData data);

        [OperationContract]
        void MultiPickEntity(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, FolderEntityData data);

        [OperationContract]
        TorveNor.Design.Report.Service.Comunication.ResultData GetEntityBrowseData(AbstractUserContext userContext, string actionUniqueName, string entityID);

        [OperationContract]
        void ProcessConfirmGoToFolderAction(AbstractUserContext userContext, string actionUniqueName, string entityID);

        [OperationContract]
        void ProcessMultiConfirmGoToFolderAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities);

        [OperationContract]
        void PickFolder(AbstractUserContext userContext, string actionUniqueName, string entityID, string folderID);

        [OperationContract]
        void MultiPickFolder(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, string folderID);

        [OperationContract]
        void PickFolderByBehaviorType(AbstractUserContext userContext, string actionUniqueName, string entityID, string folderID);

        [OperationContract]
        void MultiPickFolderByBehaviorType(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, string folderID);

        [OperationContract]
        void PickAccounts(AbstractUserContext userContext, string actionUniqueName, string entityID, TorveNor.ServiceLayer.Services.Accounts.Account[] accounts);

        [OperationContract]
        void MultiPickAccounts(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, TorveNor.ServiceLayer.Services.Accounts.Account[] accounts);

        [OperationContract]
        void PickGroups(AbstractUserContext userContext, string actionUniqueName, string entityID, TorveNor.ServiceLayer.Services.Accounts.Group[] groups);

        [OperationContract]
        void MultiPickGroups(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, TorveNor.ServiceLayer.Services.Accounts.Group[] groups);

        /// <summary>
        /// The parameter is named accounts but holds reorder key and value pairs, not accounts.
        /// </summary>
        [OperationContract]
        void ReorderItems(AbstractUserContext userContext, string actionUniqueName, string entityID, TorveNor.ServiceLayer.Services.ServiceCatalog.ReorderItemKeyValuePair[] accounts);

        [OperationContract]
        void MultiReorderItems(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, TorveNor.ServiceLayer.Services.ServiceCatalog.ReorderItemKeyValuePair[] accounts);

        /// <summary>
        /// TryLease returns a string and BreakLease takes only the action name, so a lease is tied
        /// to the action, not to an entity.
        /// </summary>
        [OperationContract]
        string TryLease(AbstractUserContext userContext, string actionUniqueName);

        [OperationContract]
        void BreakLease(AbstractUserContext userContext, string actionUniqueName);

        [OperationContract]
        void SendPortalUrl(AbstractUserContext userContext, string actionUniqueName, SimpleEmail email);

        [OperationContract]
        void ProcessSendEmailAction(AbstractUserContext userContext, string actionUniqueName, string entityId, SimpleEmail email);

        [OperationContract]
        void ProcessMultiSendEmailAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, SimpleEmail email);

        [OperationContract]
        TorveNor.Design.Flow.Service.Execution.FlowExecutionStateInstruction ProcessRunFlowFromInstructionAction(AbstractUserContext userContext, string actionUniqueName, string entityId);

        [OperationContract]
        void SelectEntityAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string selectedEntityID);

        [OperationContract]
        void SelectMultipleEntitiesAction(AbstractUserContext userContext, string actionUniqueName, string entityID, string[] selectedEntityIDs);

        [OperationContract]
        void SelectEntitiesAction(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, string selectedEntityID);

        /// <summary>
        /// desiredCount is passed as a plain int with no bound set in the contract.
        /// </summary>
        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.EntitySearchReturn GetEntitiesForFolder(AbstractUserContext userContext, string folderid, TorveNor.ServiceLayer.Services.Folder.EntityTypeInfo[] typeNames, int desiredCount);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.EntitySearchReturn GetElementRegistrationEntitiesForFolder(AbstractUserContext userContext, string folderid, TorveNor.ServiceLayer.Services.Folder.EntityTypeInfo[] types, TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType[] elementTypes, int desiredCount);

        /// <summary>
        /// Unlike every other operation here, this one and GetByEmail take no user context.
        /// </summary>
        [OperationContract]
        TorveNor.ServiceLayer.Services.Accounts.Group GetByGroupName(string groupName);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Accounts.Account GetByEmail(string emailAddress);

        /// <summary>
        /// The nullable dates and the nullable folder search type may each be left unset; the
        /// booleans and tags are further filters.
        /// </summary>
        [OperationContract]
        TorveNor.Data.ORMapper.EntityHeaderData[] SearchEntities(AbstractUserContext userContext, string textToSearch, TorveNor.ServiceLayer.Services.Folder.EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, TorveNor.ServiceLayer.Services.ConfigurationStorage.FolderSearchType? folderSearchType);

        [OperationContract]
        TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration[] SearchConfigurations(AbstractUserContext userContext, string searchText, TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType[] attributes);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.Folder[] FindRootFoldersWithConfigForUser(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType[] attributes);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.FolderForTree[] FindRootFoldersForTreeWithConfigForUser(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType[] attributes);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.FolderForTree[] GetRootFoldersForTree(AbstractUserContext userContext);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.Folder GetFolderByID(AbstractUserContext userContext, string id);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.FolderForTree GetFolderForTreeByID(AbstractUserContext userContext, string id);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.FolderForTree[] GetMyRecentFoldersForTree(AbstractUserContext userContext);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.FolderForTree[] GetMyFavoritesForTree(AbstractUserContext userContext);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.FolderForTree[] GetSubFoldersForTreeNode(AbstractUserContext userContext, string id);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.Folder[] FindSubFoldersWithConfigForUser(AbstractUserContext userContext, string folderID, TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType[] attributes);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Folder.FolderForTree[] FindSubFoldersForTreeWithConfigForUser(AbstractUserContext userContext, string folderID, TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType[] attributes);

        [OperationContract]
        TorveNor.Data.ORMapper.EntityHeaderData[] GetAllEntities(AbstractUserContext userContext, string id);

        [OperationContract]
        string RegisterSetFormsTitleActionContextID(AbstractUserContext userContext, string actionUniqueName);

        [OperationContract]
        void SetFormsTitle(AbstractUserContext userContext, string actionUniqueName, string entityID, string contextId);

        [OperationContract]
        void MultiSetFormsTitle(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities, string contextId);

        [OperationContract]
        void CheckAndDeleteEntities(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities);

        /// <summary>
        /// Same array form as ProcessMultiConfirmAction, kept as a separate operation so both stay
        /// on the contract.
        /// </summary>
        [OperationContract]
        void ProcessMultiConfirmActionWithWarning(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities);

        [OperationContract]
        void ProcessCreateFolderAction(AbstractUserContext userContext, string actionUniqueName, string folderName, bool addAtRoot, bool createDesignerFolder);

        /// <summary>
        /// Takes the same name and root flag as ProcessCreateFolderAction but not the designer
        /// flag, and returns issues instead of creating anything.
        /// </summary>
        [OperationContract]
        ValidationIssue[] GetCreateFolderActionIssues(AbstractUserContext userContext, string actionUniqueName, string folderName, bool addAtRoot);
    }

    /// <summary>
    /// Represents a delegate that is invoked when an entity action completes
    /// </summary>
    public delegate void InvokeFolderEntityParamMethod<T>(AbstractUserContext userContext, string entityID, string entityName, T paramObject);

    /// <summary>
    /// Represents a delegate that is invoked when an entity action completes
    /// </summary>
    public delegate void InvokeFolderEntityMethod(AbstractUserContext userContext, string entityID, string entityName);


    /// <summary>
    /// Represents a delegate that is invoked that requires an extra paramater.
    /// </summary>
    public delegate void InvokeServiceParamMethod<T>(AbstractUserContext userContext, string entityID, T answer);

    /// <summary>
    /// Represents a delegate that is invoked when an action occurs
    /// </summary>
    public delegate void InvokeServiceMethod(AbstractUserContext userContext, string entityID);

    /// <summary>
    /// Represents a method that can have some return type.
    /// </summary>
    public delegate object InvokeServiceMethodWithAnyReturn(AbstractUserContext userContext, string entityID);

    /// <summary>
    /// Represents a delegate, that can return a value.
    /// </summary>
    public delegate T InvokeServiceMethodWithReturn<T>(AbstractUserContext userContext, string entityID);

    /// <summary>
    /// The array form of InvokeServiceMethodWithReturn, taking all selected entities in one call.
    /// </summary>
    public delegate T InvokeMultipleServiceMethodWithReturn<T>(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Folder.EntityAction[] entities);

    /// <summary>
    /// Represents a delegate that sets a value
    /// </summary>
    /// <param name="userContext"></param>
    /// <param name="obj"></param>
    public delegate void SetValueDelegate(AbstractUserContext userContext, object obj);

    /// <summary>
    /// Receives the result of a merge editor session along with the user context.
    /// </summary>
    public delegate void SetMergeEditorEditedValue(AbstractUserContext userContext, MergeEditorResult mergeEditorResult);

    /// <summary>
    /// Takes no arguments and returns nothing.
    /// </summary>
    public delegate void SimpleDelegate();

    /// <summary>
    /// Defines what type of FormType to show someone (either a simple dialog, or a multi-field flow action-sourced
    /// form)
    /// </summary>
    public enum PropertyEditorType
    {
        /// <summary>
        /// Form is a simple dialog and FlowForm a multi-field form sourced from a flow action, as
        /// the summary above says.
        /// </summary>
        Form,
        FlowForm,
        /// <summary>
        /// PropertyGrid and TabForm are further editor types beyond the two the summary names.
        /// </summary>
        PropertyGrid,
		TabForm,
        /// <summary>
        /// Shows the values without editing them.
        /// </summary>
        ReadOnly,
        /// <summary>
        /// Editors of code and of a web page, which take a whole row: their labels are not lined up.
        /// </summary>
        CodeBehind,
        WebPage
    }
    
    /// <summary>
    /// Specify the input type for a MakeSelection action
    /// </summary>
    public enum MakeSelectionType
    {
        DropDown, //drop down box
        ListBox, //list box without border
        RadioGroup, //horizontal list with radio buttons
    }

    /// <summary>
    /// Specify the input type for a MakeMultiSelection action
    /// </summary>
    public enum MakeMultiSelectionType
    {
        CheckedListBox, //list box without border
        DoubleListBox, //list box with move buttons between boxes
        DoubleCheckedListBox, //list box with check box, but the list is divided in two containing selected items
    }

    /// <summary>
    /// Shared captions for add and remove buttons, so every editor shows the same wording.
    /// </summary>
    public static class UIConstants
    {
        public const string ADD_BUTTON_TEXT = "Add";
        public const string REMOVE_BUTTON_TEXT = "Remove";
    }

    /// <summary>
    /// Takes the user's search text and returns the matches as a plain object array.
    /// </summary>
    public delegate object[] SearchMethodInvoke(AbstractUserContext context, string entityID, string searchText);

    /// <summary>
	/// Defines which type of text is editable
	/// </summary>
	public enum TextType
	{
		ASCII,
		HTML
	}
}
