using System;
using System.Collections.Generic;
using TorveNor;
using TorveNor.Design.Report;
using TorveNor.Design.Report.SubcalcFields;
using Welnotec.Components.Page.Charts;
using Welnotec.Components.Page.ReportViewer;
using NorbeTix.UI.Controls;
using System.ComponentModel;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;


namespace Decisions.Models
{
	/// <summary>
	/// Gives the information of the Chart Part to be used while rendering
	/// </summary>
	public class ChartDisplayModel
	{
		/// <summary>
		/// Holds the id with hyphens stripped; stays null until a non-blank value is assigned.
		/// </summary>
		string componentId;

        public ChartDisplayModel()
		{
			// Every new model gets a fresh DOM element id, so two charts rendered on one page
			// never share an instance id unless a caller overwrites it.
			InstanceId = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId();
		}

        /// <summary>
		/// Gets or sets the id of the folder to which the chart belongs.
		/// </summary>
		public string FolderId { get; set; }

		/// <summary>
		/// Gets or sets the instance id i.e the instance id of the chart part on which it is being deployed.
		/// for eg:
		/// appPart.InstanceId is the instance id for app part and
		/// reportViewerPart.InstanceId is the instance id for report viewer part.
		/// </summary>
		public string InstanceId { get; set; }

		/// <summary>
		/// Gets and sets the component id of the chart.
		/// </summary>
		public string ComponentId
		{
			get
			{
				return this.componentId;
			}
			set
			{
				// Null, empty or whitespace values are ignored, so the previous id is kept rather
				// than cleared.
				if (!String.IsNullOrWhiteSpace(value))
				{
					// Hyphens are removed, presumably so the id can be embedded in element ids or
					// script names; for example "a1-b2-c3" becomes "a1b2c3".
					componentId = value.Replace("-", String.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the ChartInformation which is required for the <see cref="Welnotec.Components.Page.Charts.ChartPart">ChartPart</see> to render the Chart.
		/// </summary>
		public ChartInfo ChartInformation { get; set; }

		/// <summary>
		/// Throws if ChartInformation is null, so it must be set before this is read.
		/// </summary>
		public int GroupOverX
		{
			get
			{
				// Yields the group limit only when grouping into an "other" category is enabled; 0
				// means no limit, so with the flag off and a count of 10 the result is 0.
				return ChartInformation.PutAnyGroupOverXIntoOtherCategory ? ChartInformation.GroupsOverXCount : 0;
			}
		}

		/// <summary>
		/// Gets or Sets the Id of the Report.
		/// </summary>
		public string ReportId { get; set; }

		/// <summary>
		/// Gets or Sets the Report ContextId.
		/// </summary>
		public string ReportContextId { get; set; }

		/// <summary>
		/// Gets or Sets the height requested by the Designer.
		/// </summary>
		public double DesignerRequestedHeight { get; set; }

		/// <summary>
		/// Gets or sets the width requested by the Designer.
		/// </summary>
		public double DesignerRequestedWidth { get; set; }

		/// <summary>
		/// Gets or sets the subcalc fields to be used as series in this chart.
		/// </summary>
		public SubCalcFieldDefinition[] Series { get; set; }

		/// <summary>
		/// Gets or sets the height requested by the component for the outermost container.
		/// </summary>
		public double RequestedHeight { get; set; }

		/// <summary>
		/// Gets or sets the width requested by the component.
		/// </summary>
		public double RequestedWidth { get; set; }

		/// <summary>
		/// Gets or sets the Set of Fields available for this report for drilldown 
		/// </summary>
		public SubCalcFieldDefinition[] AvailableSeries { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the background is transparent.
		/// </summary>
		public bool IsTransparent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the dark theme should be used to when displaying the report.
		/// </summary>
		public bool HasDarkTheme { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether a shadow should be rendered around the container.
		/// </summary>
		public bool ShowShadow { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the borders are visible in the ChartPart.
		/// </summary>
		public bool IsBorderVisible
		{
			get
			{
				// The getter always returns true, whatever was assigned.
				return true;// All the required Borders should be visible even if it is embedded and title or collapse/expand are not shown.
			}
			set
			{
				// Assigning to the value parameter has no effect on any state, so writes to this
				// property are discarded.
				value = false;
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether the part is collapsed or not.
		/// </summary>
		public bool IsCollapsed { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the database will be regularly polled for the report.
		/// <para>
		/// If this property is set to true, report will be automatically refreshed within the specified auto refresh interval
		/// </para>
		/// </summary>
		public bool AutoRefresh { get; set; }

		/// <summary>
		/// Gets or sets the time interval that is used between automatic refreshes of the page.
		/// </summary>
		public TimeSpan AutoRefreshInterval { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the Min time frequency of auto-refresh should be configured.
		/// </summary>
		public bool ConfigureMinRefreshInterval { get; set; }

		/// <summary>
		/// Gets or Sets the Interval between two events
		/// </summary>
		public TimeSpan IntervalBetweenEvents { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to listen to events when the current folder id changes.
		/// </summary>
		public bool RefreshOnCurrentFolderChange { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to listen to events when the any folder changes.
		/// </summary>
		public bool RefreshOnAnyFolderChange { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to listen to events when contained entity changes.
		/// </summary>
		public bool RefreshOnContainedEntityChange { get; set; }

		/// <summary>
		/// Gets or sets the property to define the type of part we should render it as.
		/// </summary>
		public SilverPartType SilverPartType { get; set; }

		/// <summary>
		/// Gets or sets a value that specifies whether the part is closable or not.
		/// </summary>
		public bool IsSilverPartClosable { get; set; }

		/// <summary>
		/// Gets or sets a value that specifies whether the part is collapsable or not.
		/// </summary>
		public bool IsSilverPartCollapsable { get; set; }
        
		/// <summary>
		/// Gets or sets the text that should be displayed while ChartPart is busy.
		/// </summary>
		public string BusyIndicatorText { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the Busy indicator should be shown while data is loaded for the the table.
		/// </summary>
		public bool ShowBusyIndicator { get; set; }

		/// <summary>
		/// Gets or sets the data grid mode defining the display behavior of the data drilldown.
		/// </summary>
		public string DataDrillMode { get; set; }

		/// <summary>
		/// Gets or sets the Grouping Field to be used for Pie charts or X-Axis for Bar/Line Charts
		/// </summary>
		public List<string> GroupingField { get; set; }

		/// <summary>
		/// Gets or sets the property which should be used as the total property to be displayed in a PieChart donut
		/// </summary>
		public double? Total { get; set; }

		/// <summary>
		/// Gets or sets the 'Color' CSS property for the chart part.
		/// </summary>
		public string Color { get; set; }

		/// <summary>
		/// Gets or sets the CSS Class that should be used for the chart svg component.
		/// </summary>
		public string ChartCssClass { get; set; }

		/// <summary>
		/// Gets or sets the CSS Class that should be used for the Show data button.
		/// </summary>
		public string ShowDataButtonCssClass { get; set; }

		/// <summary>
		/// Gets or sets the CSS Class that should be used for the title of the section.
		/// </summary>
		public string TitleCssClass { get; set; }

		/// <summary>
		/// Gets or sets the flag indicating whether the Document is in design mode.
		/// </summary>
		public bool IsInDesignMode { get; set; }

		/// <summary>
		/// Gets or sets the ChartPart that contains the display data. THis contains the Color, etc.
		/// </summary>
		public ChartPart ChartPart { get; set; }

		/// <summary>
		/// Gets or Sets the flag to enable/disable the drilldown option
		/// </summary>
		public bool DisableDrillDown { get; set; }

		/// <summary>
		/// Property to hold the ReportInstanceId to which this Chart belongs
		/// </summary>
		public string ReportInstanceId { get; set; }


        /// <summary>
        /// Indicates whether the DrillDown title should be overriden.
        /// </summary>
        public bool OverrideDrillDownTitle { get; set; }

        /// <summary>
        /// When <see cref="OverrideDrillDownTitle"/> is true, this title is used in the DrillDown context section.
        /// </summary>
        public string DrillDownTitle { get; set; }

		/// <summary>
		/// Initializes the Chart Display Model with all the required settings.
		/// </summary>
		public static ChartDisplayModel GetChartDisplayModel<T>(TypedSilverlightComponentModel<T> chartPart)
			where T:ChartPart
		{
			// The new instance already carries a generated InstanceId from the constructor; this
			// method does not replace it.
			var chartDisplayModel = new ChartDisplayModel();
			// Keeps a reference to the whole part so views can read settings not copied below,
			// such as colours.
			chartDisplayModel.ChartPart = (ChartPart)chartPart.TypedComponent;
			// Goes through the ComponentId setter, so hyphens are stripped and a blank id leaves
			// the field null.
			chartDisplayModel.ComponentId = chartPart.TypedComponent.ComponentId;
			chartDisplayModel.FolderId = chartPart.FolderId;
			chartDisplayModel.ReportId = chartPart.TypedComponent.ReportId;
			chartDisplayModel.ChartInformation = chartPart.TypedComponent.ChartInfo;
			chartDisplayModel.Series = chartPart.TypedComponent.Series;
			// Only the designer height is copied; DesignerRequestedWidth keeps its default of 0.
			chartDisplayModel.DesignerRequestedHeight = chartPart.TypedComponent.DesignerRequestedHeight;
			chartDisplayModel.RequestedWidth = chartPart.TypedComponent.RequestedWidth;
			// The cast to SilverFormComponentBase picks that type's RequestedHeight, which may
			// differ from a member of the same name declared on the chart part itself.
			chartDisplayModel.RequestedHeight = ((NorbeTix.UI.Forms.SilverFormComponentBase)chartPart.TypedComponent).RequestedHeight;
			chartDisplayModel.AvailableSeries = chartPart.TypedComponent.AvailableSeries;
			// The part stores these flags as nullable; an unset value becomes false here.
			chartDisplayModel.IsTransparent = chartPart.TypedComponent.IsTransparent.GetValueOrDefault();
			chartDisplayModel.ShowShadow = chartPart.TypedComponent.ShowShadow.GetValueOrDefault();
			chartDisplayModel.HasDarkTheme = chartPart.TypedComponent.HasDarkTheme.GetValueOrDefault();
			chartDisplayModel.IsCollapsed = chartPart.TypedComponent.IsCollapsed;
			chartDisplayModel.AutoRefresh = chartPart.TypedComponent.AutoRefresh;
			chartDisplayModel.AutoRefreshInterval = chartPart.TypedComponent.AutoRefreshInterval;
			chartDisplayModel.SilverPartType = chartPart.TypedComponent.SilverPartType;
			chartDisplayModel.BusyIndicatorText = chartPart.TypedComponent.BusyIndicatorText;
			chartDisplayModel.ShowBusyIndicator = chartPart.TypedComponent.ShowBusyIndicator;
			chartDisplayModel.DataDrillMode = ReportHeaderModel.GetReportDisplayMode(chartPart.TypedComponent.DataDrillView);
			// The text colour is fixed and does not come from the part.
			chartDisplayModel.Color = "#3D3D3D";
			chartDisplayModel.ChartCssClass = chartPart.TypedComponent.ChartCssClass;
			chartDisplayModel.TitleCssClass = chartPart.TypedComponent.TitleCssClass;
			chartDisplayModel.ShowDataButtonCssClass = chartPart.TypedComponent.ShowDataButtonCssClass;
			chartDisplayModel.IsInDesignMode = chartPart.IsInDesignMode;
			chartDisplayModel.RefreshOnAnyFolderChange = chartPart.TypedComponent.RefreshOnAnyFolderChange;
			chartDisplayModel.RefreshOnContainedEntityChange = chartPart.TypedComponent.RefreshOnContainedEntityChange;
			chartDisplayModel.RefreshOnCurrentFolderChange = chartPart.TypedComponent.RefreshOnCurrentFolderChange;
			chartDisplayModel.ConfigureMinRefreshInterval = chartPart.TypedComponent.ConfigureMinRefreshInterval;
			// Total, GroupingField, DisableDrillDown, ReportInstanceId, ReportContextId and the
			// drill-down title settings are not filled in here and keep their defaults unless the
			// caller sets them.
			chartDisplayModel.IntervalBetweenEvents = chartPart.TypedComponent.IntervalBetweenEvents;
			return chartDisplayModel;
		}
	}
}
