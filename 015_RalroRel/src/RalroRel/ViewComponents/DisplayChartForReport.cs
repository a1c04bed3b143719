/*
 * Builds the display model for one chart of a report and picks the partial that draws it. It first
 * gets the report view context: the designer's own context in design mode, or a refreshed one from
 * ReportViewService otherwise. It then looks for a stored chart matching the old context id or the
 * title and type, and if none matches it creates a default chart of the requested type that sums
 * the requested field. Totals, grouping fields, drill-down and title options, default colours and
 * the no-data message are filled in before the chart type selects the view.
 */
using Decisions.Models;
using RalroRel.Helpers;
using RalroRel.Models;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.SubcalcFields;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
	public class DisplayChartForReport : ViewComponent
	{
		private readonly ContextHolder contextHolder;
		private readonly ReportViewService reportViewService;

		public DisplayChartForReport(ContextHolder contextHolder, ReportViewService reportViewService)
		{
			this.contextHolder = contextHolder;
			this.reportViewService = reportViewService;
		}
		public async Task<IViewComponentResult> InvokeAsync(ReportChartModel model)
		{
			ChartDisplayModel obj = new ChartDisplayModel();
			ReportTextOutputType type = ReportTextOutputType.Text; // the grouped rows, as the platform's chart drill down reads them
			ReportViewContext reportViewContext = null;
			// Without a report context id the component returns null and nothing is rendered.
			if (!String.IsNullOrEmpty(model.ReportContextId))
			{
				if (model.IsInDesignMode)
				{
					reportViewContext = model.DesignerReportViewContext;
				}
				else
				{
					// Outside design mode the context is refreshed through the service under the
					// current user's context and the Text output type.
					reportViewContext = reportViewService.UpdateReportViewInfo(contextHolder.GetCurrentUserContext(), model.ReportContextId, null, 0, type);
				}
			}
			else
			{
				return null;
			}
			obj.ReportContextId = model.ReportContextId;
			obj.DataDrillMode = model.DataDrillmode;
			obj.DisableDrillDown = model.DisableDrillDown;
			obj.ReportInstanceId = model.InstanceId;
			// The first chart matching either test wins, so an earlier chart with the right title
			// and type is taken even if a later one carries the old context id.
			foreach (var item in reportViewContext.Charts)
			{
				if (model.OldContextId != null && item.ObjectContextID == model.OldContextId)
				{
					obj.ChartInformation = item;
					break;
				}
				if (item.Title == model.ChartName)
				{
					var title = item.ChartType;
					// Here the type is compared by its exact enum name, so "StackedBars" matches a
					// stored chart but "stacked bars" does not, even though the parse below
					// accepts it.
					if (title.ToString() == model.ChartType)
					{
						obj.ChartInformation = item;
						break;
					}
				}
			}
			// With no stored chart, a default is built from the type name. Spaces are removed and
			// case is ignored, so "stacked bars" parses as StackedBars. An unknown name throws.
			if (obj.ChartInformation == null)
			{
				ChartType chartType = (ChartType)Enum.Parse(typeof(ChartType), model.ChartType.Trim().Replace(" ", ""), true);
				// Counter, Counters, Gauges and Bullet get their own info classes; the bar,
				// bubble, pie and ring types get a plain ChartInfo that allows custom colours; any
				// other type gets a plain ChartInfo without that.
				if (chartType == ChartType.Counter)
				{
					obj.ChartInformation = new CounterChartInfo();
				}
				else if (chartType == ChartType.Counters)
				{
					obj.ChartInformation = new CountersChartInfo();
				}
				else if (chartType == ChartType.Gauges)
				{
					obj.ChartInformation = new GaugeChartInfo();
				}
				else if (chartType == ChartType.Bullet)
				{
					obj.ChartInformation = new BulletsChartInfo();
				}
				else if(chartType == ChartType.StackedBars)
				{
					obj.ChartInformation = new ChartInfo
					{
						ChartType = chartType,
						CanUseCustomColors = true
					};
				}
				else if (chartType == ChartType.SimpleBars)
				{
					obj.ChartInformation = new ChartInfo
					{
						ChartType = chartType,
						CanUseCustomColors = true
					};
				}
				else if (chartType == ChartType.Bubbles)
				{
					obj.ChartInformation = new ChartInfo
					{
						ChartType = chartType,
						CanUseCustomColors = true
					};
				}
				else if(chartType == ChartType.MixedBars)
				{
					obj.ChartInformation = new ChartInfo
					{
						ChartType = chartType,
						CanUseCustomColors = true
					};
				}
				else if(chartType == ChartType.Pies || chartType == ChartType.Ring)
				{
					obj.ChartInformation = new ChartInfo
					{
						ChartType = chartType,
						CanUseCustomColors = true
					};
				}
				else
				{
					obj.ChartInformation = new ChartInfo { ChartType = chartType };
				}

				SubCalcFieldDefinition objSubCalcFieldDefinition = new SubCalcFieldDefinition()
				{
					FieldName = model.FieldName,
					TypeOfCalc = CalculationType.Sum
				};
				// The output name is the calculation and field, e.g. field "Amount" gives
				// "Sum(Amount)".
				objSubCalcFieldDefinition.OutputName = $"{objSubCalcFieldDefinition.TypeOfCalc}({objSubCalcFieldDefinition.FieldName})";
				List<SubCalcFieldDefinition> subCalcFieldDefinitions = new List<SubCalcFieldDefinition>();
				subCalcFieldDefinitions.Add(objSubCalcFieldDefinition);
				obj.ChartInformation.FieldsDefinition = subCalcFieldDefinitions.ToArray();
				obj.ChartInformation.Title = model.ChartName;
			}
			// With UseTotals set, the total is the row count of the report view result.
			if (obj.ChartInformation.UseTotals)
			{
				obj.Total = reportViewContext.ReportViewResult.RowCount;
			}
			obj.GroupingField = new List<string>();
			if (!String.IsNullOrEmpty(model.GroupByOptions))
			{
				// GroupByOptions holds a JSON string that is decoded and then split on commas,
				// e.g. "\"Region,,Year\"" gives Region and Year; empty pieces are dropped, but
				// pieces made only of spaces are kept.
				foreach (var item in JsonConvert.DeserializeObject<string>(model.GroupByOptions).Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries))
				{
					if (!String.IsNullOrEmpty(item))
					{
						obj.GroupingField.Add(item);
					}
				}
			}

			obj.FolderId = model.FolderId;
			obj.ReportId = model.ReportId;
			obj.DataDrillMode = model.DataDrillmode;
			// A new id is made on every render, so two charts on one page never share a component
			// id.
			obj.ComponentId = Guid.NewGuid().ToString();
			obj.IsInDesignMode = model.IsInDesignMode;
			obj.OverrideDrillDownTitle = model.OverrideDrillDownTitle;
			obj.DrillDownTitle = model.DrillDownTitle;
			obj.OverrideDrillDownReportTitle = model.OverrideDrillDownReportTitle;
			obj.DrillDownReportTitle = model.DrillDownReportTitle;
			obj.SetDefaultChartColors();
			// Only an exact empty string is replaced; a null message is passed to the view as
			// null.
			if(model.NoDataMessage == "")
			{
				model.NoDataMessage = "No Data Available";
			}

			ViewBag.noDataMessege = model.NoDataMessage;
			// Bars and MixedBars share one view, as do StackedBars and SimpleBars.
			switch (obj.ChartInformation.ChartType)
			{
				case ChartType.Areas:
					return View("~/Areas/HtmlPage/Views/Report/_AreaChartView.cshtml", obj);
				case ChartType.Bars:
				case ChartType.MixedBars:
					return View("~/Areas/HtmlPage/Views/Report/_BarChartView.cshtml", obj);
				case ChartType.Bubbles:
					return View("~/Areas/HtmlPage/Views/Report/_BubbleChartView.cshtml", obj);
				case ChartType.Bullet:
					return View("~/Areas/HtmlPage/Views/Report/_BulletChartView.cshtml", obj);
				case ChartType.Columns:
					return View("~/Areas/HtmlPage/Views/Report/_ColumnsChartView.cshtml", obj);
				case ChartType.Counter:
					return View("~/Areas/HtmlPage/Views/Report/_CounterChartView.cshtml", obj);
				case ChartType.Counters:
					return View("~/Areas/HtmlPage/Views/Report/_CountersChartView.cshtml", obj);
				case ChartType.Dots:
					return View("~/Areas/HtmlPage/Views/Report/_DotsChartView.cshtml", obj);
				case ChartType.Gauges:
					return View("~/Areas/HtmlPage/Views/Report/_GaugesChartView.cshtml", obj);
				case ChartType.Lines:
					return View("~/Areas/HtmlPage/Views/Report/_LineChartView.cshtml", obj);
				case ChartType.Pies:
					return View("~/Areas/HtmlPage/Views/Report/_PieChartView.cshtml", obj);
				case ChartType.Ring:
					return View("~/Areas/HtmlPage/Views/Report/_RingChartView.cshtml", obj);
				case ChartType.StackedBars:
				case ChartType.SimpleBars:
					return View("~/Areas/HtmlPage/Views/Report/_SimpleBarChart.cshtml", obj);
				case ChartType.WinLossBars:
					return View("~/Areas/HtmlPage/Views/Report/_WinLossBarsChart.cshtml", obj);
			}
			// A chart type with no case above returns null, so nothing is drawn.
			return null;
		}
	}
}
