/*
 * Renders the report-viewer page area and handles three follow-up requests from it: opening a
 * property editor for a report column context, running a row flow handler, and merging runtime
 * filter values into a cached report context. RenderReportView picks a Razor view from the drill
 * flags and the grid and blurb switches on the ReportViewModel, and passes settings to those views
 * through ViewBag. UpdateRuntimeFilters reads the control data cached under the report context id
 * and rewrites its filter list. For matrix hosts it then asks the report view service for a
 * refreshed context and stores the data back in the cache.
 */
#region

using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Security;
using TorveNor.Design.Forms;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Mvc.Host.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using Welnotec.Components.Page.ReportViewer;
using System;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
#endregion

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {
        /// <summary>
        /// Chooses among views in a fixed order: the grid view whenever IsGridViewEnabled ends up
        /// true, then the text-output view for Text and Blurb drills, then the blurb view when both
        /// blurb flags are set, and the text-output view otherwise. Drill handling runs before the
        /// grid check because it can turn the grid on or off.
        /// </summary>
        public ActionResult RenderReportView(ReportViewModel model)
        {
            var reportViewer = model.DesirializeFromIntialData();
            // A default report id already present in the deserialized viewer is kept, and the
            // model's value is used only when it is null or empty.
            if (string.IsNullOrEmpty(reportViewer.DefaultReportID))
                reportViewer.DefaultReportID = model.DefaultReportID;
            if (model.IsDrillMode)
            {
                switch (model.DataDrillModeType)
                {
                    // Text and Blurb drills share this branch. The grid is switched off so that
                    // the text-output view below is reached, and the drilled cell id and report
                    // context id are handed to the view.
                    case DataDrillView.Blurb:
                    case DataDrillView.Text:
                        {
                            ViewBag.IsDrill = true;
                            ViewBag.reportContextId = model.contextID;
                            ViewBag.id = model.ReportCellIdForDrill;
                            model.IsGridViewEnabled = false;
                            ViewBag.ReportSearchKey = model.ReportSearchKey;
                            // The matrix is the drill source unless a report search key is
                            // supplied, in which case UseMatrixAsSource becomes false.
                            ViewBag.UseMatrixAsSource = true;
                            if(!string.IsNullOrWhiteSpace(model.ReportSearchKey))
                                ViewBag.UseMatrixAsSource = false;
                            break;
                        }
                    case DataDrillView.Table:
                        model.IsGridViewEnabled = true;
                        break;
                }
                // Every drill, whatever its type, makes grid settings read-only and hides the
                // report save button.
                model.SaveGridSettingsMode = SettingsSaveMode.ReadOnly;
                model.ShowReportSaveButton = OptionShowMode.False;

            }

            if (model.IsGridViewEnabled)
                return View("~/Areas/HtmlPage/Views/Page/_ReportViewer.cshtml", model);

            ViewBag.ReportID = model.ReportID;
            ViewBag.FolderId = model.FolderId;
            ViewBag.InstanceId = model.InstanceID;
            ViewBag.ComponentId = model.ComponentId;
            ViewBag.IsDrillForTile = model.IsDrillForTile;
            ViewBag.TileId = model.TileID;            

            // The viewer part is wrapped in a typed component model and turned into an expando
            // object for the Razor views below, while the grid view above receives the raw model
            // instead.
            TypedSilverlightComponentModel<ReportViewerPart> jsonModel = new TypedSilverlightComponentModel<ReportViewerPart>(reportViewer, null);

            if (model.IsDrillMode)
            {
                switch (model.DataDrillModeType)
                {
                    // Blurb drills still use the text-output view, and only the DataDrillMode
                    // value tells the view which output to show.
                    case DataDrillView.Blurb:
                        ViewBag.DataDrillMode = "Blurb";
                        return View("~/Areas/HtmlPage/Views/Page/_TextOutputReportViewerView.cshtml", jsonModel.ToExpando());
                    case DataDrillView.Text:
                        ViewBag.DataDrillMode = "Text";
                        return View("~/Areas/HtmlPage/Views/Page/_TextOutputReportViewerView.cshtml", jsonModel.ToExpando());
                }
            }


            if (model.IsBlurbReportViewer && model.IsBlurbViewEnabled)
                return View("~/Areas/HtmlPage/Views/Page/_BlurbReportViewerView.cshtml", jsonModel.ToExpando());

            
            return View("~/Areas/HtmlPage/Views/Page/_TextOutputReportViewerView.cshtml", jsonModel.ToExpando());
        }

   
        /// <summary>
        /// Registers an editor for the given context with the context provider service, takes a
        /// snapshot of the new editing context and renders it in the shared property grid as a
        /// dynamic object. When contextId is null, no editor is registered and the action returns
        /// null.
        /// </summary>
        public ActionResult EditReportColumn(string contextId, string instanceId, string reportContextId)
        {
            AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            if (contextId != null)
            {
                var contextProviderService = ServiceHolder.ContextProviderService;
                
                string editingContextId = contextProviderService.RegisterEditor(userContext, contextId);
                ContextProviderNode node =
                    ServiceHolder.ContextProviderService.GetSnapshot(userContext, editingContextId);
                ContextProviderNodeModel model = new ContextProviderNodeModel();
                model.EditingContextID = editingContextId;
                model.ContextProviderNode = node;
                ViewBag.IsDynamicObject = true;
                
                return PartialView(
                    "~/Views/Action/PropertyGrid/PropertyGridView.cshtml", model);
            }
            return null;
        }

        public void RunSelectedRowFlowHandler(string reportContextID, string flowHandler, int rowId)
        {
            // Hands the current user context, report context id, handler name and row id straight
            // to the report view service, and nothing is returned to the caller.
            ServiceHolder.ReportViewService.RunRowFlowHandler(ContextHolder.GetCurrentUserContext(), reportContextID, flowHandler, rowId);
        }

        /// <summary>
        /// Returns without change when no control data is cached for the id, when its model is
        /// null, or when the model is neither a MatrixOutputHost nor a ReportContextInfo.
        /// </summary>
        public void UpdateRuntimeFilters(string reportContextID, DataPair[] filters, string valueConverter = null)
        {
            ControlDataModel data = ControlDataCache.GetControlData(reportContextID);
            if (data == null)
                return;

            if (data.Model == null)
                return;

            IFormValueConverter converter = null;

            // The optional converter is located by its full type name. A name that resolves to no
            // type throws, while a type that does not implement IFormValueConverter leaves
            // converter null, so values pass through unconverted.
            if (!string.IsNullOrEmpty(valueConverter))
            {
                // find the type with that full name
                Type t = TypeUtilities.FindTypeByFullName(valueConverter, true);

                if (t == null)
                    throw new Exception(string.Format("Type converter '{0}' not found.", valueConverter));

                if (typeof(IFormValueConverter).IsAssignableFrom(t))
                    converter = Activator.CreateInstance(t) as IFormValueConverter;

            }

            ReportContextInfo reportContext = null;

            if (data.Model is MatrixOutputHost)
            {
                MatrixOutputHost sourceResult = data.Model as MatrixOutputHost;
                reportContext = sourceResult.ReportContextInfo;
            }

            if (data.Model is ReportContextInfo)
            {
                reportContext = data.Model as ReportContextInfo;
            }

            if (reportContext == null)
                return;

            // Starts from the context's current filter values, or from an empty list when there
            // are none, so filters not named in the request are kept.
            List<DataPair> currentFilters = new List<DataPair>(reportContext.FilterValues ?? new DataPair[] { });



            // Each incoming filter overwrites the value of an existing filter with the same Name
            // or is appended as a new pair. For example, current filters A=1 and B=2 with incoming
            // B=5 and C=7 give A=1, B=5, C=7. When a converter is set, each value is passed to it
            // as a string and converted to its TargetType.
            foreach(DataPair filter in filters)
            {
                object val = filter.OutputValue;

                if (converter != null)
                {
                    val = converter.Convert(val as string, converter.TargetType);
                }

                DataPair targetFilter = currentFilters.FirstOrDefault(item => item.Name == filter.Name);
                if (targetFilter != null)
                {
                    targetFilter.OutputValue = val;
                }
                else {
                    targetFilter = new DataPair()
                    {
                        Name = filter.Name,
                        OutputValue = val,
                    };

                    currentFilters.Add(targetFilter);
                }
                
            }

            // The merged list is written to the context's Configuration, which is what the matrix
            // refresh below sends to the service.
            reportContext.Configuration.FilterValues = currentFilters.ToArray();

            // Only matrix hosts are refreshed: the service builds a new view context from the
            // updated configuration at page 0 as text output, and the control data is stored back
            // under the same id. For a plain ReportContextInfo the change stays on the cached
            // object without a service call.
            if (data.Model is MatrixOutputHost)
            {
                MatrixOutputHost sourceResult = data.Model as MatrixOutputHost;
                AbstractUserContext c = ContextHolder.GetCurrentUserContext();              

                ReportViewContext newContext = ServiceHolder.ReportViewService.UpdateReportViewInfo(c, sourceResult.ReportContextInfo.ReportViewContext.ContextId,
                    reportContext.Configuration, 0, ReportTextOutputType.Text);

                sourceResult.ReportContextInfo.ReportViewContext = newContext;

                ControlDataCache.Store(reportContextID, data);
            }

        }
    }
}
