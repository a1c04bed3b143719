/*
 * Entry point for opening designers, previews and runners for forms, pages, reports, flows, rules,
 * text merges and registrations. It also covers data browsing, printing and table template
 * editing. Most calls take element ids; the byte-based preview overloads instead take serialized
 * data with a registration id and a window title.
 */
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.MiniWizard;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.LocalServices
{
    public interface IDesignerService
    {
        void ShowFormDesigner(string formId);

        void ShowFormBackgroundDesigner(string formBackgroundId);
        void ShowPageDesigner(string folderId, string pageId);
        void ShowReportDesigner(string reportId);
        void ShowReportPreview(string folderId, string reportId,  params DataPair[] parameters);
        void ShowFlowDesigner(string flowId);
        /// <summary>
        /// The result arrives through the callback as the flow's execution state instruction, not
        /// as a return value.
        /// </summary>
        void RunFlow(string flowId, Action<FlowExecutionStateInstruction> callback);
        void RunFlowWithData(string flowId, DataPair[] data);
        /// <summary>
        /// callback defaults to null, so callers may omit it.
        /// </summary>
        void ShowRunFlowFromInstruction(FlowExecutionStateInstruction instruction, Action callback = null);
        void ShowRuleDesigner(string ruleId);
        void ShowTextMergeDesigner(string textMergeId);

        void ShowFormPreview(string formId);
        void ShowFormPreview(byte[] formData, string registrationId, string windowTitle);

        void ShowPagePreview(byte[] pageData, string registrationId, string windowTitle);
        /// <summary>
        /// The two PresentPage overloads differ only in the sendNotification flag; both take the
        /// page parameters as trailing params.
        /// </summary>
        void PresentPage(ContentControl holder, string folderId, SilverlightPortalPage page, 
            params DataPair[] parameters);
        void PresentPage(ContentControl holder, string folderId, SilverlightPortalPage page, 
            bool sendNotification, params DataPair[] parameters);

        /// <summary>
        /// The overloads accept either a surface abstraction or a raw UI element changed at
        /// runtime.
        /// </summary>
        void SurfaceUpdatedAtRuntime(ISilverSurface surface);
        void SurfaceUpdatedAtRuntime(UIElement element);

        /// <summary>
        /// The edit outcome comes back through confirmEditorHandler as a bool and the resulting
        /// template.
        /// </summary>
        void EditTableTemplate(TableTemplate template, 
            ReportFieldInfo[] fields, string title, 
            Action<bool, TableTemplate> confirmEditorHandler);
        /// <summary>
        /// Three data-browsing overloads: raw columns with grouping, a prepared view result, or
        /// report columns and rows with groups, sorts and subtotals.
        /// </summary>
        void BrowseData(object[] columns, IEnumerable data, string[] groupBy, string title);
        void BrowseData(ViewReportResultData viewResultData, string title);
        void BrowseData(string title, ReportColumnInfo[] columns, IEnumerable<ReportRow> rows,
            string[] groups, string[] sorts, SubCalcFieldDefinition[] subTotals);
        void ShowPageData(ContentControl pageHolder, string folderId, string pageId);
        void ShowPrintDialog(string folderId, string pageId);
        IMiniWizardStep BuildQuickAddColumnWizardSetp(string reportContextId, Action<string, bool> addColumnHandler);
        void ShowRegistrationDesigner(string registrationId, string folderId);
        /// <summary>
        /// nameGenerator is a string-to-string function supplied by the caller.
        /// </summary>
        void ShowCopiedRegistrationDesigner(string sourceRegistrationId, string destinationFolderId,
            Func<string, string> nameGenerator);

        ISilverFormContainer GetCurrentPageRoot();
    }
}
