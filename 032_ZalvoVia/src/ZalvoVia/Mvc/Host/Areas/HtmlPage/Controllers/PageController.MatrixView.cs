/*
 * Renders report views for an HTML page: a month calendar grid and matrix parts. The calendar and
 * matrix actions get a report view context from the report view service. The context is keyed by a
 * context id that callers send back on later requests, so an existing context can be refreshed or
 * filtered instead of rebuilt. The matrix actions deserialize a JSON matrix part from the request,
 * attach the computed output and ids, and pass a dynamic model to the shared matrix partial view.
 */
using Decisions.Model;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Security;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using Welnotec.Components.Page.Matrix;
using System;
using System.Dynamic;
using System.Linq;
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers {
	public partial class PageController : DecisionsController {
		
		/// <summary>
		/// Builds a six-week calendar for the month of the given date, or for the model's default
		/// date when none is given, and returns it with the context id so the next request can
		/// reuse it.
		/// </summary>
		public ActionResult RenderCalenderView(string instanceId, string folderId, string reportId, string defaultReportId, string displayViewType, string outputOption, string allowReportSelection, string contextId = null, DateTime? date = null) {
			ViewData["FolderId"] = folderId;
			ViewData["ReportId"] = reportId;
			ViewData["DefaultReportId"] = defaultReportId;
			ViewData["DisplayViewType"] = displayViewType;
			ViewData["OutputOption"] = outputOption;
			ViewData["AllowReportSelection"] = allowReportSelection;
			ViewData["InstanceId"] = instanceId;
			TorveNor.Design.Report.Service.Comunication.ReportViewContext reportViewContext = null;
			TorveNor.Design.Report.Service.Comunication.ReportViewConfiguration viewConfiguration = new TorveNor.Design.Report.Service.Comunication.ReportViewConfiguration();
			TorveNor.Design.Report.Service.ReportViewServiceClient client = ServiceHolder.ReportViewService;
			// With no context id, a new report view context is built and its id is adopted for the
			// rest of the call. Otherwise the existing context is refreshed with an empty
			// configuration.
			if (string.IsNullOrWhiteSpace(contextId)) {
				reportViewContext = client.BuildReportViewInfo(ContextHolder.GetCurrentUserContext(), reportId, folderId, null, null, viewConfiguration);
				contextId = reportViewContext.ContextId;
			} else {
				reportViewContext = client.RefreshReportData(ContextHolder.GetCurrentUserContext(), contextId, viewConfiguration);
			}
			CalendarViewModel calender = date != null? new CalendarViewModel(date) : new CalendarViewModel();
			var firstDayOfMonth = calender.FirstDateOfMonth();
			var daysToDecrement = calender.PreviousMonthDays(firstDayOfMonth);
			DateTime pDate;
			// Steps back into the previous month to fill the leading cells. For example, if
			// PreviousMonthDays yields 3, the grid starts three days before the first of the
			// month. When the month is the earliest one DateTime can hold, the step is skipped,
			// because subtracting days would go below MinValue.
			if (DateTimeUtilities.CompareYearMonth(firstDayOfMonth, DateTime.MinValue)> 0)
				pDate = calender.Calendar.AddDays(firstDayOfMonth, -1 * daysToDecrement);
			else
				pDate = firstDayOfMonth;
			
			// Indices 0 to 6 belong to the weekday title row, so the day cells start at 7.
			for (int i = 0; i < 7; i++) {
				string dayName = DateTimeUtilities.GetDayName(i).ToUpper();
				CalenderDayTitleModel dayTitleModel = new CalenderDayTitleModel(dayName, i);
				calender.CalenderDayTitles.Add(dayTitleModel);
			}

			var monthFirstDate = calender.FirstDateOfMonth();
			var monthLastDate = calender.LastDateOfMonth();

			// Items are requested only for the first to last date of the month. Leading and
			// trailing cells from neighbouring months therefore get no items from this call.
			TorveNor.Design.Report.Calendar.CalendarItem[] items = ServiceHolder.ReportViewService.GetCalendarForCalendarSummary( ContextHolder.GetCurrentUserContext(), contextId, monthFirstDate, monthLastDate, 5);

			// Creates 42 day cells, indices 7 to 48, which is six rows of seven days.
			for (var i = 7; i < 7 * 7; i++) {
				var calendarDay = new CalanderDayModel(pDate, i, calender, items);
				calender.CalanderDays.Add(calendarDay);
				// Stops advancing at the last representable date so AddDays cannot overflow. Any
				// remaining cells repeat that date.
				if (DateTimeUtilities.DiscardTime(DateTime.MaxValue) > pDate)
					pDate = calender.Calendar.AddDays(pDate, 1);
			}

			calender.InstanceId = instanceId;
			calender.ContextId = contextId;
			return View("~/Areas/HtmlPage/Views/Page/_CalenderPartView.cshtml", calender);
		}

		/// <summary>
		/// Rebuilds the posted matrix part with the newly selected report id and folder, leaving
		/// its other settings as posted.
		/// </summary>
		public ActionResult LoadMatrixPartOnReportChange(string selectedReportId, string folderId, string componentId, string matrixPartData) {
			System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
			MatrixPart part = serializer.Deserialize<MatrixPart>(matrixPartData);
			TypedSilverlightComponentModel<MatrixPart> defaultModel = new TypedSilverlightComponentModel<MatrixPart>(part);
			defaultModel.FolderId = folderId;
			defaultModel.TypedComponent.ReportId = selectedReportId;
			ViewBag.ComponentId = componentId;

			return View("MatrixPartView", defaultModel);
		}

		public ActionResult RenderMatrixIntersectiondata(TorveNor.Design.Report.Matrix.IntersectionTemplate.TableTemplate tableTemplate, TorveNor.ServiceLayer.Services.ContextData.DataPair[] values, IntersectionType intersectionType, TorveNor.Design.Report.EntityReportAction[] entityReportActions) {
			// The actions are dropped, and the view gets null Actions, when the array is missing
			// or empty, or when its first entry's EntityID is the literal text "null".
			if (entityReportActions == null || !entityReportActions.Any() || entityReportActions[0].EntityID == "null")
				entityReportActions = null;

			var model = new IntersectionTemplate() {
				TableTemplate = tableTemplate,
				Values = values,
				IntersectionType = intersectionType,
				Actions = entityReportActions
			};
			return View("~/Areas/HtmlPage/Views/Page/_MatrixIntersectionTemplateView.cshtml", model);
		}

		public ActionResult FilterMatrixSearch(String matrix, string folderId, string instanceIdForReportHeader, string componentId, string searchText, string reportContextId) {
			System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
			MatrixPart matrixPart = serializer.Deserialize<MatrixPart>(matrix);
			AbstractUserContext currentUserContext = ContextHolder.GetCurrentUserContext();
			TorveNor.Design.Report.Service.ReportViewServiceClient client = ServiceHolder.ReportViewService;
			TorveNor.Design.Report.Matrix.Output output = new TorveNor.Design.Report.Matrix.Output();
			// Empty search text is mapped to the "*Null*" marker. Both empty text and the marker
			// then compute the unfiltered matrix.
			if (searchText == "") {
				searchText = "*Null*";
			}
			if (searchText == "*Null*") {
				output = client.ComputeReportViewInfoMatrix(currentUserContext, reportContextId);
			} else {
				output = client.ComputeFilteredReportViewInfoMatrix(currentUserContext, reportContextId, searchText);
			}
			// The member names here must match what _MatrixPartView reads. LoadMatrixViewInfoAsync
			// builds the same shape, except that ReportId here comes from the deserialized part
			// rather than from a request argument.
			dynamic obj = new ExpandoObject();
			obj.ReportId = matrixPart.ReportId;
			obj.FolderId = folderId;
			obj.matrix = matrixPart;
			obj.output = output;
			obj.instanceIdForReportHeader = instanceIdForReportHeader;
			obj.componentId = componentId;
			obj.reportContextId = reportContextId;
			return View("~/Areas/HtmlPage/Views/Page/_MatrixPartView.cshtml", obj);
		}

		/// <summary>
		/// Always builds a fresh matrix context, passing the old context id and the report name,
		/// then computes the unfiltered matrix from it.
		/// </summary>
		public ActionResult LoadMatrixViewInfoAsync(string matrix, string folderId, string reportId, string instanceIdForReportHeader, string componentId,string oldReportContextId, string reportName) {
			AbstractUserContext currentUserContext = ContextHolder.GetCurrentUserContext();
			TorveNor.Design.Report.Service.ReportViewServiceClient client = ServiceHolder.ReportViewService;
			TorveNor.Design.Report.Service.Comunication.ReportViewConfiguration viewConfiguration = new TorveNor.Design.Report.Service.Comunication.ReportViewConfiguration();


			TorveNor.Design.Report.Service.Comunication.ReportViewContext reportViewContext = client.BuildMatrixViewInfo(currentUserContext, reportId, folderId, oldReportContextId, reportName, viewConfiguration);
			TorveNor.Design.Report.Matrix.Output output = client.ComputeReportViewInfoMatrix(currentUserContext, reportViewContext.ContextId);

			System.Web.Script.Serialization.JavaScriptSerializer serializer = new System.Web.Script.Serialization.JavaScriptSerializer();
			MatrixPart matrixPart = serializer.Deserialize<MatrixPart>(matrix);
			dynamic obj = new ExpandoObject();
			obj.ReportId = reportId;
			obj.FolderId = folderId;
			obj.matrix = matrixPart;
			obj.output = output;
			obj.instanceIdForReportHeader = instanceIdForReportHeader;
			obj.componentId = componentId;
			// The new context id is returned to the view, so later filter requests target this
			// context rather than the old one.
			obj.reportContextId = reportViewContext.ContextId;

			return View("~/Areas/HtmlPage/Views/Page/_MatrixPartView.cshtml", obj);
		}
	}
}
