/*
 * Bundles what a report view page needs: context info, a viewer model, the part it came from, grid
 * and designer settings, and error and design-time flags. Three constructors take a viewer part, a
 * matrix part or a live report view context. Only the context constructor fills the viewer model's
 * identifiers and creates grid and designer settings, so the other two leave those properties null
 * until something assigns them.
 */
using System;
using System.Web;
using System.Web.Configuration;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Aggregate.Elements;
using TorveNor.Design.Aggregate.Elements.Dataset;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Comunication.Json;
using TorveNor.Design.Report.Support;
using TorveNor.Design.UI.Client;
using TorveNor.Design.UI.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Design.Report.Column;
using TorveNor.Design.Report.ColumnFormatting;
using Newtonsoft.Json;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page.ReportViewer;

namespace ZalvoVia.Mvc.Host.Models
{
    public class ReportViewCommonModel
    {
        /// <summary>
        /// Sets only ReportViewerPart of the two parts; MatrixPart, ReportGridSettings and
        /// DesignerSettings stay null, and the viewer model keeps its defaults.
        /// </summary>
        public ReportViewCommonModel(ReportViewerPart rvsp)
        {
            this.ReportContextInfo = new ReportContextInfo(rvsp);
            this.ReportViewerModel = new ReportViewerModel();
            this.ReportViewerPart = rvsp;
        }

        /// <summary>
        /// Mirror of the viewer-part constructor: only MatrixPart is kept, and ReportViewerPart,
        /// grid and designer settings stay null.
        /// </summary>
        public ReportViewCommonModel(MatrixPart matrixPart)
        {
            this.ReportContextInfo = new ReportContextInfo(matrixPart);
            this.ReportViewerModel = new ReportViewerModel();
            this.MatrixPart = matrixPart;
        }

        /// <summary>
        /// ComponentId gets a fresh GUID on every construction, so two models built from one
        /// context still differ in component id, while ReportContextId and InstanceId both take the
        /// context's ContextId.
        /// </summary>
        public ReportViewCommonModel (ReportViewContext context)
        {
            this.ReportContextInfo = new ReportContextInfo(context);
            this.ReportViewerModel = new ReportViewerModel
            {
                ComponentId = Guid.NewGuid().ToString(),
                ReportContextId = context.ContextId,
                ReportId = context.ReportId,
                FolderId = context.FolderId,
                InstanceId = context.ContextId
            };
            this.ReportGridSettings = new ReportGridSettings(context);
            DesignerSettings = new DesignerSettings();
        }

        public ReportContextInfo ReportContextInfo { get; set; }
        public ReportViewerModel ReportViewerModel { get; set; }
        public ReportViewerPart ReportViewerPart { get; set; }
        public MatrixPart MatrixPart { get; set; }
        public ReportGridSettings ReportGridSettings { get; set; }
        public DesignerSettings DesignerSettings { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsDesignTime { get; set; }
        public ReportViewConfigurationModel ReportViewConfigurationModel { get; set; }
        public ReportContextOptions ReportContextOptions { get; set; }

        //View Report- Column Runtime Available
        public ColumnRuntimeFilterInfo[] ColumnRuntimeFilterInfo { get; set; }
    }
}
