/*
 * Serves the HTML page's matrix report pieces: loading a report into a matrix view, hiding or
 * showing a row or column dimension, building the add-dimension wizard, listing dimension types as
 * HTML fragments, rendering a folder's service catalog and redirecting to a folder path. The
 * matrix actions share state through a report context id. LoadMatrixReport gets that id from the
 * report view service and puts it on the model, and later calls such as ShowHideMatrixRowCol and
 * RunAddWizard send it back to work on the same server-side report view. Every action fetches the
 * current user context first and passes it to each service call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ZalvoVia.Mvc.Host.Controllers;
using Welnotec.Components.Page.Matrix;
using System.Dynamic;
using System.Web.Script.Serialization;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Report.Service.Comunication;
using ZalvoVia.Html.Helpers;
using ZalvoVia.Security;
using TorveNor.Design.Report.MatrixRendererConfigurations;
using MatrixJavaScriptSerializeConverter;
using TorveNor.Design.Report.Matrix;
using System.Data;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.MimeTypes;
using TorveNor.Design.Report.DotNet;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Security;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    public partial class PageController : DecisionsController
    {

        /// <summary>
        /// Builds a new report view for the report and folder with a default configuration and HTML
        /// text output, then computes its matrix from the context id that call returns. The matrix
        /// argument is JSON describing how the part is displayed.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult LoadMatrixReport(string matrix, string folderId, string reportId, string instanceIdForReportHeader, string componentId)
        {
            TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportViewService = ServiceHolder.ReportViewService;
            var reportViewConfiguration = new TorveNor.Design.Report.Service.Comunication.ReportViewConfiguration();
            var reportViewInfo = reportViewService.BuildReportViewInfo(userContext, reportId, folderId, null, null, reportViewConfiguration, 0, TorveNor.Design.Report.Service.Comunication.ReportTextOutputType.HTML);
            var output = reportViewService.ComputeReportViewInfoMatrix(userContext, reportViewInfo.ContextId);

            var ser = new JavaScriptSerializer();
            MatrixPart matrixPart = ser.Deserialize<MatrixPart>(matrix);

            // The same partial view is also rendered by ShowHideMatrixRowCol, which also sets
            // SeacrhText and LoadType; this action leaves those members unset on the model.
            dynamic model = new ExpandoObject();
            model.ReportId = reportId;
            model.FolderId = folderId;
            model.matrix = matrixPart;
            model.output = output;
            model.instanceIdForReportHeader = instanceIdForReportHeader;
            model.componentId = componentId;
            // Handing the context id to the view is what lets later toggle and wizard requests
            // address this same report view.
            model.reportContextId = reportViewInfo.ContextId;
            return View("~/Areas/HtmlPage/Views/Page/_MatrixPartView.cshtml", model);
        }


        /// <summary>
        /// Toggles one dimension on an existing report context and re-renders the matrix. The flag
        /// strings count as true only when they are exactly "true", so isHide "True" shows the
        /// dimension instead of hiding it.
        /// </summary>
        [ValidateInput(false)]
        public ActionResult ShowHideMatrixRowCol(string folderId, string 
            reportId, string searchText, string instanceIdForReportHeader, 
            string componentId, string loadType, string reportContextId, 
            string dimentionId, string dimentionName, string typeOfCell, 
            string dimentionType, string keepSearchOpen, string isHide)
        {
            bool isHiding = isHide == "true";

            dynamic model = new ExpandoObject();
            model.ReportId = reportId;
            model.FolderId = folderId;
            // The MatrixPart is rebuilt here rather than received from the client, so only these
            // four display settings reach the view.
            model.matrix = new MatrixPart
            {
                ShowSilverpartHeader = true,
                ReportId = reportId,
                KeepSearchOpen = keepSearchOpen == "true",
                ShowConfiguration = true

            };
            model.SeacrhText = searchText;
            model.instanceIdForReportHeader = instanceIdForReportHeader;
            model.componentId = componentId;
            model.LoadType = loadType;
            model.reportContextId = reportContextId;

            // Any typeOfCell other than exactly "Row" is treated as a column dimension.
            bool rowDimension = typeOfCell == "Row";

            TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext = ContextHolder.GetCurrentUserContext();
            var reportViewService = ServiceHolder.ReportViewService;

            // The hide or show must run before the compute below so that the returned output
            // reflects the change.
            if (isHiding)
            {
                reportViewService.HideMatrixDimensionByName(userContext, reportContextId, dimentionId, dimentionName, rowDimension);
            }
            else
            {
                reportViewService.ShowMatrixDimensionByName(userContext, reportContextId, dimentionId, dimentionName, rowDimension);
            }

           TorveNor.Design.Report.Matrix.Output output = null;

            // The literal "*Null*" means no active search and gets the unfiltered matrix. Any
            // other text, including an empty string, goes through the filtered computation.
            if (searchText == "*Null*")
            {
                output = reportViewService.ComputeReportViewInfoMatrix(userContext, reportContextId);
            }
            else
            {
                output = reportViewService.ComputeFilteredReportViewInfoMatrix(userContext, reportContextId, searchText);
            }

            model.output = output;

            return View("~/Areas/HtmlPage/Views/Page/_MatrixPartView.cshtml", model);
        }

        /// <summary>
        /// Builds the wizard one of two ways: for a new add, from the fields of the report context,
        /// and for a restore, from dimensions deserialized from restoreData. In both cases ViewData
        /// carries the component id, the restore flag and restoreVal to the view.
        /// </summary>
        public ActionResult RunAddWizard(string componentId,string reportContextId, string isRestore, string restoreVal, string restoreData)
        {
            var userContext = ContextHolder.GetCurrentUserContext();
            // Only exactly "false" takes the fresh path; any other value, including null, is
            // handled as a restore.
            if (isRestore == "false")
            {
                var reportViewService = ServiceHolder.ReportViewService;
                TorveNor.Design.Report.Service.Comunication.ReportFieldInfo[] fieldInfo = reportViewService.GetFields(userContext, reportContextId);
                ViewData["MatrixComponentId"] = componentId;
                ViewData["IsRestore"] = "false";
                ViewData["RestoreValue"] = restoreVal;
                // When the service returns no fields, the response is an empty body rather than
                // the wizard.
                if (fieldInfo == null)
                {
                    return Content("");
                }
                return View("~/Areas/HtmlPage/Views/Page/_MatrixAddWizard.cshtml", new MatrixAddWizard(fieldInfo, null));
            }
            else
            {
                var serializer = new JavaScriptSerializer();
                // restoreData must be a JSON array whose items match DataDimension.
                List<TorveNor.Design.Report.Matrix.DataDimension> restoredDimentions = serializer.Deserialize<List<DataDimension>>(restoreData);
                ViewData["MatrixComponentId"] = componentId;
                ViewData["IsRestore"] = "true";
                ViewData["RestoreValue"] = restoreVal;
                return View("~/Areas/HtmlPage/Views/Page/_MatrixAddWizard.cshtml", new MatrixAddWizard(null,restoredDimentions.ToArray()));
            }
        }

        

        /// <summary>
        /// Returns an HTML fragment of clickable divs, one for each dimension type the service
        /// reports for typeName. Each div carries the dimension's runtime full type name, the field
        /// and isRowDimension as attributes for the client-side fieldPickerStep handler. A null
        /// result yields empty content, and dimensions with a null DimensionTypeName are skipped.
        /// </summary>
        public ActionResult GetDimensionsForType(string typeName, string field, string isRowDimension)
        {
            var userContext = ContextHolder.GetCurrentUserContext();
            var reportViewService = ServiceHolder.ReportViewService;
            var dimensions = reportViewService.GetDimensionsForType(userContext, typeName);

            StringBuilder sb = new StringBuilder(string.Empty);
            if (dimensions != null)
            {
                foreach(var dimension in dimensions)
                {
                    var name = dimension.DimensionTypeName;
                    var type = dimension.GetType().FullName;

                    if(name != null)
                    {
                        sb.Append("<div class='MatrixAddWizardField DimensionType' onclick='fieldPickerStep(this)' dimensionType='" + HttpUtility.HtmlEncode(type) + "' field='" +
                            HttpUtility.HtmlEncode(field) + "' isRowDimension='" + HttpUtility.HtmlEncode(isRowDimension) + "'>" + name + " </div>");
                    }
                }
            }
            return Content(sb.ToString());
        }

        public ActionResult DisplayServiceCatalog(string folderId, string componentId, string styleToDisplay)
        {
            var serviceCatalogService = ServiceHolder.ServiceCatalogService;
            var userContext = ContextHolder.GetCurrentUserContext();

            var catalogItems = serviceCatalogService.GetServiceCatalogItemsByFolderId(userContext, folderId);
            // OrderBy sorts ascending and is stable, so items with equal CatalogItemOrder keep the
            // order the service returned.
            catalogItems = catalogItems.OrderBy(catalogItem => catalogItem.CatalogItemOrder).ToArray();

            // The partial view receives the folder, component and style through ViewData, while
            // the sorted items are its model.
            ViewData["componentId"] = componentId;
            ViewData["styleToDisplay"] = styleToDisplay;
            ViewData["folderId"] = folderId;
            return PartialView("~/Areas/HtmlPage/Views/Page/_PartialServiceCatalogView.cshtml", catalogItems);
        }

        /// <summary>
        /// Redirects to the app-relative "~/Path/" followed by the folder's FullPath. For example,
        /// a FullPath of "A/B" yields "~/Path/A/B", which Redirect resolves against the application
        /// root.
        /// </summary>
        public ActionResult NavigateToFolder(string folderID)
        {
            var userContext = ContextHolder.GetCurrentUserContext();
            var folderService = ServiceHolder.FolderService;
            Folder thisFolder = folderService.GetByID(userContext, folderID);

            return Redirect(string.Format("{0}{1}", "~/Path/", thisFolder.FullPath));
        }


    }
}
