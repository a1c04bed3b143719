/*
 * Names the report views and their display names. Each enum member takes its Description from a
 * ReportViewNames constant. Those constants must stay const, because attribute arguments have to
 * be compile-time constants. Display text can differ from the member name: Blurb shows "Rich Text"
 * and Cells shows "Layout Based View".
 */
using System.ComponentModel;
using TorveNor.Design;

namespace TorveNor.Design.Report
{
	public enum ReportView
	{
		[Description(ReportViewNames.DataViewName)]
		Data,
		[Description(ReportViewNames.MatrixViewName)]
		Matrix,
		[Description(ReportViewNames.BlurbViewName)]
		Blurb,
		[Description(ReportViewNames.TextViewName)]
		Text,
		[Description(ReportViewNames.CellsViewName)]
		Cells,
		[Description(ReportViewNames.CalendarViewName)]
		Calendar,
		[Description(ReportViewNames.TilesViewName)]
		Tiles,
		[Description(ReportViewNames.ChartsViewName)]
		Charts,
		[Description(ReportViewNames.HierarchicalViewName)]
		HierarchicalView,
        [Description(ReportViewNames.ColumnsViewName)]
        ColumnsView
	}

	// This is used so that entities using property attributes for report views can get at
	// a static reference to the report view display names across tiers.
	public static class ReportViewNames
	{
		/// <summary>
		/// Assemblies that read these consts keep the values they were built with, so a changed
		/// name also needs its consumers rebuilt.
		/// </summary>
		public const string DataViewName = "Data";
		public const string ChartsViewName = "Charts";
		public const string MatrixViewName = "Matrix";
		public const string TilesViewName = "Tiles";
		public const string BlurbViewName = "Rich Text";
		public const string TextViewName = "Text List";
		public const string CalendarViewName = "Calendar";
		public const string CellsViewName = "Layout Based View";
		public const string HierarchicalViewName = "Hierarchical View";
        public const string ColumnsViewName = "Columns";
	}
}
