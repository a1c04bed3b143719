using System.ServiceModel;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Service for handling the storage of Configurations.
    /// </summary>
    [ServiceContract]
    public interface IConfigurationStorageService : IBaseEntityService<ElementRegistration>, IBaseEntityActivationService
    {
        /// <summary>
        /// Retrieve all Configurations associated with the given attributes
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        [OperationContract(),]
        [MethodCompressReply()]
        ElementRegistration[] FindConfigurations(AbstractUserContext userContext, ElementType[] attributes);

        /// <summary>
        /// Retrieve all Configurations associated with the given database controlled behaviourType
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        [MethodCompressReply()]
        ElementRegistration[] FindConfigurationsByBehaviour(AbstractUserContext userContext, string behaviourType);

        /// <summary>
        /// Retrieve all Configurations in the given folder path associated with the given attributes
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        ElementRegistration[] FindConfigurationsInFolder(AbstractUserContext userContext, string folderID, params ElementType[] attributes);

        /// <summary>
        /// Retrieve all Configurations in the given folder path and subpath associated with the given attributes
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        ElementRegistration[] FindConfigurationsInFolderAndSubFolders(AbstractUserContext userContext, string folderID, params ElementType[] attributes);

        /// <summary>
        /// Retrieve all Configurations in the given folder associated with the given behaviorType
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"> null will fetch for the Root folder</param>
        /// <param name="inputData">If provided and if the behavior contains required inputs, the flows with matching inputdata will be fetched</param>
        /// <param name="attributes"></param>
        /// <param name="fetchOnlyValids">If true it will return only running flows</param>
        /// <param name="behaviourType"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply]
        ElementRegistration[] FindConfigurationsInFolderByBehaviorType(AbstractUserContext userContext, string folderID, ElementDataQueryDefinition[] inputData, ElementType[] attributes, bool fetchOnlyValids, DecisionsType behaviourType);

        /// <summary>
        /// Retrieve all Configurations in the given folder by the given query filter
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        ElementRegistration[] FindConfigurationsInFolderByQuery(AbstractUserContext userContext, string folderID, BaseElementRegistrationFilter filter);

        /// <summary>
        /// Retrieve all Configurations in the given folder associated with the given name
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        ElementRegistration[] FindConfigurationsInFolderByName(AbstractUserContext userContext, string folderID, string name);

        /// <summary>
        /// Retrieves all element registrations in a folder given a className
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <param name="className"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        [MethodCompressReply()]
        ElementRegistration[] FindConfigurationsInFolderByClassName(AbstractUserContext userContext, string folderID, string className, ElementType[] attributes);

        /// <summary>
        /// Returns an element registration provided the path name
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <param name="name"></param>
        /// <param name="className"></param>
        /// <param name="elementType"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        ElementRegistration FindConfigurationInFolderByNameAndClassName(AbstractUserContext userContext, string folderID, string name, string className, ElementType elementType);

        /// <summary>
        /// Stores element usage for a given element registration. The element usage represents an association of
        /// between an element with other entity
        /// </summary>
        /// <param name="context"></param>
        /// <param name="elementRegistrationId"> </param>
        /// <param name="elementRegistrationUsages"></param>
        void StoreElementUsages(AbstractUserContext context, string elementRegistrationId, ElementRegistrationUsage[] elementRegistrationUsages);

        /// <summary>
        /// Stores element usage for a given element registration. The element usage represents an association of
        /// between an element with other entity
        /// </summary>
        /// <param name="context"></param>
        /// <param name="elementRegistrationId"> </param>
        /// <param name="elementRegistrationUsages"></param>
        [OperationContract]
        void StoreElementUsageDatas(AbstractUserContext context, string elementRegistrationId, ElementUsageData[] elementRegistrationUsages);

        /// <summary>
        /// Lacks [OperationContract], so WCF leaves it out of the service contract and remote
        /// clients cannot call it. Adding the attribute would make it callable remotely.
        /// </summary>
        void StoreElementUsage(AbstractUserContext context, string fromElementRegistrationId, string toEntityId, ElementUsageRole role);


        /// <summary>
        ///  Returns element usage for a given element registration.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="elementRegistrationId"> </param>
        ElementRegistrationUsage[] GetElementUsages(AbstractUserContext context, string elementRegistrationId);

        /// <summary>
        /// Removes an usage
        /// </summary>
        /// <param name="context"></param>
        /// <param name="elementRegistrationUsageId"> </param>
        void RemoveElementUsage(AbstractUserContext context, string elementRegistrationUsageId);

        /// <summary>
        /// Retrieve all Configurations associated with the given search text
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="searchText"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        ElementRegistration[] SearchConfigurations(AbstractUserContext userContext, string searchText, ElementType[] attributes);

        /// <summary>
        /// Search for configurations based on a query filter
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        [OperationContract]
        [MethodCompressReply()]
        ElementRegistration[] SearchConfigurationsByQuery(AbstractUserContext userContext, BaseElementRegistrationFilter filter);

        /// <summary>
        /// Find all configurations with a the given class in its
        /// context.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="className"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        ElementRegistration[] FindConfigurationsByClassName(AbstractUserContext userContext, string className, params ElementType[] attributes);

        /// <summary>
        /// Checks folders in root folder for Configurations of the given type.  If a folder
        /// agrees, then it will return up to one level of folder contents.  Two levels if the model
        /// doesn't agree.
        /// </summary>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        Folder.Folder[] FindSubFoldersWithConfigurationsByQuery(AbstractUserContext userContext, string folderID, BaseElementRegistrationFilter filter);

        /// <summary>
        /// Takes a flat ElementType[] attribute list, where the ByQuery sibling takes a
        /// BaseElementRegistrationFilter. Keep the two in step if either one's matching rules
        /// change.
        /// </summary>
        [OperationContract()]
        [MethodCompressReply()]
        Folder.Folder[] FindSubFoldersWithConfigurations(AbstractUserContext userContext, string folderID, params ElementType[] attributes);

        /// <summary>
        /// Checks folders in root folder for Configurations of the given type.  If a folder
        /// agrees, then it will return up to one level of folder contents.  Two levels if the model
        /// doesn't agree.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        Folder.Folder[] FindRootFoldersWithConfigurationsByQuery(AbstractUserContext userContext, BaseElementRegistrationFilter filter);

        /// <summary>
        /// Returns all the folders that either contains an input element registration(of the given attributes) directly as a child or
        /// if the folder is a parent of another folder which indirectly contains such a registration.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        Folder.Folder[] FindRootFoldersWithConfigurations(AbstractUserContext userContext, ElementType[] attributes);

        /// <summary>
        /// Returns the raw bytes data associated with the given registration ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="registrationID"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        byte[] GetConfigurationData(AbstractUserContext userContext, string registrationID);

        /// <summary>
        /// Returns the raw bytes data associated with the given registration ID regardless of the
        /// folder permissions
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="registrationID"></param>
        /// <returns></returns>
        [OperationContract()]
        [MethodCompressReply()]
        byte[] GetAnyConfigurationData(AbstractUserContext userContext, string registrationID);

        /// <summary>
        /// A WCF operation. Its name sets the SOAP action, so renaming it breaks existing clients.
        /// </summary>
        [OperationContract]
        bool HasConfigurationData(AbstractUserContext userContext, string registrationID);

        /// <summary>
        /// Sets the configuration data without modifying any other registration values
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="registrationID"></param>
        /// <param name="data"></param>
        [OperationContract()]
        void SetConfigurationData(AbstractUserContext userContext, string registrationID, byte[] data);

        /// <summary>
        /// Each operation name here must stay unique. WCF rejects overloaded operations unless they
        /// carry an explicit Name, so a new overload needs one.
        /// </summary>
        [OperationContract()]
        void SaveWithConfigurationData(AbstractUserContext userContext, ElementRegistration configuration, byte[] data);

        /// <summary>
        /// Thumbnail and preview are passed beside the data in one call, so the history entry can
        /// be saved with the data in a single operation.
        /// </summary>
        [OperationContract()]
        void SaveWithHistory(AbstractUserContext userContext, ElementRegistration configuration, byte[] data, byte[] thumbnail, byte[] preview);

        /// <summary>
        /// Works as a pair with HasThumbnail.
        /// </summary>
        [OperationContract()]
        byte[] GetThumbnail(AbstractUserContext userContext, string registrationId);

        /// <summary>
        /// Lacks [OperationContract], so it is absent from the WCF contract. Remote clients must
        /// call GetThumbnail instead.
        /// </summary>
        bool HasThumbnail(AbstractUserContext userContext, string registrationId);

        /// <summary>
        /// Works as a pair with HasPreviewImage, which is not exposed remotely.
        /// </summary>
        [OperationContract()]
        byte[] GetPreviewImage(AbstractUserContext userContext, string registrationId);

        /// <summary>
        /// Keyed by ElementType, not by registration id, so every element of one type gets the same
        /// icon.
        /// </summary>
        [OperationContract()]
        ImageInfo GetElementTypeIcon(AbstractUserContext userContext, ElementType elementType);

        /// <summary>
        /// Lacks [OperationContract], so it is absent from the WCF contract. Only in-process
        /// callers can use it.
        /// </summary>
        bool HasPreviewImage(AbstractUserContext userContext, string registrationId);

        /// <summary>
        /// Takes only a registration id, so the call does not choose which backup is restored.
        /// </summary>
        [OperationContract()]
        void RestoreBackup(AbstractUserContext userContext, string registrationId);
        /// <summary>
        /// Each [OperationContract] applies only to the method declared right after it.
        /// </summary>
        [OperationContract()]
        void AddComment(AbstractUserContext userContext, string registrationId, string comment);

        /// <summary>
        /// Checkpoint name and description are separate parameters. Keep their order when calling,
        /// because both are plain strings and swapping them still compiles.
        /// </summary>
        [OperationContract]
        void CreateCheckpoint(AbstractUserContext userContext, string registrationId, string checkpointName, string description);

        /// <summary>
        /// The three InvokeMethodStep lookups work in sequence. Namespaces come first, then classes
        /// for one namespace, then methods for one class name.
        /// </summary>
        [OperationContract()]
        string[] GetAvailableNamespacesForInvokeMethodStep(AbstractUserContext userContext);

        /// <summary>
        /// The parameter is named Namespace with a capital letter because "namespace" is a C#
        /// keyword. The name is also part of the WCF message, so renaming it changes the wire
        /// contract.
        /// </summary>
        [OperationContract()]
        string[] GetAvailableClassesForInvokeMethodStep(AbstractUserContext userContext, string Namespace);
        
        [OperationContract()]
        string[] GetAvailableMethodsForInvokeMethodStep(AbstractUserContext userContext, string className);

        /// <summary>
        /// Returns a string, presumably the new step's id. The same boolean flags come back in
        /// UpdateInvokeMethodStep, so keep both signatures in step.
        /// </summary>
        [OperationContract()]
        string CreateInvokeMethodStep(AbstractUserContext userContext, string name, string invokeClassName, string invokeMethodName, bool registerForAgentFlows, string parentFolderID, bool matrixSteps);

        /// <summary>
        /// Addressed by stepElementId rather than by folder and name. Its name and folder are not
        /// changed here.
        /// </summary>
        [OperationContract()]
        string UpdateInvokeMethodStep(AbstractUserContext userContext, string stepElementId, string invokeClassName, string invokeMethodName, bool registerForAgentFlows, bool matrixSteps);

        [OperationContract()]
        string[] GetClassesForStepRegistration(AbstractUserContext userContext);

        /// <summary>
        /// The Create* family returns the new registration id as a string. Plain, FromTemplate,
        /// WithSubType and FromBehavior variants differ only in the extra trailing parameters.
        /// </summary>
        [OperationContract()]
        string CreatePage(AbstractUserContext userContext, string folderId, string name);

        [OperationContract()]
        string CreatePageWithSubType(AbstractUserContext userContext, string folderId, string name, string subElementType);

        [OperationContract()]
        string CreatePageFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract()]
        string CreatePageWithSubTypeFromTemplate(AbstractUserContext userContext, string folderId, string name, string subElementType, string templateId);

        [OperationContract()]
        string CreateForm(AbstractUserContext userContext, string folderId, string name);

        /// <summary>
        /// The caller supplies the id here. The other Create overloads do not take one.
        /// </summary>
        [OperationContract()]
        string CreateFormWithId(AbstractUserContext userContext, string folderId, string name, string formId);

        [OperationContract()]
        string CreateFormFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract]
        string CreateFormFromBehavior(AbstractUserContext userContext, string folderId, string name, string templateId, string formBehaviorType);

        [OperationContract()]
        string CreateFormBackground(AbstractUserContext userContext, string folderId, string name);

        [OperationContract()]
        string CreateFormBackgroundFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract()]
        string CreateEndForm(AbstractUserContext userContext, string folderId, string name);

        [OperationContract()]
        string CreateEndFormFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract()]
        string CreateFlow(AbstractUserContext userContext, string folderId, string name);

        /// <summary>
        /// In this WithId variant the id comes before folderId, while in CreateFormWithId it comes
        /// last. All of these parameters are strings, so a swapped argument still compiles.
        /// </summary>
        [OperationContract]
        string CreateFlowWithId(AbstractUserContext userContext, string flowId, string folderId, string name);

        [OperationContract()]
        string CreateFlowFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract]
        string CreateFlowFromTemplateAndBehaviorType(AbstractUserContext userContext, string folderId, string name, string templateId, string flowBehaviorType);

        /// <summary>
        /// Lets the caller set inputs, a folder for stored executions and a run id prefix when
        /// creating the flow.
        /// </summary>
        [OperationContract]
        string CreateFlowWithExtraSettings(AbstractUserContext userContext, string folderId, string name, FlowInputDataDescription[] inputs, string storeFlowExecutionsInFolderId, string flowRunIdPrefix);

        [OperationContract()]
        string CreateAgentFlow(AbstractUserContext userContext, string folderId, string name);

        [OperationContract()]
        string CreateAgentFlowFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);


        /// <summary>
        /// The caller-supplied id comes before folderId here, as in CreateFlowWithId.
        /// </summary>
        [OperationContract]
        string CreateRuleWithId(AbstractUserContext userContext, string ruleId, string folderId, string name);

        [OperationContract()]
        string CreateRule(AbstractUserContext userContext, string folderId, string name);

        [OperationContract()]
        string CreateRuleFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract()]
        string CreateRuleFromTemplateAndBehavior(AbstractUserContext userContext, string folderId, string name, string templateId, string behavior);

        [OperationContract()]
        string CreateTruthTable(AbstractUserContext userContext, string folderId, string name);

        [OperationContract()]
        string CreateTruthTableFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract()]
        string CreateTruthTableFromTemplateAndBehavior(AbstractUserContext userContext, string folderId, string name, string templateId, string behavior);

        [OperationContract()]
        string CreateRuleTable(AbstractUserContext userContext, string folderId, string name);

        [OperationContract()]
        string CreateRuleTableFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract]
        string CreateRuleTableFromTemplateAndBehavior(AbstractUserContext userContext, string folderId, string name, string templateId, string behavior);

        [OperationContract()]
        string CreateMatrixRule(AbstractUserContext userContext, string folderId, string name);

        /// <summary>
        /// Takes a behaviorName, where the other behavior variants take a behavior or behaviorType
        /// string.
        /// </summary>
        [OperationContract]
        string CreateMatrixRuleWithBehavior(AbstractUserContext userContext, string folderId, string name, string behaviorName);

        [OperationContract()]
        string CreateMatrixRuleFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract()]
        string CreateReport(AbstractUserContext userContext, string folderId, string name);

        [OperationContract()]
        string CreateReportFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);

        /// <summary>
        /// The caller-supplied id comes before folderId here, as in CreateFlowWithId.
        /// </summary>
        [OperationContract]
        string CreateReportWithId(AbstractUserContext userContext, string reportId, string folderId, string name);
        /// <summary>
        /// Each [OperationContract] applies only to the method declared right after it.
        /// </summary>
        [OperationContract()]
        string CreateTextMerge(AbstractUserContext userContext, string folderId, string name);

        [OperationContract()]
        string CreateTextMergeFromTemplate(AbstractUserContext userContext, string folderId, string name, string templateId);

        [OperationContract]
        string CreateTextMergeFromTemplateAndBehavior(AbstractUserContext userContext, string folderId, string name, string templateId, string behavior);

        /// <summary>
        /// Unlike the other WithSubType variants, this one also takes a templateId.
        /// </summary>
        [OperationContract()]
        string CreateTextMergeWithSubType(AbstractUserContext userContext, string folderId, string name, string subElementType, string templateId);

        [OperationContract()]
        string CreateTextMergeWithSubTypeFromBehavior(AbstractUserContext userContext, string folderId, string name, string subElementType, string behaviorType);


        /// <summary>
        /// Creates a template for a designer element. The byte[] data is stored as the template
        /// content.
        /// </summary>
        [OperationContract()]
        string CreateDesignerElementTemplate(AbstractUserContext userContext, string folderId, ElementType elementType, string subElementType, string name, byte[] data);

        /// <summary>
        /// The first step of a two-step create. It registers a context and returns its id, which
        /// CreateElementRegistrationFromContext then uses.
        /// </summary>
        [OperationContract()]
        string RegisterElementInfoContext(AbstractUserContext userContext, string folderId, ElementType elementType, string preselectedTemplateId, string preselectedBehaviorType, string subElementType, string defaultName);

        /// <summary>
        /// Needs a context id returned by RegisterElementInfoContext.
        /// </summary>
        [OperationContract()]
        string CreateElementRegistrationFromContext(AbstractUserContext userContext, string contextId);

        /// <summary>
        /// Carries a custom forwarding attribute with the argument true, which the platform reads.
        /// Keep it in step with UnRegisterElementInfoContext.
        /// </summary>
        [ForwardCallToContextProviderRegistrationOwner(true)]
        [OperationContract()]
        ElementContextInfo GetElementInfoFromContext(AbstractUserContext userContext, string contextProviderRegistrationId);

        /// <summary>
        /// Has the same forwarding attribute as GetElementInfoFromContext, so both calls on one
        /// context stay consistent.
        /// </summary>
        [ForwardCallToContextProviderRegistrationOwner(true)]
        [OperationContract()]
        void UnRegisterElementInfoContext(AbstractUserContext userContext, string contextProviderRegistrationId);

        /// <summary>
        /// The copy family takes the source registrationID, a new name and a target folder, and
        /// returns the new id.
        /// </summary>
        [OperationContract()]
        string CreatePageCopy(AbstractUserContext userContext, string registrationID, string newPageName, string folderId);
        
        [OperationContract()]
        string CreateFlowCopy(AbstractUserContext userContext, string registrationID, string newFlowName, string folderId);

        [OperationContract()]
        string CreateRuleCopy(AbstractUserContext userContext, string registrationID, string newRuleName, string folderId);

        [OperationContract()]
        string CreateFormCopy(AbstractUserContext userContext, string registrationID, string newFormName, string folderId);

        [OperationContract()]
        string CreateEndFormCopy(AbstractUserContext userContext, string registrationID, string newEndFormName, string folderId);

        [OperationContract()]
        string CreateReportCopy(AbstractUserContext userContext, string registrationID, string newReportName, string folderId);

        /// <summary>
        /// The name parameter is called newReportName even though this copies a background form. It
        /// is part of the message contract, so renaming it changes the wire contract.
        /// </summary>
        [OperationContract()]
        string CreateBackGroundFormCopy(AbstractUserContext userContext, string registrationID, string newReportName, string folderId);

        /// <summary>
        /// Copies into a given folder, like CreateRuleCopy, with the same parameter order.
        /// </summary>
        [OperationContract()]
        string CopyRuleToFolder(AbstractUserContext userContext, string registrationId, string newRuleName, string folderId);

        /// <summary>
        /// A multi-entity version that returns nothing. Callers get no new ids back.
        /// </summary>
        [OperationContract()]
        void MultiCopyRuleToFolder(AbstractUserContext userContext, EntityAction[] entities, string folderID );

        /// <summary>
        /// Resolves an alias to an id.
        /// </summary>
        [OperationContract()]
        string GetFlowIdByAlias(AbstractUserContext userContext, string flowAlias);

        /// <summary>
        /// Lacks [OperationContract], so it is for in-process use only.
        /// </summary>
        ElementRegistration[] GetUserReportsForFolder(AbstractUserContext context, string folderId);

        /// <summary>
        /// The designer listing operations return DesignerFolderItem. Some use
        /// [MethodCompressReply] and some do not.
        /// </summary>
        [OperationContract]
        [MethodCompressReply()]
        DesignerFolderItem[] GetDesignerItems(AbstractUserContext context, string folderId);

        /// <summary>
        /// Reports which filters the folder supports. Clients can use the result to build a filter
        /// for GetFilteredDesignerItems.
        /// </summary>
        [OperationContract]
        DesignerFolderFilterAbilities GetDesignerFolderFilterAbilities(AbstractUserContext context, string folderId);

        [OperationContract]
        [MethodCompressReply()]
        DesignerFolderItem[] GetElementRegistrationDesignerItems(AbstractUserContext context, string folderId);

        /// <summary>
        /// Takes a DesignerFolderFilter, such as one returned by GetDesignerFolderFilterForPage.
        /// </summary>
        [OperationContract]
        [MethodCompressReply()]
        DesignerFolderItem[] GetFilteredDesignerItems(AbstractUserContext context, string folderId, DesignerFolderFilter filter);

        /// <summary>
        /// Derives a filter from a page context id.
        /// </summary>
        [OperationContract]
        DesignerFolderFilter GetDesignerFolderFilterForPage(AbstractUserContext context, string folderId, string pageContextId);

        /// <summary>
        /// Returns a single item by registration id.
        /// </summary>
        [OperationContract]
        DesignerFolderItem GetDesignerItem(AbstractUserContext context, string elementRegistrationId);

        /// <summary>
        /// Takes a list of entity ids and returns current items for them.
        /// </summary>
        [OperationContract]
        [MethodCompressReply()]
        DesignerFolderItem[] GetUpdatedDesignerItems(AbstractUserContext context, string[] entityIds);

        /// <summary>
        /// Find and Search differ only in that Search takes a subElementType.
        /// </summary>
        [OperationContract]
        [MethodCompressReply()]
        DesignerFolderItem[] FindDesignerItems(AbstractUserContext context, string criteria, string folderId, string[] tags, ElementType[] types);

        [OperationContract]
        [MethodCompressReply()]
        DesignerFolderItem[] SearchDesignerItems(AbstractUserContext context, string criteria, string folderId, string[] tags, ElementType[] types, string subElementType);

        /// <summary>
        /// Accepts several root folder ids and a favorites flag. The sub-tree call that follows
        /// takes a single folder and no favorites flag.
        /// </summary>
        [OperationContract]
        [MethodCompressReply()]
        ElementForTree[] GetElementsForTree(AbstractUserContext userContext, string[] folderIds, bool includeFavorites, bool includeEmptyFolders, ElementType[] attributes, BaseElementRegistrationFilter filter);

        /// <summary>
        /// Returns the children of one folder in the same ElementForTree shape.
        /// </summary>
        [OperationContract]
        [MethodCompressReply()]
        ElementForTree[] GetSubElementsForTree(AbstractUserContext userContext, string folderId, bool includeEmptyFolders, ElementType[] attributes, BaseElementRegistrationFilter filter);

        /// <summary>
        /// With createIfMissing set to false the folder may not exist. Callers should expect that
        /// case.
        /// </summary>
        [OperationContract]
        string GetHistoryFolder(AbstractUserContext userContext, string id, bool createIfMissing);

        [OperationContract]
        void SaveDefaultHeaderData(AbstractUserContext userContext, string elementRegistrationId, DefaultHeaderData data);

        /// <summary>
        /// "Registeration" is part of the operation name, and renaming it changes the WCF contract.
        /// </summary>
        [OperationContract]
        ElementRegistrationInfo[] GetElementRegisterationInfo(AbstractUserContext userContext, string folderId, ElementType[] attributes);
        /// <summary>
        /// The input description has an object form and a string form. The string form is
        /// serialized for the given RestContentType.
        /// </summary>
        [OperationContract]
        ElementInputTypeDescription GetElementInputTypeDescription(AbstractUserContext userContext, string elementRegistrationID);
      
        /// <summary>
        /// Has a double space in its return type, which has no effect.
        /// </summary>
        [OperationContract]
        string  GetElementInputTypeDescriptionString(AbstractUserContext userContext, string elementRegistrationID, RestContentType contentType);
        
        [OperationContract]
        IntegrationSchemaStructure GetIntegrationSchemaStructures(AbstractUserContext userContext, string elementRegistrationID, IntegrationSchemaType schemaType);

        [OperationContract]
        string GetServiceIntegrationData(AbstractUserContext userContext, ServiceIntegrationModel serviceIntegrationModel);

        [OperationContract]
        ElementRegistrationIntegrationStructure GetElementRegistrationIntegrationData(AbstractUserContext userContext, ElementRegistrationIntegrationModel registrationModel);

        /// <summary>
        /// Despite "String" in its name, this returns ElementOutputTypeDescription[] and not a
        /// string.
        /// </summary>
        [OperationContract]
        ElementOutputTypeDescription[] GetElementOutputTypeDescriptionString(AbstractUserContext userContext, string elementRegistrationID, RestContentType contentType);
        
        /// <summary>
        /// This is the output counterpart of GetElementInputTypeDescription.
        /// </summary>
        [OperationContract]
        ElementOutputTypeDescription[] GetElementOutputTypeDescription(AbstractUserContext userContext, string elementRegistrationID);
 
        /// <summary>
        /// Resolves a full path to a registration id.
        /// </summary>
        [OperationContract()]
        string FindConfigurationIdByFullPath(AbstractUserContext userContext, string fullPath);

        /// <summary>
        /// Returns the attribute set of an existing registration.
        /// </summary>
        [OperationContract]
        ElementType[] GetElementAttributesByDesignerId(AbstractUserContext userContext, string elementRegistrationId);

        /// <summary>
        /// A general create call covering every element type, with an optional template, behavior
        /// type and caller-supplied id.
        /// </summary>
        [OperationContract()]
        string CreateElement(AbstractUserContext userContext, string folderId, string name, string templateId, ElementType elementType, string behaviorType, string id);

        /// <summary>
        /// Returns a string result, not an issue array.
        /// </summary>
        [OperationContract()]
        string ValidateElementRegistrationInputs(AbstractUserContext userContext, string elementRegistrationId);

        /// <summary>
        /// Root and sub-folder lookups for folders with external form references.
        /// </summary>
        [OperationContract()]
        Folder.Folder[] FindRootFoldersWithExternalFormReferences(AbstractUserContext userContext);

        /// <summary>
        /// Takes a folderId and returns the children of that folder.
        /// </summary>
        [OperationContract()]
        Folder.Folder[] FindSubFoldersWithExternalFormReferences(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// Maps an element service URL back to a registration id.
        /// </summary>
        [OperationContract()]
        string FindIdByUrl(AbstractUserContext userContext, string elementServiceUrl);

         /// <summary>
         /// Returns the ElementType for a registration id.
         /// </summary>
         [OperationContract]
        ElementType FindTypeById(AbstractUserContext userContext, string elementRegistrationId);

         /// <summary>
         /// Returns the allowed HTTP methods as a single string.
         /// </summary>
         [OperationContract]
         string GetAllowedHttpMethods(AbstractUserContext userContext, string elementRegistrationId);

         /// <summary>
         /// A JavaScript variant of GetServiceIntegrationData that takes the same model.
         /// </summary>
         [OperationContract]
         string GetServiceIntegrationDataForJavascript(AbstractUserContext userContext, ServiceIntegrationModel serviceIntegrationModel);


         #region temp
         /// <summary>
         /// These new-registration calls work in sequence. Categories come first for an action key,
         /// then items for a category.
         /// </summary>
         [OperationContract]
         NewRegistrationFactory[] GetNewRegistrationCategories(AbstractUserContext userContext, string folderId, string actionKey);
         /// <summary>
         /// Needs a categoryKey from GetNewRegistrationCategories together with the same actionKey.
         /// </summary>
         [OperationContract]
         NewRegistrationItem[] GetNewRegistrationItems(AbstractUserContext userContext, string folderId, string actionKey, string categoryKey);

        /// <summary>
        /// Lists items by ElementType and behavior type name instead of by action and category
        /// keys.
        /// </summary>
        [OperationContract]
        NewRegistrationItem[] GetNewRegistrationItemsForElementType(AbstractUserContext userContext, string folderId, ElementType elementType, string behaviorTypeName);

        /// <summary>
        /// Creates from an itemId returned by GetNewRegistrationItemsForElementType.
        /// </summary>
        [OperationContract]
        NewRegistrationResult CreateNewRegistrationItemForElementType(AbstractUserContext userContext, string folderId, ElementType elementType, string itemId, string providedName);

         /// <summary>
         /// Checks a proposed element name before creation.
         /// </summary>
         [OperationContract]
         ValidationIssue[] GetNewRegistrationItemIssues(AbstractUserContext userContext, string elementName);
         /// <summary>
         /// Takes the keys and itemId returned by the earlier calls, plus the name to give the new
         /// registration.
         /// </summary>
         [OperationContract]
         NewRegistrationResult CreateNewRegistration(AbstractUserContext userContext, string folderId, string actionKey, string categoryKey, string itemId, string providedName);
        #endregion

        /// <summary>
        /// Register an element entry in the favorites section on the Designer
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="templateId">The registration Id linked to this favorite</param>
        /// <param name="templateName">An alias name provided for this favorite</param>
        [OperationContract]
        void AddFavorite(AbstractUserContext userContext, string templateId, string templateName);

        /// <summary>
        /// Remove an element entry from the favorites section on the Designer
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="templateId"></param>
        [OperationContract]
        void RemoveFavorite(AbstractUserContext userContext, string templateId);
    }
}
