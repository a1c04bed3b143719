/*
 * Declares the WCF runtime contract for forms of running flows. It covers starting a flow with a
 * form, reading and posting form data, assignments, rules and flows run from a form, file and
 * image streams, CSV editor paging, and offline submissions. Most operations return an instruction
 * type or an EventsReturn value. Calls address their target either by flow and step tracking IDs
 * or by a form session info ID.
 */
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.RESTServices;
using System.ServiceModel;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// The form runtime service: starts flows with forms, and gets and posts the forms of running flows and assignments.
    /// </summary>
    [ServiceContract]
    public interface IFormService : IAuthenticatedService
    {
        /// <summary>
        /// There are two start forms: the flow ID alone, or the flow ID with initial DataPair
        /// values.
        /// </summary>
        [OperationContract]
        FlowExecutionStateInstruction StartFlowWithForm(AbstractUserContext userContext, string flowID);

        [OperationContract]
        FlowExecutionStateInstruction StartFlowWithFormAndData(AbstractUserContext userContext, string flowID, DataPair[] data);

        /// <summary>
        /// Reading and posting a form are addressed by flow and step tracking IDs; ProcessForm also
        /// names the chosen result and sends its data.
        /// </summary>
        [OperationContract]
        DataPair[] GetFormData(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId);

        [OperationContract]
        FlowExecutionStateInstruction ProcessForm(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId, string resultName, DataPair[] resultData);

        [OperationContract]
        FlowExecutionStateInstruction GetCurrentInstructions(AbstractUserContext userContext, string flowTrackingId);

        /// <summary>
        /// Saving takes notes; the assign forms also take a user identifier whose kind is given by
        /// UserIdentifierType.
        /// </summary>
        [OperationContract]
        void SaveInProcessFormSession(AbstractUserContext userContext, string flowTrackingId, string notes);

        [OperationContract]
        void SaveAndAssignInProcessFormSession(AbstractUserContext userContext, string flowTrackingId, string userIdentifer, UserIdentifierType userIDType, string notes);

        [OperationContract]
        void AssignForm(AbstractUserContext userContext, string flowTrackingId, string userIdentifer, UserIdentifierType userIDType, string notes);

        /// <summary>
        /// A rule or flow can be run from a step in three ways: one returning a bool, one returning
        /// DataPair outputs, and a batch that takes RuleRunInfo values and returns RuleOrFlowReturn
        /// values.
        /// </summary>
        [OperationContract]
        bool RunRuleOrFlow(AbstractUserContext userContext, string flowTrackingId, string flowStepTrackingId, string ruleOrFlowId, DataPair[] inputData);

        [OperationContract]
        DataPair[] RunComplexRuleOrFlow(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId, string ruleOrFlowId, DataPair[] inputData);

        [OperationContract]
        RuleOrFlowReturn[] RunComplexRulesOrFlows(AbstractUserContext userContext, string flowTrackingId, string flowStepTrackingId, RuleRunInfo[] ruleRunInfo);

        /// <summary>
        /// The assignment-based entry points all take an assignment ID and differ in the
        /// instruction type they return.
        /// </summary>
        [OperationContract]
        BaseFormInSessionInstruction GetInstructionFromAssignment(AbstractUserContext userContext, string assignmentId);

        [OperationContract]
        FlowExecutionStateInstruction GetAnyInstructionFromAssignment(AbstractUserContext userContext, string assignmentId);

        /// <summary>
        /// Closing is reported with one FormCloseData value and returns nothing.
        /// </summary>
        [OperationContract]
        void FormClosed(AbstractUserContext userContext, FormCloseData formCloseData);

        [OperationContract]
        void LockAssignedForm(AbstractUserContext userContext, string assigmentId);

        [OperationContract]
        bool KeepFormAlive(AbstractUserContext userContext, string formSessionInfoId);

        [OperationContract]
        FlowCompletedInstruction GetSubDialogData(AbstractUserContext userContext, string flowTrackingId);

        [OperationContract]
        ViewOnlyFormInstruction GetViewOnlyFormInstruction(AbstractUserContext userContext, string assignmentId);

        /// <summary>
        /// Next-form instructions come either from tracking IDs or from a
        /// RunFlowWithFormInstruction.
        /// </summary>
        [OperationContract]
        NextFormInSessionInstruction GetNextFormInSessionInstruction(AbstractUserContext context, string flowTrackingId, string stepTrackingId);

        [OperationContract]
        NextFormInSessionInstruction GetNextFormInInstructionForRunFlowWithFormInstruction(AbstractUserContext userContext, RunFlowWithFormInstruction instruction);

        /// <summary>
        /// Returns nothing; the values are sent as DataPair entries for the session.
        /// </summary>
        [OperationContract]
        void UpdateFormSessionData(AbstractUserContext userContext, string formSessionInfoId, DataPair[] values);

        /// <summary>
        /// The session surface comes as bytes or as a JSON string; the background surface takes an
        /// extra form ID.
        /// </summary>
        [OperationContract]
        byte[] GetFormSessionSurface(AbstractUserContext userContext, string formSessionInfoId);

        [OperationContract]
        string GetFormSessionSurfaceJson(AbstractUserContext userContext, string formSessionInfoId);

        [OperationContract]
        byte[] GetFormSessionBackgroundSurface(AbstractUserContext userContext, string formSessionInfoId, string backgroundFormId);

        /// <summary>
        /// Sends the outcome name together with the current control data and rule session info, and
        /// returns the resulting events.
        /// </summary>
        [OperationContract]
        EventsReturn SelectPath(AbstractUserContext userContext, string formSessionInfoId, string outcomeName, DataPair[] controlsData, RunRuleSessionInfo[] ruleSessionInfos);

        [OperationContract]
        EventsReturn RunRulesOrFlows(AbstractUserContext userContext, string formSessionInfoId, RunRuleSessionInfo runRuleSession, string triggeredBy, DataPair[] controlsData);

        [OperationContract]
        EventsReturn RunRulesForSurfaces(AbstractUserContext userContext, string formSessionInfoId, RunRuleSessionInfo[] ruleSessionInfos, DataPair[] controlsData);

        [OperationContract]
        string GetContextForAddEditDataGridRow(AbstractUserContext userContext, string formSessionInfoId, string componentId, string rowId, DataPair[] data);

        [OperationContract]
        EventsReturn ProcessSubFlowData(AbstractUserContext userContext, string formSessionInfoId, SurfaceComponentInfo surfaceComponentInfo, string flowTrackingId);

        /// <summary>
        /// The stream operations take no user context, only a form session info ID and component
        /// details; the same holds for GetFileForCSVEditor, DownloadFilesAsZip and
        /// GetImageForFormControl.
        /// </summary>
        [OperationContract]
        System.IO.Stream GetFileStream(string formSessionInfoId, string componentId, string fileId, bool downloadFile);

        [OperationContract]
        FlowExecutionStateInstruction StartSubDataFlow(AbstractUserContext userContext, string formSessionInfoId, SurfaceComponentInfo surfaceComponentInfo);

        [OperationContract]
        System.IO.Stream GetFileForCSVEditor(string formSessionInfoId, string componentId);

        /// <summary>
        /// The CSV editor is paged by an int page index. UpdateAndGetCSVEditorRows takes both a
        /// last and a current page index, and both a component name and ID.
        /// </summary>
        [OperationContract]
        void UpdateCSVEditorRows(AbstractUserContext userContext, string formSessionInfoId, string componentName, TorveNor.Data.DataTypes.CSVEditorRow[] rows, int pageIndex);

        [OperationContract]
        TorveNor.Data.DataTypes.CSVEditorFileData GetCSVEditorRowsFromFile(AbstractUserContext userContext, string formSessionInfoId, string componentId, string fileId);

        /// <summary>
        /// Registers a form session for a form ID and returns its FormSessionInfoData.
        /// </summary>
        [OperationContract]
        FormSessionInfoData RegisterFormSession(AbstractUserContext userContext, string formId);

        [OperationContract]
        void UpdateDataDependentControlsData(AbstractUserContext userContext, string formSessionInfoId, DataPair[] formData, string[] controlsToUpdate);

        /// <summary>
        /// fileIds is a single string here, whereas AddImagesForImageGallery takes an array of file
        /// IDs.
        /// </summary>
        [OperationContract]
        System.IO.Stream DownloadFilesAsZip(string formSessionInfoId, string componentId, string fileIds, string zipName);

        [OperationContract]
        DataPair[] AddImagesForImageGallery(AbstractUserContext userContext, string formSessionInfoId, string componentId, string[] fileIds);

        [OperationContract]
        void RemoveImageForImageGallery(AbstractUserContext userContext, string formSessionInfoId, string componentId, string fileId);

        [OperationContract]
        EventsReturn RunStartupValidations(AbstractUserContext userContext, string formSessionInfoId, RunRuleSessionInfo ruleSessionInfo);

        /// <summary>
        /// Takes FormExecutionData and returns a StandAloneFormInstruction.
        /// </summary>
        [OperationContract]
        StandAloneFormInstruction ExecuteForm(AbstractUserContext userContext, FormExecutionData executionData);

        [OperationContract]
        EventsReturn FormLoadComplete(AbstractUserContext userContext, string formSessionInfoId);

        /// <summary>
        /// Takes several row IDs at once and reports its result as a bool.
        /// </summary>
        [OperationContract]
        bool DeleteAdvancedDataGridRow(AbstractUserContext userContext, string formSessionInfoId, string componentId, string[] rowIds);

        [OperationContract]
        TorveNor.Design.Flow.Mapping.DataDescription[] GetFormDataDescriptions(AbstractUserContext userContext, string formSessionInfoId, string componentId, string path);

        [OperationContract]
        System.IO.Stream GetImageForFormControl(string formSessionInfoId, string componentId, string propertyName);

        [OperationContract]
        EventsReturn SyncContolsWithSameDataName(AbstractUserContext userContext, string formSessionInfoId, string componentId, DataPair[] values);

        [OperationContract]
        string GetCSVEditorRows(AbstractUserContext userContext, string formSessionInfoId, string componentId, int pageIndex);

        [OperationContract]
        string UpdateAndGetCSVEditorRows(AbstractUserContext userContext, string formSessionInfoId, string componentName, string componentId, TorveNor.Data.DataTypes.CSVEditorRow[] rows, int lastPageIndex, int currentPageIndex);

        /// <summary>
        /// These session ownership checks mirror those of IFormDesignerService and are keyed by
        /// form session info ID.
        /// </summary>
        [OperationContract]
        bool IsFormSessionInfoOwner(AbstractUserContext userContext, string formSessionInfoId);

        [OperationContract]
        bool RemoveFormSessionInfoOwner(AbstractUserContext userContext, string formSessionInfoId);

        /// <summary>
        /// Offline surfaces are listed per flow as strings, and submissions are sent for a flow as
        /// an OfflineFormSubmission array.
        /// </summary>
        [OperationContract]
        string[] GetOfflineFormSurfacesForFlow(AbstractUserContext userContext, string flowId);

        [OperationContract]
        EventsReturn SubmitOfflineForms(AbstractUserContext userContext, string flowId, OfflineFormSubmission[] formSubmissions);

    }
}
