/*
 * Builds partial views and content for page requests: an action bar, tab panels, tab folder pages,
 * the intersection template editor dialog and a matrix part. Tab container panels are looked up in
 * TabContainerControlHolder by key and panel id, and ClearTabContainerCache removes entries by
 * key. The template dialog loads a template and its fields from the report view service, then
 * passes them to a private helper that builds the dialog model. When panel data or a matrix host
 * is missing, an empty content result is returned instead of a view.
 */
using System;
using System.ComponentModel.Design;
using System.Web.Mvc;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Models;
using Welnotec.Components.Page;
using Welnotec.Components.Page.Matrix;
using System.Dynamic;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Security;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
	public partial class PageController : TorsanixController
	{
		public ActionResult GetBaseActionBarActions(BaseActionBarActionsModel actionBarActionsModel)
		{
			// The ExpandoObject is passed as the partial view's model, so the view reads these
			// members by name and a renamed member fails at run time, not at compile time.
			dynamic viewBag = new ExpandoObject();
			viewBag.UserContext = ContextHolder.GetCurrentUserContext();
			// Entity actions are always off and action headers are always null for this base bar.
			// Only the filter and layout settings come from the request model.
			viewBag.ShowEntityActions = false;
			viewBag.ActionFilters = actionBarActionsModel.ActionFilters;
			viewBag.FilterActions = actionBarActionsModel.FilterActions;
			viewBag.MinPrimaryActions = actionBarActionsModel.MinPrimaryActions;
			viewBag.MinSecondaryActions = actionBarActionsModel.MinSecondaryActions;
			viewBag.ShowAllButton = actionBarActionsModel.ShowAllButton;
			// The model's EntityId is given to the view under the name FolderId.
			viewBag.FolderId = actionBarActionsModel.EntityId;
			viewBag.EntityType = actionBarActionsModel.EntityTypeName;
			viewBag.ActionButtonsCssClass = actionBarActionsModel.ActionButtonsCssClass;
			viewBag.MenuCssClass = actionBarActionsModel.MenuCssClass;
			viewBag.ActionHeaders = null;
			return PartialView("~/Areas/HtmlPage/Views/Page/BaseActionsBarView.cshtml", viewBag);
		}

		public ActionResult GetTabContainersPanelData(string key, string panelId, string folderId)
		{
			TabContainerControlPanelData panelData = TabContainerControlHolder.GetPanelData(key, panelId);

			// If nothing is registered under this key and panel id, an empty string is returned,
			// so the client gets no markup.
			if (panelData == null)
			{
				return Content("");
			}
			else
			{
                // The folderId from the request is written onto the panel's parent model only when
                // that model has no folder id of its own.
                if (String.IsNullOrEmpty(panelData.ParentModel.FolderId))
                {
                    panelData.ParentModel.FolderId = folderId;
                }

				return DisplayComponent(panelData.Component, panelData.ParentModel, null, false, false);
			}
		}

        public ActionResult GetTabFolderPanelData(TabFolderModel panelModel)
        {
            // The folder page is rendered through Index, with the layout name fixed to "Default".
            return Index(panelModel.FolderId, panelModel.DefaultPageName, panelModel.IsSlPage, "Default", panelModel.IsDrillView, panelModel.IsFromDialog);
        }

        public void ClearTabContainerCache(string key)
        {
            TabContainerControlHolder.Remove(key);
        }

		/// <summary>
		/// Show dialog to edit template.
		/// </summary>
		public ActionResult ShowEditTemplateDialog(string reportContextId, bool isSummaryTemplate, string confirmEditorHandlerFunction, string cancelEditorHandlerFunction)
		{
			TableTemplate template = null;
			ReportFieldInfo[] fields = null;
			var reportService = ServiceHolder.ReportViewService;

			template = reportService.LoadTableTemplate(ContextHolder.GetCurrentUserContext(), reportContextId, isSummaryTemplate);
			fields = reportService.GetFields(ContextHolder.GetCurrentUserContext(), reportContextId);

			// If isSummaryTemplate is true, the title is "Edit Summary Intersection Template"; if
			// false, it is "Edit Intersection Template".
			string dialogTitle = string.Format("Edit {0}Intersection Template", isSummaryTemplate ? "Summary " : string.Empty);

			return EditTableTemplate(template, fields, dialogTitle, confirmEditorHandlerFunction, cancelEditorHandlerFunction);
		}

		private ActionResult EditTableTemplate(TableTemplate template, ReportFieldInfo[] fields, string title, string confirmEditorHandler, string cancelEditorHandler)
		{
			// The field list forms one design context, which both data loaders below share.
			DesignReportContext designReportContext = new DesignReportContext() { AvailableFields = fields };

			EditTableTemplateDialogModel model = new EditTableTemplateDialogModel();

			model.WindowTitle = "Edit Template";

			model.TableTemplate = template;

			model.DataLoader = new ReportFieldsCalcMergeDataLoader(designReportContext);

			model.ImagesDataLoader = new ReportImagesDataLoader(designReportContext);

			// The handler names are passed to the view unchanged, as the OK and Cancel button
			// handlers.
			model.OnOkButtonClick = confirmEditorHandler;

			model.OnCancelButtonClick = cancelEditorHandler;

			return PartialView("~/Views/Action/PropertyGrid/EditTableTemplateDialogView.cshtml", model);
		}

		public ActionResult RenderMatrixPartView(MatrixPartInfo matrixPartInfo)
		{
			// The host is fetched with the request's context id and update flag. If no host is
			// returned, the method gives empty content.
			MatrixOutputHost host = GetMatrixOutputHost(matrixPartInfo.ReportContextId, matrixPartInfo.IsUpdateContext);

			if (host != null)
			{
				dynamic viewBag = new ExpandoObject();
				viewBag.ReportId = host.ReportContextInfo.ReportId;
				viewBag.FolderId = matrixPartInfo.FolderId;
				viewBag.matrix = host.MatrixPart;
				// The output and report context id come from the host's report view context, while
				// the folder and component ids come from the request.
				viewBag.output = host.ReportContextInfo.ReportViewContext.MatrixOutput;
				viewBag.instanceIdForReportHeader = matrixPartInfo.InstanceIdForReportHeader;
				viewBag.componentId = matrixPartInfo.ComponentId;
				viewBag.reportContextId = host.ReportContextInfo.ReportViewContext.ContextId;

				return View("~/Areas/HtmlPage/Views/Page/_MatrixPartView.cshtml", viewBag);
			}
			else
			{
				return Content("");
			}
		}
	}
}
