/*
 * Declares the WCF service contract a flow designer client uses to edit a flow. Through it the
 * client opens a flow into an edit session; changes steps, connections, annotations, groups and
 * layout; queries data descriptions, toolbox entries and validation issues; undoes and redoes; and
 * saves or publishes. Every operation takes an AbstractUserContext first. Most then address the
 * edit through a flow session id string, while a few take a flow id, a client id or a sessionId
 * instead. Many edits come in two forms: a plain one returning void or an entity info, and a
 * WithEvents one returning FlowEditServiceEventsReturn. The interface carries no state or logic of
 * its own, so all behaviour belongs to the implementer.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.QuickAdd;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Annotations;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// ServiceContract exposes the interface as a WCF contract, and only members marked
    /// OperationContract become callable operations, so a new method left without that attribute is
    /// invisible to clients. Each ServiceKnownType line registers a type with the serializer for
    /// all operations, so instances can travel where a more general type is declared. Another type
    /// sent that way needs its own line here.
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(FlowServiceNotification))]
    [ServiceKnownType(typeof(FlowStepToolboxInformation))]
    [ServiceKnownType(typeof(Annotations.FlowAnnotation))]
    public interface IFlowEditService : IInitializableService, IInitializable, IAuthenticatedService
    {
        #region Undo / Redo
        /// <summary>
        /// Roll-forward and roll-back points are listed by separate operations, and each returns
        /// the points as plain strings for the given session.
        /// </summary>
        [OperationContract]
        string[] GetRollForwardPointsForSession(AbstractUserContext userContext, string flowSessionId);

        /// <summary>
        /// Pairs with RollBack below; both deal in point names as strings rather than in indexes or
        /// objects.
        /// </summary>
        [OperationContract]
        string[] GetRollBackPointsForSession(AbstractUserContext userContext, string flowSessionId);
        
        /// <summary>
        /// Returns nothing, so any state changed by rolling back has to be read back through other
        /// operations such as the display-data and validation queries.
        /// </summary>
        [OperationContract]
        void RollBack(AbstractUserContext userContext, string flowSessionId, string rollbackName);

        /// <summary>
        /// The target point arrives in a parameter named rollbackName, just as for RollBack;
        /// renaming it changes the element name WCF expects in the message.
        /// </summary>
        [OperationContract]
        void RollForward(AbstractUserContext userContext, string flowSessionId, string rollbackName);
        #endregion

        #region Flow-related Services 
        /// <summary>
        /// Takes a flow id and returns a FlowEditSession; most later operations address the edit by
        /// a flowSessionId string instead of the flow id.
        /// </summary>
        [OperationContract]
        FlowEditSession OpenFlowForEditing(AbstractUserContext userContext, string flowId);

        /// <summary>
        /// String and string name the same type, so the mix of both spellings in this interface has
        /// no effect on the contract.
        /// </summary>
        [OperationContract]
        bool FlowHasChanges(AbstractUserContext userContext, String flowSessionId);

        /// <summary>
        /// SaveFlow, SaveFlowWithPreview and SaveFlowWithPreviewAndComment carry distinct names
        /// because WCF rejects two operations with the same name in one contract unless
        /// OperationContract.Name sets them apart.
        /// </summary>
        [OperationContract]
        void SaveFlow(AbstractUserContext userContext, String flowSessionId);

        /// <summary>
        /// Preview and thumbnail travel as raw byte arrays alongside the session id.
        /// </summary>
        [OperationContract]
        void SaveFlowWithPreview(AbstractUserContext userContext, String flowSessionId, byte[] preview, byte[] thumbnail);

        /// <summary>
        /// Adds a comment string to the same inputs as SaveFlowWithPreview.
        /// </summary>
        [OperationContract]
        void SaveFlowWithPreviewAndComment(AbstractUserContext userContext, String flowSessionId, byte[] preview, byte[] thumbnail, String comment);

        /// <summary>
        /// Forms a pair with EnableStartupScreen; both act on the session and return nothing.
        /// </summary>
        [OperationContract]
        void DisableStartupScreen(AbstractUserContext userContext, String flowSessionId);

        [OperationContract]
        void EnableStartupScreen(AbstractUserContext userContext, String flowSessionId);

        /// <summary>
        /// Takes a session id, whereas RollbackFlowEdits below takes a flow id, so the two are not
        /// interchangeable by argument.
        /// </summary>
        [OperationContract]
        void CancelFlowEdit(AbstractUserContext userContext, String flowSessionId);

        [OperationContract]
        void RollbackFlowEdits(AbstractUserContext userContext, String flowId);

        /// <summary>
        /// Publishing is addressed by flow id, not by an edit session.
        /// </summary>
        [OperationContract]
        void PublishFlow(AbstractUserContext userContext, string flowId);

        /// <summary>
        /// Besides the step in the session, the caller supplies a folder id and a name; the return
        /// type is void, so no id for the created template comes back.
        /// </summary>
        [OperationContract]
        void CreateFlowStepTemplate(AbstractUserContext userContext, string flowSessionId, string stepId, string folderId, string name);
        #endregion

        #region Metadata Generation
        /// <summary>
        /// Parameter order here is path then descriptionType, while GetSubDataDescriptionsWithValue
        /// puts descriptionType before path; positional callers break if either order is changed.
        /// </summary>
        [OperationContract]
        DataDescription[] GetFlowDataDescriptions(AbstractUserContext userContext, String flowSessionId, String path, DataDescriptionType descriptionType);

        /// <summary>
        /// The WithValue variants return DataDescriptionWithValue arrays, whereas the plain forms
        /// return DataDescription arrays.
        /// </summary>
        [OperationContract]
        DataDescriptionWithValue[] GetDataDescriptionsWithValue(AbstractUserContext userContext, String flowSessionId, DataDescriptionType descriptionType);

        [OperationContract]
        DataDescriptionWithValue[] GetSubDataDescriptionsWithValue(AbstractUserContext userContext, String flowSessionId, DataDescriptionType descriptionType, String path);

        /// <summary>
        /// The ForStep variants insert flowStepId after the session id to narrow the query to one
        /// step.
        /// </summary>
        [OperationContract]
        DataDescription[] GetDataDescriptionsForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, DataDescriptionType descriptionType);

        [OperationContract]
        DataDescriptionWithValue[] GetDataDescriptionsWithValueForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, DataDescriptionType descriptionType);

        [OperationContract]
        DataDescription[] GetSubDataDescriptionsForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String path, DataDescriptionType descriptionType);
        
        /// <summary>
        /// Accepts several paths in one call and returns DataPair items rather than description
        /// arrays.
        /// </summary>
        [OperationContract]
        DataPair[] GetSubDataDescriptionsForStepPaths(AbstractUserContext userContext, String flowSessionId, String flowStepId, String[] paths, DataDescriptionType descriptionType);

        [OperationContract]
        DataDescriptionWithValue[] GetSubDataDescriptionsWithValueForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String path, DataDescriptionType descriptionType);

        /// <summary>
        /// Searches take a free criteria string and return DataPair results.
        /// </summary>
        [OperationContract]
        DataPair[] SearchDataDescriptions(AbstractUserContext userContext, String flowSessionId, String criteria, DataDescriptionType descriptionType);

        [OperationContract]
        DataPair[] SearchDataDescriptionsWithValue(AbstractUserContext userContext, String flowSessionId, String criteria, DataDescriptionType descriptionType);

        [OperationContract]
        DataPair[] SearchDataDescriptionsForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String criteria, DataDescriptionType descriptionType);

        /// <summary>
        /// Narrows outbound data by outcomePath and dataPath; includeExisting is passed straight
        /// through as a Boolean flag.
        /// </summary>
        [OperationContract]
        DataDescription[] GetOutboundDataForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String outcomePath, String dataPath, DataDescriptionType descriptionType, Boolean includeExisting);

        [OperationContract]
        DataDescriptionWithValue[] GetOutboundDataWithValueForStep(AbstractUserContext userContext, String flowSessionId, string flowStepId, String outcomePath, String dataPath, DataDescriptionType descriptionType, Boolean includeExisting);

        /// <summary>
        /// Whether the step itself is included is chosen by the Boolean parameter incluseSelf,
        /// whereas GetPreviousStepsAndSelf takes an outcomePath in its place.
        /// </summary>
        [OperationContract]
        PreviousStepInformation[] GetPreviousSteps(AbstractUserContext userContext, String flowSessionId, String flowStepId, Boolean incluseSelf);

        [OperationContract]
        PreviousStepInformation[] GetPreviousStepsAndSelf(AbstractUserContext userContext, String flowSessionId, String flowStepId, String outcomePath);

        /// <summary>
        /// Keyed by a data path across the whole session, with no step id.
        /// </summary>
        [OperationContract]
        StepDataInformation[] GetDataUsageInformation(AbstractUserContext userContext, String flowSessionId, String dataPath);

        #endregion

        #region Display and Layout Services

        /// <summary>
        /// Gets data about all the steps
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="flowSessionId"></param>
        /// <returns></returns>
        [OperationContract]
        StepDisplayData[] GetStepDisplayData(AbstractUserContext userContext, String flowSessionId);

        /// <summary>
        /// Write counterpart of GetStepDisplayData, taking the same StepDisplayData element type as
        /// an array.
        /// </summary>
        [OperationContract]
        void SetStepDisplayData(AbstractUserContext userContext, String flowSessionId, StepDisplayData[] displayData);

        /// <summary>
        /// Gets the external form step id and orgchart id (if available) for a step in the flow
        /// Expected to call this on a step after adding a step if its components have not yet been rendered.
        /// </summary>
        /// <param name="userContext">The UserContext</param>
        /// <param name="flowSessionId">The flowSessionId</param>
        /// <param name="flowStepId">The flowStepId of the step</param>
        /// <returns>ExternalFormStepInfo containing info about external form id and orgchart id if exists</returns>
        [OperationContract]
        ExternalFormStepInfo GetExternalFormStepInfoForFlowInSession(AbstractUserContext userContext, String flowSessionId, String flowStepId);

        /// <summary>
        /// Takes a flow id instead of a session id, unlike the InSession variant above.
        /// </summary>
        [OperationContract]
        ExternalFormStepInfo GetExternalFormStepInfoForFlow(AbstractUserContext userContext, String flowId, String flowStepId);

        /// <summary>
        /// Returns StepInfo items for every external form step of the flow, again addressed by flow
        /// id.
        /// </summary>
        [OperationContract]
        StepInfo[] GetAllExternalFormStepInfoForFlow(AbstractUserContext userContext, String flowId);

        /// <summary>
        /// New data arrives as DataPair items; UpdateDisplayDatasWithEvents takes the same inputs
        /// and returns events.
        /// </summary>
        [OperationContract]
        void UpdateDisplayDatas(AbstractUserContext userContext, String flowSessionId, DataPair[] newData);

        // The stepConfigNodes and stepConfigId are the result off a toolbox request
        // "additional information" is not required, depending on the step being added, sometimes
        // things like its outcome and input mappings will depend on it.
        [OperationContract]
        NewFlowEntityInfo AddStep(AbstractUserContext userContext, String flowSessionId, String[] stepConfigNodes, String stepConfigId, Int32 x, Int32 y, Int32 width, Int32 height);

        /// <summary>
        /// Takes only an x and y position, with no width or height, plus a StepCreationInfo.
        /// </summary>
        [OperationContract]
        NewFlowEntityInfo DuplicateStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, int x, int y, StepCreationInfo additionalInfo);

        /// <summary>
        /// Same inputs as AddStep plus a trailing StepCreationInfo.
        /// </summary>
        [OperationContract]
        NewFlowEntityInfo AddStepWithAdditionalInfo(AbstractUserContext userContext, String flowSessionId, String[] stepConfigNodes, String stepConfigId, Int32 x, Int32 y, Int32 width, Int32 height, StepCreationInfo additionalInfo);

        /// <summary>
        /// Replaces the step named by existingStepId and returns void, unlike the add operations,
        /// which return NewFlowEntityInfo.
        /// </summary>
        [OperationContract]
        void ReplaceStep(AbstractUserContext userContext, String flowSessionId, String existingStepId, String[] stepConfigNodes, String stepConfigId);

        [OperationContract]
        void ReplaceStepWithAdditionalInfo(AbstractUserContext userContext, String flowSessionId, String existingStepId, String[] stepConfigNodes, String stepConfigId, StepCreationInfo additionalInfo);

        /// <summary>
        /// Removes one step; RemoveFlowEntitiesWithEvents removes arrays of steps and links in one
        /// call.
        /// </summary>
        [OperationContract]
        void RemoveStep(AbstractUserContext userContext, String flowSessionId, String flowStepId);

        /// <summary>
        /// The insertion point is given by a connection id rather than by the two steps it joins.
        /// </summary>
        [OperationContract]
        NewFlowEntityInfo PlaceStepOnConnection(AbstractUserContext userContext, string flowSessionId, string stepConnectionId, string[] stepConfigNodes, string stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalInfo);

        /// <summary>
        /// The dropped image is named by imageName and uploadedDocumentId, placed at x and y with
        /// no size given.
        /// </summary>
        [OperationContract]
        NewFlowEntityInfo ImageDropped(AbstractUserContext userContext, string flowSessionId, String imageName, String uploadedDocumentId, Int32 x, Int32 y);

        [OperationContract]
        DataPair[] GetDefaultEditorDataForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId);

        /// <summary>
        /// The first parameter is named context rather than userContext; WCF matches parameters by
        /// name in the message, so renaming it changes the wire contract.
        /// </summary>
        [OperationContract]
        DataPair[] GetDefaultHtmlEditorDataForStep(AbstractUserContext context, string flowSessionId, string flowStepId);
        #endregion

        #region StepConnection Services
        /// <summary>
        /// Read counterpart of SetStepConnectionDisplayData below.
        /// </summary>
        [OperationContract]
        StepConnectionData[] GetStepConnectionData(AbstractUserContext userContext, String flowSessionId);

        [OperationContract]
        void SetStepConnectionDisplayData(AbstractUserContext userContext, String flowSessionId, StepConnectionData[] displayData);

        /// <summary>
        /// A connection is described by source step, source path name and port number, then target
        /// step and port number.
        /// </summary>
        [OperationContract]
        void AddStepConnection(AbstractUserContext userContext, String flowSessionId, String fromStepId, String fromStepPathName, Int32 fromPortNumber, String toStepId, Int32 toPortNumber);

        [OperationContract]
        void AddStepConnectionWithAdditionalInfo(AbstractUserContext userContext, String flowSessionId, String fromStepId, String fromStepPathName, Int32 fromPortNumber, String toStepId, Int32 toPortNumber, StepConnectionCreationInfo additionalInfo);

        /// <summary>
        /// Removal needs only the connection id within the session.
        /// </summary>
        [OperationContract]
        void RemoveStepConnection(AbstractUserContext userContext, String flowSessionId, String stepConnectionId);
        #endregion

        #region Annotation
        /// <summary>
        /// Returns all entities as DataPair items; OpenAndGetAllFlowEntities returns the same shape
        /// starting from a flow id.
        /// </summary>
        [OperationContract]
        DataPair[] GetAllFlowEntities(AbstractUserContext userContext, String flowSessionId);
        
        [OperationContract]
        FlowAnnotation[] GetAnnotations(AbstractUserContext userContext, String flowSessionId);

        /// <summary>
        /// Adds or updates and deletes annotations in one call: the first array carries full
        /// annotations, the second only ids to delete.
        /// </summary>
        [OperationContract]
        void UpdateAnnotations(AbstractUserContext userContext, string flowSessionId, FlowAnnotation[] newOrUpdatedAnnotations, string[] annotationsToBeDeleted);
        #endregion

        #region Property Editing Services

        /// <summary>
        /// The edit-context operations each return a single String for the chosen target:
        /// annotation, flow, step, entities, connection or flow input data.
        /// </summary>
        [OperationContract]
        String GetEditContextForAnnotation(AbstractUserContext userContext, string flowSessionId, string annotationId);

        [OperationContract]
        String GetEditContextForFlow(AbstractUserContext userContext, String flowSessionId);

        /// <summary>
        /// includeMapping is passed as a plain bool alongside the step id.
        /// </summary>
        [OperationContract]
        String GetEditContextForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, bool includeMapping);

        /// <summary>
        /// Takes an outputMappingContextId in addition to the step id.
        /// </summary>
        [OperationContract]
        String GetInputMappingContextForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String outputMappingContextId);

        [OperationContract]
        String GetOutputMappingContextForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId);

        /// <summary>
        /// Accepts several entity ids at once and still returns one String.
        /// </summary>
        [OperationContract]
        String GetEditContextForEntities(AbstractUserContext userContext, String flowSessionId, String[] entityIds);

        [OperationContract]
        String GetEditContextForConnection(AbstractUserContext userContext, String flowSessionId, String connectionId);

        [OperationContract]
        String GetEditContextForFlowInputData(AbstractUserContext userContext, String flowSessionId);

        [OperationContract]
        String GetCustomInputMappingContextId(AbstractUserContext userContext, String flowSessionId, String flowStepId);
        
        /// <summary>
        /// Same parameter order as GetSubDataDescriptionsForStep: step id, then path, then
        /// descriptionType.
        /// </summary>
        [OperationContract]
        DataDescription[] GetCustomDataDescriptionsForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId, String path, DataDescriptionType descriptionType);
        #endregion

        #region Validation Services
        /// <summary>
        /// Returns issues for the whole session; the ForStep variant below narrows them to one
        /// step.
        /// </summary>
        [OperationContract]
        ValidationIssue[] GetValidationIssues(AbstractUserContext userContext, String flowSessionId);

        [OperationContract]
        ValidationIssue[] GetValidationIssuesForStep(AbstractUserContext userContext, String flowSessionId, String flowStepId);

        /// <summary>
        /// Ignore and unignore take the full ValidationIssue object, not an id, and return
        /// FlowEditServiceEventsReturn.
        /// </summary>
        [OperationContract]
        FlowEditServiceEventsReturn IgnoreValidationIssue(AbstractUserContext userContext, String flowSessionId, ValidationIssue issue);

        [OperationContract]
        FlowEditServiceEventsReturn UnignoreValidationIssue(AbstractUserContext userContext, String flowSessionId, ValidationIssue issue);
        #endregion

        #region Toolbox
        /// <summary>
        /// Toolbox categories and step information are both filtered by the same nodes string
        /// array.
        /// </summary>
        [OperationContract]
        String[] GetToolboxCategories(AbstractUserContext userContext, String flowSessionId, String[] nodes);

        [OperationContract]
        FlowStepToolboxInformation[] GetToolboxStepsInformation(AbstractUserContext userContext, String flowSessionId, String[] nodes);

        [OperationContract]
        FlowStepToolboxInformation[] GetToolboxInformationForStep(AbstractUserContext userContext, String flowSessionId, String stepId);

        [OperationContract]
        FlowStepToolboxInformation[] SearchToolboxForStep(AbstractUserContext userContext, String flowSessionId, String stepId, String searchString);

        /// <summary>
        /// Unlike most operations, the DataDescription comes before flowSessionId; callers must
        /// keep this order.
        /// </summary>
        [OperationContract]
        FlowStepToolboxInformation[] GetToolboxStepsForDataDescription(AbstractUserContext userContext, DataDescription data, String flowSessionId);

        [OperationContract]
        FlowStepToolboxInformation[] SearchToolboxStepsForDataDescription(AbstractUserContext userContext, DataDescription data, String flowSessionId, String searchText);

        /// <summary>
        /// maxRecords is passed as an Int32 alongside the search string.
        /// </summary>
        [OperationContract]
        FlowStepToolboxInformation[] SearchToolboxStepsInformation(AbstractUserContext userContext, String flowSessionId, String searchString, Int32 maxRecords);

        [OperationContract]
        FlowStepToolboxInformation[] GetToolboxFavoriteSteps(AbstractUserContext userContext, String flowSessionId);
        
        /// <summary>
        /// Returns EntityHeaderData items, not FlowStepToolboxInformation as the other toolbox
        /// queries do.
        /// </summary>
        [OperationContract]
        EntityHeaderData[] GetToolboxRecentSteps(AbstractUserContext userContext, String flowSessionId);
        #endregion

        #region Wrapper steps
        /// <summary>
        /// Sets one step's target registration; UpdateWrapperSteps below takes a registration id
        /// but no step id.
        /// </summary>
        [OperationContract]
        void SetWrapperStepTarget(AbstractUserContext userContext, String flowSessionId, String flowStepId, String registrationId);

        [OperationContract]
        void UpdateWrapperSteps(AbstractUserContext userContext, String flowSessionId, String registrationId);
        #endregion

        #region Grouping
        /// <summary>
        /// Grouping takes step ids, while ungrouping takes a single groupId; each has a WithEvents
        /// twin returning events.
        /// </summary>
        [OperationContract]
        void GroupSteps(AbstractUserContext userContext, String flowSessionId, String[] flowStepIds);

        [OperationContract]
        FlowEditServiceEventsReturn GroupStepsWithEvents(AbstractUserContext userContext, String flowSessionId, string[] flowStepIds);

        [OperationContract]
        void UnGroupSteps(AbstractUserContext userContext, string flowSessionId, string groupId);

        [OperationContract]
        FlowEditServiceEventsReturn UnGroupStepsWithEvents(AbstractUserContext userContext, string flowSessionId, string groupId);
        #endregion

        #region Cut / Copy / Paste
        /// <summary>
        /// The only inputs are the user context and a client id; no flow session or step is passed.
        /// </summary>
        [OperationContract]
        bool CanPasteFlowStep(AbstractUserContext userContext, string clientId);

        /// <summary>
        /// Copy and cut take a client id plus the session and step.
        /// </summary>
        [OperationContract]
        void CopyFlowStep(AbstractUserContext userContext, string clientId, string flowSessionId, string flowStepId);

        [OperationContract]
        void CutFlowStep(AbstractUserContext userContext, string clientId, string flowSessionId, string flowStepId);

        /// <summary>
        /// Paste names no source step, only the client id and the target session, and returns a
        /// bool.
        /// </summary>
        [OperationContract]
        bool PasteFlowStep(AbstractUserContext userContext, string clientId, string flowSessionId);
        #endregion

        #region Linked Forms
        /// <summary>
        /// Each linked-creation operation takes the step, a name for the new item and the data
        /// paths, and returns a String.
        /// </summary>
        [OperationContract]
        String CreateLinkedRuleForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string ruleName, String[] dataPaths);

        [OperationContract]
        String CreateLinkedTruthTableForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string truthTableName, String[] dataPaths);

        [OperationContract]
        String CreateLinkedFlowForStep(AbstractUserContext userContext, string flowSessionId, string flowStepId, string flowName, String[] dataPaths);
        #endregion

        #region Anchor Mode
        /// <summary>
        /// Sets anchor data for one step from a data path; a WithEvents twin exists below.
        /// </summary>
        [OperationContract]
        void SetAnchorData(AbstractUserContext userContext, string flowSessionId, string flowStepId, string dataPath);
        #endregion

        #region General Info
        /// <summary>
        /// Addressed by flow id; its return type differs from the FlowInfo nested in
        /// BaseEditService used by GetFlowInfoFromCache.
        /// </summary>
        [OperationContract]
        FlowInfo GetFlowInfo(AbstractUserContext userContext, String flowId);
        #endregion

        #region Extra Combined Editor Services
        [OperationContract]
        DataPair[] OpenAndGetAllFlowEntities(AbstractUserContext userContext, string flowId);

        /// <summary>
        /// Updates one step's position and size; UpdateStepPositionWithEvents handles many steps as
        /// FlowStepPositionInfo items.
        /// </summary>
        [OperationContract]
        void UpdateFlowStepPosition(AbstractUserContext userContext, string flowSessionId, string stepId, int x, int y, int width, int height);

        [OperationContract]
        void UpdateFlowStepText(AbstractUserContext userContext, string flowSessionId, string stepId, string text);
        #endregion

        #region Quick Add
        /// <summary>
        /// The caller passes back a parent QuickAddTreeNode to expand; outcomePath selects which
        /// outcome of the step is used.
        /// </summary>
        [OperationContract]
        QuickAddTreeNode[] GetQuickAddTreeNodes(AbstractUserContext userContext, string flowSessionId, string stepId, string outcomePath, QuickAddTreeNode parent);
        
        /// <summary>
        /// Adds flowDataPath to the inputs of GetQuickAddTreeNodes.
        /// </summary>
        [OperationContract]
        QuickAddTreeNode[] GetQuickAddDataTreeNodes(AbstractUserContext userContext, string flowSessionId, string stepId, string outcomePath, string flowDataPath, QuickAddTreeNode parent);

        /// <summary>
        /// Searches with a criteria string instead of a parent node.
        /// </summary>
        [OperationContract]
        QuickAddTreeNode[] SearchQuickAddTree(AbstractUserContext userContext, string flowSessionId, string stepId, string outcomePath, string flowDataPath, string criteria);
        #endregion
        #region Sampling Request Handlers

        /// <summary>
        /// Starting takes a sessionId and a samplingId, while stopping takes only the sessionId.
        /// </summary>
        [OperationContract]
        void StartSampling(AbstractUserContext userContext, string sessionId, string samplingId);

        [OperationContract]
        void StopSampling(AbstractUserContext userContext, string sessionId);
        #endregion

        #region Combined orperations
        /// <summary>
        /// Each WithEvents operation takes the same inputs as its plain counterpart above and
        /// returns FlowEditServiceEventsReturn instead of void or NewFlowEntityInfo.
        /// </summary>
        [OperationContract]
        FlowEditServiceEventsReturn AddStepWithEvents(AbstractUserContext userContext, String flowSessionId, String[] stepConfigNodes, String stepConfigId, Int32 x, Int32 y, Int32 width, Int32 height, StepCreationInfo additionalInfo);

        /// <summary>
        /// Removes steps and links given as two separate id arrays in one call.
        /// </summary>
        [OperationContract]
        FlowEditServiceEventsReturn RemoveFlowEntitiesWithEvents(AbstractUserContext userContext, String flowSessionId, string[] flowStepIds, string[] flowLinkIds);

        [OperationContract]
        FlowEditServiceEventsReturn DuplicateStepWithEvents(AbstractUserContext userContext, String flowSessionId, String flowStepId, int x, int y, StepCreationInfo additionalInfo);

        [OperationContract]
        FlowEditServiceEventsReturn PlaceStepOnConnectionWithEvents(AbstractUserContext userContext, string flowSessionId, string stepConnectionId, string[] stepConfigNodes, string stepConfigId, int x, int y, int width, int height, StepCreationInfo additionalInfo);

        [OperationContract]
        FlowEditServiceEventsReturn ReplaceStepWithEvents(AbstractUserContext userContext, string flowSessionId, String existingStepId, String[] stepConfigNodes, String stepConfigId, StepCreationInfo additionalInfo);

        /// <summary>
        /// Cut and paste keep the client id as the second parameter, before the session id.
        /// </summary>
        [OperationContract]
        FlowEditServiceEventsReturn CutStepWithEvents(AbstractUserContext userContext, string clientId, string flowSessionId, string flowStepId);

        [OperationContract]
        FlowEditServiceEventsReturn PasteStepWithEvents(AbstractUserContext userContext, string clientId, string flowSessionId);

        [OperationContract]
        FlowEditServiceEventsReturn AddStepConnectionWithEvents(AbstractUserContext userContext, string flowSessionId, String fromStepId, String fromStepPathName, Int32 fromPortNumber, String toStepId, Int32 toPortNumber, StepConnectionCreationInfo additionalInfo);

        [OperationContract]
        FlowEditServiceEventsReturn UpdateDisplayDatasWithEvents(AbstractUserContext userContext, String flowSessionId, DataPair[] newData);

        /// <summary>
        /// Takes an array of FlowStepPositionInfo rather than the single-step coordinates of
        /// UpdateFlowStepPosition.
        /// </summary>
        [OperationContract]
        FlowEditServiceEventsReturn UpdateStepPositionWithEvents(AbstractUserContext userContext, string flowSessionId, FlowStepPositionInfo[] infos);

        [OperationContract]
        FlowEditServiceEventsReturn UpdateStepTextWithEvents(AbstractUserContext userContext, string flowSessionId, string stepId, string text);

        [OperationContract]
        FlowEditServiceEventsReturn UpdateAnnotationsWithEvents(AbstractUserContext userContext, string flowSessionId, FlowAnnotation[] newOrUpdatedAnnotations, string[] annotationsToBeDeleted);

        [OperationContract]
        FlowEditServiceEventsReturn SetAnchorDataWithEvents(AbstractUserContext userContext, string flowSessionId, string flowStepId, string dataPath);

        [OperationContract]
        FlowEditServiceEventsReturn SetWrapperStepTargetWithEvents(AbstractUserContext userContext, String flowSessionId, String flowStepId, String registrationId);
        #endregion



        /// <summary>
        /// Compares two versions of a flow by flow id and two version ids, returning DataPair
        /// items.
        /// </summary>
        [OperationContract]
        DataPair[] CompareFlowVersions(AbstractUserContext userContext, string flowId, string leftVersionId, string rightVersionId);

        /// <summary>
        /// Designer info and the changed flag are set per sessionId and return nothing.
        /// </summary>
        [OperationContract]
        void SetDesignerInfo(AbstractUserContext userContext, string sessionId, DesignerInfo info);

        [OperationContract]
        void SetDesignerChanged(AbstractUserContext userContext, string sessionId);

        /// <summary>
        /// Returns void, so the resulting issues have to be read through GetValidationIssues.
        /// </summary>
        [OperationContract]
        void RunFlowValidations(AbstractUserContext context, string sessionId);

        /// <summary>
        /// Returns the FlowInfo nested in BaseEditService closed over Flow and FlowStep, a
        /// different type from the one GetFlowInfo returns.
        /// </summary>
        [OperationContract]
        BaseEditService<Flow, FlowStep>.FlowInfo GetFlowInfoFromCache(AbstractUserContext userContext, String flowSessionId);

        /// <summary>
        /// Asks whether the caller owns the flow info cache entry for the session and returns a
        /// bool.
        /// </summary>
        [OperationContract]
        bool IsFlowInfoCacheOwner(AbstractUserContext userContext, string flowSessionId);

        /// <summary>
        /// The id parameter here is named formSessionInfoId, and the result is a bool.
        /// </summary>
        [OperationContract]
        bool RemovesFlowInfoCacheOwner(AbstractUserContext userContext, String formSessionInfoId);
    }
}
