/*
 * Auto-registered flow steps that steer the current user's client. There is one step for portal
 * folder navigation, one per designer type, one generic designer step and one for the data
 * structure editor. The designer steps send a StudioNavigationMessage with an element id and type,
 * and some also pass an optional sample id. PushToHandleCurrentFlowInstruction is left out of
 * auto-registration and sends an InstructionWaitingEvent to the root user context's client event
 * session.
 */
using System;
using TorveNor.Design.Flow;
using TorveNor.Design;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    [AutoRegisterMethodsOnClass(true, "System", "Advanced", "Studio")]
    public static class NavigateCurrentSession
    {
        /// <summary>
        /// Sends the folder id and optional page name, with null as the third argument.
        /// </summary>
        [ShapeImageAndColorProvider(null, "flow step images|navigate_to_folder.svg")]
        public static void NavigateToFolder(
            [FolderPickerEditor]
            string folderId,
            string pageName = null)
        {
            PortalNavigationMessage.SendMe(folderId, pageName, null);
        }

        /// <summary>
        /// The sample id is optional and is forwarded as given, null included.
        /// </summary>
        [ShapeImageAndColorProvider(null, "flow step images|open_flow_designer.svg")]
        public static void OpenFlowDesigner(
            [ElementRegistrationPickerEditor(ElementType.Flow)]
            string flowId,
            string sampleId = null)
        {
            StudioNavigationMessage.SendMe(flowId, ElementType.Flow, sampleId);
        }

        /// <summary>
        /// Same message shape as the flow designer, with ElementType.Rule.
        /// </summary>
        [ShapeImageAndColorProvider(null, "flow step images|open_rule_designer.svg")]
        public static void OpenRuleDesigner(
            [ElementRegistrationPickerEditor(ElementType.Rule)]
            string ruleId,
            string sampleId = null)
        {
            StudioNavigationMessage.SendMe(ruleId, ElementType.Rule, sampleId);
        }

        /// <summary>
        /// Uses ElementType.MatrixRule, so the picker and the message both target matrix rules
        /// rather than plain rules.
        /// </summary>
        [ShapeImageAndColorProvider(null, "flow step images|open_matrix_rule_designer.svg")]
        public static void OpenMatrixRuleDesigner(
            [ElementRegistrationPickerEditor(ElementType.MatrixRule)]
            string ruleId,
            string sampleId = null)
        {
            StudioNavigationMessage.SendMe(ruleId, ElementType.MatrixRule, sampleId);
        }

        /// <summary>
        /// The form, page, report and text merge designers take no sample id and always send null
        /// in its place.
        /// </summary>
        [ShapeImageAndColorProvider(null, "flow step images|open_form_designer.svg")]
        public static void OpenFormDesigner(
            [ElementRegistrationPickerEditor(ElementType.Form)]
            string formId)
        {
            StudioNavigationMessage.SendMe(formId, ElementType.Form, null);
        }

        [ShapeImageAndColorProvider(null, "flow step images|open_page_designer.svg")]
        public static void OpenPageDesigner(
            [ElementRegistrationPickerEditor(ElementType.Page)]
            string pageId)
        {
            StudioNavigationMessage.SendMe(pageId, ElementType.Page, null);
        }

        [ShapeImageAndColorProvider(null, "flow step images|open_report_designer.svg")]
        public static void OpenReportDesigner(
            [ElementRegistrationPickerEditor(ElementType.Report)]
            string reportId)
        {
            StudioNavigationMessage.SendMe(reportId, ElementType.Report, null);
        }

        [ShapeImageAndColorProvider(null, "flow step images|open_text_merge_editor.svg")]
        public static void OpenTextMergeDesigner(
            [ElementRegistrationPickerEditor(ElementType.TextMerge)]
            string textMergeId)
        {
            StudioNavigationMessage.SendMe(textMergeId, ElementType.TextMerge, null);
        }

        /// <summary>
        /// The caller passes the element type, and the picker editor gets an empty type list rather
        /// than one fixed type.
        /// </summary>
        [ShapeImageAndColorProvider(null, "flow step images|open_designer.svg")]
        public static void OpenDesigner(ElementType elementType,
            [ElementRegistrationPickerEditor(new ElementType[0])]
            string elementId)
        {
            StudioNavigationMessage.SendMe(elementId, elementType, null);
        }

        /// <summary>
        /// Looks up the data structure first and throws BusinessRuleException if the name does not
        /// resolve. The message carries the requested name and the full name of the structure's
        /// runtime type.
        /// </summary>
        [ShapeImageAndColorProvider(null, "flow step images|open_data_structure_editor.svg")]
        public static void OpenDataStructureEditor(string dataStructureFullName)
        {
            var dataStructure = DataStructureService.GetDataStructureByName(dataStructureFullName);
            if (dataStructure == null)
                throw new BusinessRuleException("Data Type is not found by name: " +
                                                dataStructureFullName);

            EditDataStructureMessage.SendMe(dataStructureFullName, dataStructure.GetType().FullName);
        }

        /// <summary>
        /// Does nothing when the root user context has no client event session id. Otherwise it
        /// sends the event with the root context's account id and session id.
        /// </summary>
        [ExcludeMethodOnAutoRegister]
        public static void PushToHandleCurrentFlowInstruction(string flowTrackingId)
        {
            if (UserContextHolder.GetRootUserContext().ClientEventSessionId != null)
            {
                ClientEventsService.SendEvent(
                    UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                    UserContextHolder.GetRootUserContext().ClientEventSessionId,
                   new InstructionWaitingEvent(flowTrackingId));
            }
        }
        
    }
}
