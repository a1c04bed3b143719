/*
 * Two view components that only pack their arguments into rich-text report view models and render
 * the matching partial, one for a group header and one for a data row. Neither component calls a
 * service or changes the data it receives, so any formatting or lookup happens in the callers or
 * the views.
 */
using RalroRel.Areas.HtmlPage.Models.Report;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Services.ContextData;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RalroRel.ViewComponents
{
	public class BlurbViewHeader : ViewComponent
	{
		public BlurbViewHeader() { }
		public async Task<IViewComponentResult> InvokeAsync(int rowIndex, int groupIndex, int index, List<int> fontSize, int[] subLevelIndentionData, DataPair[] groupByData, string[] aggKey, AggregationDataInfo aggregatedData)
		{
			// The header id joins the row and group index, e.g. row 3 and group 1 give "3_1".
			string id = rowIndex + "_" + groupIndex;
			RichTextViewHeader obj = new RichTextViewHeader();
			obj.Id = id;
			obj.AggKey = aggKey;
			obj.RowIndex = rowIndex;
			obj.GroupIndex = groupIndex;
			// fontSize is copied into an array, so a null list throws here.
			obj.FontSizes = fontSize.ToArray();
			obj.SubLevelIndentionData = subLevelIndentionData;
			obj.GroupByData = groupByData;
			obj.AggregatedData = aggregatedData;

			return View("~/Views/Report/_RichTextViewHeader.cshtml", obj);
		}

	}


	public class BlurbViewRow : ViewComponent
	{

		/// <summary>
		/// The row carries the selected item id next to its own item id so the view can compare the
		/// two, along with the actions and style builders it renders.
		/// </summary>
		public async Task<IViewComponentResult> InvokeAsync(int index, string itemID, EntityReportAction[] actions,
			 ReportTextOutput outputData, string instanceID, string folderId, string entityTypeName, string selectedItemID, List<ReportRowStyleGenrator> styleBuilder)
		{

			RichTextViewRow row = new RichTextViewRow();
			row.Index = index;
			row.InstanceId = instanceID;
			row.FolderId = folderId;
			row.EntityTypeName = entityTypeName;
			row.SelectedItemId = selectedItemID;
			row.Actions = actions;
			row.ItemId = itemID;
			row.OutputData = outputData;
			row.StyleBuilder = styleBuilder;


			return View("~/Areas/HtmlPage/Views/Report/_RichTextViewRow.cshtml", row);

		}

	}


}
