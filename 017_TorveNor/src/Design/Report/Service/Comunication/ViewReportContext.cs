using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Form;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Utilities;
using System.Xml.Serialization;
using System.Collections.Generic;
using Serilog;
using TorveNor.Design.Report.Chart;

namespace TorveNor.Design.Report.Service.Comunication {
	/// <summary>
	/// Basic class for the shared properties in the ViewReportContext and the DesignReportContext
	/// </summary>
	[DataContract]
	public class BaseReportContext {
		[DataMember]
		public String ReportContextID { get; set; }

		[DataMember]
		public String InstanceContextId { get; set; }
	}

	[DataContract]
	public class ViewReportContext : BaseReportContext {

		/// <summary>
		/// Starts with an empty preview and an empty filter array so neither is null before the
		/// view is filled.
		/// </summary>
		public ViewReportContext() {
			this.Preview = new ViewReportResultData();
			this.RuntimeEditable = new IReportFilter[0];
		}

		
		[DataMember]
		public Boolean IsReportFavorite { get; set; }
		
		/// <summary>
		/// The RTE runtime editable filters can have some arguments on the special rule.
		/// This was not a problem when compared to the other targets because when
		/// they were generating XML, the AssemblyQualifiedName and the assembly Name
		/// of the RTE was not included. This is important because the Name helps to
		/// resolve the arguments associated to the rule.
		/// We are keeping the context object so we could take those arguments. This needs to
		/// be done in order to avoid adding arguments to the XML as it will take a lot of time
		/// as well as impact the performance of the reports.
		/// </summary>
		[DataMember]
		public String RTEFiltersContextId { get; set; }

		/// <summary>
		/// Not a data member, so these filters are never sent to the client.
		/// </summary>
		public IReportFilter[] RuntimeEditable { get; set; }

		[DataMember]
		public ViewReportResultData Preview { get; set; }

		[DataMember]
		public String ReportName { get; set; }

		[DataMember]
		public Boolean HasMatrix { get; set; }

		/// <summary>
		/// Gets or sets the output flow references - used to pull code from the Report Output flow
		/// into events associated with the report results. Eg, when user selects a row, use these
		/// code segments to populate the entity state or call reload.
		/// </summary>
		[DataMember]
		public FlowReference[] OutputFlowReferences { get; set; }
        
        /// <summary>
        /// The client can still call GetViewReportContextReportViewerInformation to retrieve the report name and columns for this context.
        /// </summary>
        [DataMember]
	    public Boolean HideDefaultOutputHandling { get; set; }
	}

	[DataContract]
	public class DesignReportContext : BaseReportContext {
		[DataMember]
		public ReportElementInfo[] Filters { get; set; }

		[DataMember]
		public ReportFieldInfo[] AvailableFields { get; set; }

		[DataMember]
		public DesignReportResultData Preview { get; set; }

		[DataMember]
		public String Summary { get; set; }
		
		[DataMember]
		public String BlurbSummary { get; set; }
		
		[DataMember]
		public String TextSummary { get; set; }
		
		[DataMember]
		public String CalendarSummary { get; set; }
		
		[DataMember]
		public Boolean IsRecoveredContext { get; set; }

		[DataMember]
		public String FolderId { get; set; }

		[DataMember]
		public String[] NotLoadedFilters { get; set; }

		#region View Properties

		[DataMember]
		public Boolean ShowDataView { get; set; }

		[DataMember]
		public Boolean ShowMatrixView { get; set; }

		[DataMember]
		public Boolean ShowRowSummaryView { get; set; }

		[DataMember]
		public Boolean ShowBlurbSummaryView { get; set; }

		[DataMember]
		public Boolean ShowTextSummaryView { get; set; }

		[DataMember]
		public Boolean ShowCellSummaryView { get; set; }

		[DataMember]
		public Boolean ShowCalendarSummaryView { get; set; }
		
		[DataMember]
		public Boolean CanUseCalendar { get; set; }
		
		[DataMember]
		public Boolean ShowTileView { get; set; }
		
		[DataMember]
		public Boolean CanAddMatrixView { get; set; }
		
		[DataMember]
		public Boolean CanAddRowSummaryView { get; set; }

		[DataMember]
		public Boolean CanAddBlurbSummaryView { get; set; }

		[DataMember]
		public Boolean CanAddTextSummaryView { get; set; }

		[DataMember]
		public Boolean CanAddCellSummaryView { get; set; }

		[DataMember]
		public Boolean CanAddCalendarSummaryView { get; set; }

		[DataMember]
		public Boolean CanAddTileView { get; set; }

		[DataMember]
		public Boolean CanAddChartView { get; set; }

		[DataMember]
		public Boolean CanUseTiles { get; set; }

		[DataMember]
		public Boolean CanAddDataSource { get; set; }

		[DataMember]
		public Boolean CanRemoveDataSource { get; set; }

		[DataMember]
		public Boolean ShowHierarchicalView { get; set; }

		[DataMember]
		public Boolean ShowColumnsView { get; set; }

		[DataMember]
		public Boolean AutoRefreshPreview { get; set; }
		#endregion View Properties
	}
	
	[DataContract]
	public class BaseReportViewReultData
	{
		/// <summary>
		/// ReportId
		/// </summary>
		[DataMember(Name = "reportContextId")]
		public String ReportContextId { get; set; }

		/// <summary>
		/// Current page requested.
		/// </summary>
		[DataMember(Name = "page")]
		public int PageIndex { get; set; }

		/// <summary>
		/// How many pages are there in total
		/// </summary>
		[DataMember(Name = "totalPages")]
		public int TotalPages { get; set; }

		/// <summary>
		/// How many rows in total?
		/// </summary>
		[DataMember(Name = "totalRowsCount")]
		public Int64 TotalRowsCount { get; set; }

		/// <summary>
		/// The count of the total pages is unknown because the count was not shown before the grid is rendered.
		/// </summary>
		[DataMember]
		public Boolean UnknownPageCount { get; set; }
		
		[DataMember]
		public Boolean IsLastPage { get; set; }
	}
	
	/// <summary>
	/// Used by the report viewer control to retrieve gridview.
	/// </summary>
	[DataContract]
	public class GridViewRowsData : BaseReportViewReultData
	{
		/// <summary>
		/// Contains all the rows for this page.
		/// </summary>
		[DataMember(Name = "rows")]
		public String[] JsonRows { get; set; }

		[DataMember(Name = "gridColumnColoring")]
		public ReportViewerCellColorInfo[] GridColumnColoring { get; set; }

		[DataMember(Name = "gridRowColoring")]
		public ReportViewerCellColorInfo[] GridRowColoring { get; set; }

        /// <summary>
        /// Null means no row is selected.
        /// </summary>
        [DataMember(Name = "selectedRowIndex")]
        public int? SelectedRowIndex { get; set; }

		[DataMember]
		public String TypeColumnName { get; set; }
    }
	
	/// <summary>
	/// Used by the report viewer control to retrieve gridview.
	/// </summary>
	[DataContract]
	public class GridViewResultData : GridViewRowsData
	{
		public GridViewResultData()
		{ }
		
		public GridViewResultData( ReportViewContext reportViewContext, GridViewRowsData gridViewData )
		{
			// With either argument null the result stays empty with default values instead of
			// failing.
			if (reportViewContext == null || gridViewData == null)
				return;

			this.JsonRows = gridViewData.JsonRows;
			this.GridColumnColoring = gridViewData.GridColumnColoring;
			this.GridRowColoring = gridViewData.GridRowColoring;
            this.ReportContextId = reportViewContext.ContextId;
			// The context holds a zero-based page index, while the client gets a one-based one;
			// index 0 is sent as page 1.
			this.PageIndex = reportViewContext.PageIndex + 1;
            this.SelectedRowIndex = gridViewData.SelectedRowIndex;
            // Aggregation data may be absent, in which case all three aggregation members stay
            // null.
            this.TotalAggregationData = reportViewContext.AggregationData?.TotalAggregation;
            this.AggregationData = reportViewContext.AggregationData?.GroupAggregations;
            this.AggregationSeries = reportViewContext.AggregationData?.Series;
            this.Records = reportViewContext.ReportViewResult.RowCount;
            this.TotalPages = reportViewContext.PageCount;
			this.TotalRowsCount = reportViewContext.DataViewRowCount;
			this.UnknownPageCount = reportViewContext.UnknownPageCount;
			this.IsLastPage = reportViewContext.IsLastPage;
			this.TypeColumnName = TranslationServiceHelper.GetMyTranslatedText("type");

			if (reportViewContext.Configuration != null)
			{
				// If the report definition has changed, set the ReloadGrid property to true
				if (reportViewContext.Configuration.HasReportDefinitionChanged)
				{
					ReloadGrid = reportViewContext.Configuration.HasReportDefinitionChanged;
					reportViewContext.Configuration.HasReportDefinitionChanged = false;
				}
			}

			// translated labels
			this.SearchLabel = TranslationServiceHelper.GetMyTranslatedText("Search");
			this.SortByLabel = TranslationServiceHelper.GetMyTranslatedText("Sort By");
			this.GroupByLabel = TranslationServiceHelper.GetMyTranslatedText("Group By");
			this.MultiSelectLabel = TranslationServiceHelper.GetMyTranslatedText("Multi-Select");
			this.ColumnsLabel = TranslationServiceHelper.GetMyTranslatedText("COLUMNS");
			this.RowsLabel = TranslationServiceHelper.GetMyTranslatedText("Rows");
			this.CloseLabel = TranslationServiceHelper.GetMyTranslatedText("CLOSE");
			this.ResetSettingsLabel = TranslationServiceHelper.GetMyTranslatedText("RESET SETTINGS");
			this.ApplyLabel = TranslationServiceHelper.GetMyTranslatedText("APPLY");
            this.WidthUnitLabel = TranslationServiceHelper.GetMyTranslatedText("Width Unit");
		}

        /// <summary>
        /// Never set in this constructor, so it is sent as 0.
        /// </summary>
        [DataMember(Name = "totals")]
        public int Total { get; set; }
        [DataMember(Name = "records")]
        public int Records { get; set; }
        [DataMember(Name = "aggData")]
        public AggregationGroupInfo[] AggregationData { get; set; }
        [DataMember(Name = "aggSeries")]
        public string[] AggregationSeries { get; set; }
        [DataMember(Name = "totalAggData")]
        public AggregationViewInfo[] TotalAggregationData { get; set; }
        
        [DataMember]
		public Boolean ReloadGrid { get; set; }

		#region Translated properties
		[DataMember]
		public String SearchLabel { get; set; }

		[DataMember]
		public String SortByLabel { get; set; }

		[DataMember]
		public String GroupByLabel { get; set; }

		[DataMember]
		public String MultiSelectLabel { get; set; }

		[DataMember]
		public String ColumnsLabel { get; set; }

		[DataMember]
		public String RowsLabel { get; set; }

		[DataMember]
		public String CloseLabel { get; set; }

		[DataMember]
		public String ApplyLabel { get; set; }

		[DataMember]
		public String ResetSettingsLabel { get; set; }
        
        [DataMember]
        public String WidthUnitLabel { get; set; }
        #endregion Translated properties
    }

    /// <summary>
    /// Used by the text views to retrieve the data for the report.
    /// </summary>
    [DataContract]
    public class TextViewResultData : BaseReportViewReultData
    {
        [DataMember]
        public int? RowsPerPage { get; set; }
        [DataMember]
        public bool UseMainGroupingInTextViews { get; set; }
        [DataMember]
        public string DefaultTextViewGroupName { get; set; }
        [DataMember]
        public ReportTextOutput[] TextOutput { get; set; }        
    }

	/// <summary>
	///  Used to set the back ground or fore ground color for a cell.
	/// </summary>
	[DataContract]
	public class ReportViewerCellColorInfo
	{
		[DataMember]
		public String RowID { get; set; }

		[DataMember]
		public String ColumnName { get; set; }

		[DataMember]
		public String BackGroundColor { get; set; }

		[DataMember]
		public String ForeGroundColor { get; set; }
		
		[DataMember]
		public String BackGroundSelectedColor { get; set; }

		[DataMember]
		public String ForeGroundSelectedColor { get; set; }		

		[DataMember]
		public String IconImageUrl { get; set; }

		[DataMember]
		public String ImageId { get; set; }
		
		[DataMember]
		public Boolean OverrideFont { get; set; }
		
		[DataMember]
		public String FontAttributes { get; set; }
		
		[DataMember]
		public String CssClassName { get; set; }
	}

	[DataContract]
	public class AggregationDataInfo
	{
		public AggregationDataInfo() { }

		/// <summary>
		/// Total and series lists come from the subcalc definitions, group values from a chart
		/// source built on the matrix output.
		/// </summary>
		public AggregationDataInfo(Design.Report.Matrix.Output aggData, List<SubCalcFieldDefinition> subCallField)
		{
			TotalAggregation = ReportHelper.GetTotalAggregations(aggData, subCallField).ToArray();
			Series = ReportHelper.GetSeriesList(subCallField).ToArray();
			ChartSource cs = new ChartSource(aggData);
			GroupAggregations = ReportHelper.GetGroupAggregation(cs.Data, subCallField);
		}
        [DataMember]
        public AggregationViewInfo[] TotalAggregation { get; set; }
        [DataMember]
        public string[] Series { get; set; }
        [DataMember]
        public AggregationGroupInfo[] GroupAggregations { get; set; }
	}

    [DataContract]
    public class AggregationGroupInfo
    {
        [DataMember]
        public string PathInfo { get; set; }
        [DataMember]
        public AggregationDataGroup[] AggregationDataGroup { get; set; }
    }

    [DataContract]
    public class AggregationDataGroup
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public AggregatedDataItemInfo[] AggregationDataItem { get; set; }
    }

	[DataContract]
	public class AggregatedDataItemInfo
	{
        public AggregatedDataItemInfo() { }

		public AggregatedDataItemInfo( AggregatedDataItem aggregatedDataItem )
		{
			this.Label = aggregatedDataItem.Label;
			this.Value = aggregatedDataItem.Value;
			this.Navigable = aggregatedDataItem.Navigable;
			this.Format = aggregatedDataItem.Format;
			this.Color = aggregatedDataItem.Color;
			this.UseCustomColor = aggregatedDataItem.UseCustomColor;
		}

		public AggregatedDataItemInfo(AggregatedDataItem aggregatedDataItem, System.Globalization.CultureInfo cultureInfo):this(aggregatedDataItem)
		{
			// A five-character format other than currency gets a 0 inserted before its closing
			// brace; for example "{0:N}" becomes "{0:N0}".
			if(!String.IsNullOrEmpty(Format) && Format.Length == 5 && Format != "{0:C}")
			{
				Format = Format.Insert(4, "0");
			}
			// Only numeric values are formatted with the given culture; a null or non-numeric
			// value gives an empty string.
			FormattedValue = Value != null && FormatUtilities.IsNumber( Value.GetType() ) ? String.Format( cultureInfo, Format, Value ) : String.Empty;
		}

        [DataMember]
		public String Label { get; private set; }
        [DataMember]
        public Object Value { get; private set; }
        [DataMember]
        public Boolean Navigable { get; private set; }
        [DataMember]
        public String Format { get; private set; }
		[DataMember]
		public DesignerColor Color { get; set; }
		[DataMember]
		public Boolean UseCustomColor { get; set; }
        [DataMember]
		public String FormattedValue { get; set; }
	}

	[DataContract]
	public class AggregationViewInfo
	{
        public AggregationViewInfo() { }

        public AggregationViewInfo( SubCalcFieldDefinition subTotal, AggregatedDataItem adi ):this(subTotal, adi, false)
        { }

		/// <summary>
		/// With useCount the value is shown as an item count, otherwise with the subtotal format or
		/// "{0:G}" when there is none.
		/// </summary>
		public AggregationViewInfo(SubCalcFieldDefinition subTotal, AggregatedDataItem adi, bool useCount)
		{
			if (subTotal != null)
			{
				this.Label = subTotal.OutputName;
			}
			if (adi != null)
			{
				if (useCount)
				{
					// A null value counts as 0.
					decimal count = Convert.ToDecimal(adi.Value ?? 0);
					// A count of zero or less leaves Value null, so nothing is shown.
					if (count > 0)
					{
						// this is matching what is done with the main summary row count and seems easier to deal with
						// checking PLURAL on client, which requires finding resource, pulling out the format for the sentence
						// having to use String.Format and/or String.Replace, and even with extra formatting, etc
						this.Value = (count == 1 ? String.Format("{0:F0} item", count) : String.Format("{0:F0} items", count));
					}
				}
				else {
					// Formatted with the current thread culture, unlike the constructor below,
					// which uses the root user's culture.
					this.Value = String.Format(subTotal?.Format ?? "{0:G}", adi.Value);
				}
			}
		}

		public AggregationViewInfo( SubCalcFieldDefinition subTotal, object value )
		{
			// Without a subtotal definition both label and value stay null.
			if( subTotal != null )
			{
				var userCultureInfo = UserContextHolder.GetRootUserContext().GetUserCulture();

				this.Label = subTotal.OutputName;
				this.Value = String.Format( userCultureInfo, subTotal.Format ?? "{0:G}", value );
			}
		}

        [DataMember]
        public String Label { get; private set; }
        [DataMember]
        public String Value { get; private set; }
	}

	/// <summary>
	/// Local platform event carrying only the context id and the name of the changed property.
	/// </summary>
	[DataContract]
	public sealed class ReportPropertyChanged : IPlatformEvent, ILocalPlatformEvent {
		[DataMember]
		public String ReportContextId { get; set; }

		[DataMember]
		public String PropertyName { get; set; }
	}

	/// <summary>
	/// Fires when the report preview data has changed, typically due to a filter or update of the report definition
	/// e.g. subtotal or calc field changed.
	/// This event is localized, and is fired back to the client.  The report definition and designer-only report data
	/// is provided with the viewer data.
	/// </summary>
	[DataContract]
	public sealed class ReportPreviewDataChanged : IPlatformEvent, ILocalPlatformEvent {
		[DataMember]
		public String ReportContextId { get; set; }

		[DataMember]
		public String RemoteContextId { get; set; }
	}

	/// <summary>
	/// Tells listeners of the given report context that an element was added.
	/// </summary>
	[DataContract]
	public class ReportElementAdded : IPlatformEvent, ILocalPlatformEvent {
		[DataMember]
		public String ReportContextId { get; set; }

		[DataMember]
		public ReportElementInfo ReportElementInfo { get; set; }
	}

    /// <summary>
    /// Fires when the report service settings have changed.
    /// This event is localized. It is the container for displaying report content.
    /// </summary>
    [DataContract]
	public class ReportServiceSettingsChanged : ILocalPlatformEvent, IPlatformEvent
	{
		[DataMember]
		public ReportDisplayData DisplayData { get; set; }
	}

    [DataContract]
    public sealed class ReportFieldAdded : IPlatformEvent, ILocalPlatformEvent
    {
        [DataMember]
        public String ReportContextId { get; set; }

        [DataMember]
        public String DataSource { get; set; }

        [DataMember]
        public String FieldName { get; set; }
        [DataMember]
        public String FieldTitle { get; set; }

        [DataMember]
        public String ObjectContextId { get; set; }

        [DataMember]
        public String ColumnContextId { get; set; }
    }

    [DataContract]
    public sealed class ReportFieldsAdded : IPlatformEvent, ILocalPlatformEvent
    {
        [DataMember]
        public String ReportContextId { get; set; }

        [DataMember]
        public ReportColumnInfo[] Columns { get; set; }
    }
	
	[DataContract]
    public sealed class ReportFieldRemoved : IPlatformEvent, ILocalPlatformEvent
	{
		[DataMember]
		public String ReportContextId { get; set; }
		
		[DataMember]
		public String DataSource { get; set; }
		
		[DataMember]
		public String FieldName { get; set; }
		
		[DataMember]
		public String FieldContextId { get; set; }
	}
}
