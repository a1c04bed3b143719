/*
 * Builds a display model for a chart part and turns it into a ChartConfiguration.
 * GetChartDisplayModel copies settings from a typed component wrapper into a new model and maps
 * nullable style flags to false. GetConfiguration then reads that model, mostly its
 * ChartInformation, into the configuration, and adds bullet or win/loss fields when
 * ChartInformation is one of those subtypes. GroupOverX and GetConfiguration both dereference
 * ChartInformation, so it must be set first. The ComponentId setter keeps two forms of the id: a
 * hyphen-free one used by the configuration, and the raw one in ChartId.
 */
using RalroRel.Overrides;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Models;
using TorveNor.Design.Charts;
using TorveNor.Design.Report;
using TorveNor.Design.Report.SubcalcFields;
using System;
using System.Collections.Generic;
using NorbeTix.UI.Forms;
using Welnotec.Components.Page.Charts;
using NorbeTix.UI.Controls;

namespace Decisions.Models
{
	/// <summary>
	/// And model shared between Incite and chart part
	/// </summary>
	public class ChartDisplayModel
	{
		/// <summary>
		/// Each new model takes its InstanceId from the helper's generated DOM element id before
		/// any other property is filled.
		/// </summary>
		public ChartDisplayModel()
		{
			this.InstanceId = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId();
		}

		public string FolderId { get; set; }

		/// <summary>
		/// Similar function to DrillDownId except without the validation of DrillDownId
		/// </summary>
		public string InstanceId { get; set; }

		public string ConfigurationStorageId { get; set; }

		/// <summary>
		/// Backing field for ComponentId; it holds the id with every hyphen removed.
		/// </summary>
		private string componentId;

		public string ComponentId
		{
			get
			{
				return componentId;
			}
			set
			{
				// Null, empty or whitespace values are ignored, so ComponentId and ChartId keep
				// their earlier values. Otherwise ComponentId gets the hyphen-free form and
				// ChartId the raw value: "ab-12-cd" gives ComponentId "ab12cd" and ChartId
				// "ab-12-cd".
				if (!string.IsNullOrWhiteSpace(value))
				{
					this.componentId = value.Replace("-", string.Empty);
					this.ChartId = value;
				}
			}
		}

		public string ChartId { get; set; }

		public ChartInfo ChartInformation { get; set; }

		/// <summary>
		/// Number of groups to combine into "Other"
		/// </summary>
		public int GroupOverX
		{
			get
			{
				// ChartInformation must be non-null here. With the Other option off the result is
				// 0, whatever GroupsOverXCount holds; with it on and a count of 5, the result is
				// 5.
				if (!this.ChartInformation.PutAnyGroupOverXIntoOtherCategory)
				{
					return 0;
				}

				return this.ChartInformation.GroupsOverXCount;
			}
		}

		/// <summary>
		/// Used only in incite
		/// </summary>
		public string ReportId { get; set; }

		/// <summary>
		/// Used only in incite
		/// </summary>
		public string ReportContextId { get; set; }

		public double DesignerRequestedHeight { get; set; }

		public double DesignerRequestedWidth { get; set; }

		public SubCalcFieldDefinition[] Series { get; set; }

		public double RequestedHeight { get; set; }

		public double RequestedWidth { get; set; }

		public SubCalcFieldDefinition[] AvailableSeries { get; set; }

		public bool IsTransparent { get; set; }

		public bool HasDarkTheme { get; set; }

		public bool ShowShadow { get; set; }

		public bool IsBorderVisible
		{
			get { return true; }
			set { value=false; }
		}

		public bool IsCollapsed { get; set; }

		public bool AutoRefresh { get; set; }

		public TimeSpan AutoRefreshInterval { get; set; }

		public bool ConfigureMinRefreshInterval { get; set; }

		public TimeSpan IntervalBetweenEvents { get; set; }

		public bool RefreshOnCurrentFolderChange { get; set; }

		public bool RefreshOnAnyFolderChange { get; set; }

		public bool RefreshOnContainedEntityChange { get; set; }

		public SilverPartType SilverPartType { get; set; }

		public bool IsSilverPartClosable { get; set; }

		public bool IsSilverPartCollapsable { get; set; }

		public string BusyIndicatorText { get; set; }

		public bool ShowBusyIndicator { get; set; }

		public string DataDrillMode { get; set; }

		public List<string> GroupingField { get; set; }

		public double? Total { get; set; }

		public string Color { get; set; }

		public string ChartCssClass { get; set; }

		public string ShowDataButtonCssClass { get; set; }

		public string TitleCssClass { get; set; }

		public bool IsInDesignMode { get; set; }

		public ChartPart ChartPart { get; set; }

		public bool DisableDrillDown { get; set; }

		public string ReportInstanceId { get; set; }

		public bool OverrideDrillDownTitle { get; set; }

		public string DrillDownTitle { get; set; }

		public bool OverrideDrillDownReportTitle { get; set; }

		public string DrillDownReportTitle { get; set; }

		public string DesignerSessionId { get; set; }

		public string[] DefaultColors { get; set; }

		/// <summary>
		/// Called from the CS to generate a model.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="chartPart"></param>
		/// <returns></returns>
		public static ChartDisplayModel GetChartDisplayModel<T>(TypedSilverlightComponentModel<T> chartPart) where T : ChartPart
		{
			// Every value except the storage id, folder id, design mode flag and designer session
			// comes from chartPart.TypedComponent, so that component must be non-null.
			ChartDisplayModel model = new ChartDisplayModel();
			model.ChartPart = chartPart.TypedComponent;
			// Assigning through the ComponentId setter also fills ChartId; a blank component id
			// leaves both null on this fresh model.
			model.ComponentId = chartPart.TypedComponent.ComponentId;
			// The storage id falls back in order: the wrapper's ConfigurationStorageId, then its
			// FormId, then the component's ReportId. Only null triggers a fallback, so an empty
			// string is kept.
			model.ConfigurationStorageId = chartPart.ConfigurationStorageId ?? chartPart.FormId ?? chartPart.TypedComponent.ReportId;
			model.FolderId = chartPart.FolderId;
			model.ReportId = chartPart.TypedComponent.ReportId;
			model.ChartInformation = chartPart.TypedComponent.ChartInfo;
			model.Series = chartPart.TypedComponent.Series;
			model.DesignerRequestedHeight = chartPart.TypedComponent.DesignerRequestedHeight;
			model.RequestedWidth = chartPart.TypedComponent.RequestedWidth;
			model.RequestedHeight = chartPart.TypedComponent.RequestedHeight;
			model.AvailableSeries = chartPart.TypedComponent.AvailableSeries;
			// The component's nullable style flags map null to false.
			model.IsTransparent = chartPart.TypedComponent.IsTransparent ?? false;
			model.ShowShadow = chartPart.TypedComponent.ShowShadow ?? false;
			model.HasDarkTheme = chartPart.TypedComponent.HasDarkTheme ?? false;
			model.IsCollapsed = chartPart.TypedComponent.IsCollapsed;
			model.AutoRefresh = chartPart.TypedComponent.AutoRefresh;
			// The interval is copied as a TimeSpan; GetConfiguration converts it to milliseconds
			// only when AutoRefresh is on.
			model.AutoRefreshInterval = chartPart.TypedComponent.AutoRefreshInterval;
			model.SilverPartType = chartPart.TypedComponent.SilverPartType;
			model.BusyIndicatorText = chartPart.TypedComponent.BusyIndicatorText;
			model.ShowBusyIndicator = chartPart.TypedComponent.ShowBusyIndicator;
			// DataDrillView is turned into a display-mode string by ReportHeaderModel, and
			// GetConfiguration passes that string on unchanged.
			model.DataDrillMode = ReportHeaderModel.GetReportDisplayMode(chartPart.TypedComponent.DataDrillView);
			// Color is always set to this fixed value and is not read from the component.
			model.Color = "#3D3D3D";
			model.ChartCssClass = chartPart.TypedComponent.ChartCssClass;
			model.TitleCssClass = chartPart.TypedComponent.TitleCssClass;
			model.ShowDataButtonCssClass = chartPart.TypedComponent.ShowDataButtonCssClass;
			model.IsInDesignMode = chartPart.IsInDesignMode;
			
			model.RefreshOnAnyFolderChange = chartPart.TypedComponent.RefreshOnAnyFolderChange;
			model.RefreshOnContainedEntityChange = chartPart.TypedComponent.RefreshOnContainedEntityChange;
			model.RefreshOnCurrentFolderChange = chartPart.TypedComponent.RefreshOnCurrentFolderChange;
			model.ConfigureMinRefreshInterval = chartPart.TypedComponent.ConfigureMinRefreshInterval;
			model.IntervalBetweenEvents = chartPart.TypedComponent.IntervalBetweenEvents;
			
			model.OverrideDrillDownTitle = chartPart.TypedComponent.OverrideDrillDownTitle;
			model.DrillDownTitle= chartPart.TypedComponent.DrillDownTitle;
			model.OverrideDrillDownReportTitle = chartPart.TypedComponent.OverrideDrillDownReportTitle;
			model.DrillDownReportTitle = chartPart.TypedComponent.DrillDownReportTitle;

			model.DesignerSessionId = chartPart.DesignerSessionId;

			model.SetDefaultChartColors();

			// ReportContextId, ReportInstanceId and DisableDrillDown are not filled here. They
			// reach GetConfiguration as null or false unless the caller sets them first.
			return model;
		}

		/// <summary>
		/// Maps a model to a ChartConfiguration in one pass. The model and its ChartInformation
		/// must both be non-null, or the initializer throws NullReferenceException.
		/// </summary>
		public static ChartConfiguration GetConfiguration(ChartDisplayModel model)
		{
			// Several fields are derived rather than copied. A null TakeFirstCount becomes 0 and a
			// null title becomes empty. GroupsOverXCount and ShortenLabelsAt are 0 when their
			// option is off; ShortenLongLabels on with MaxLabelLength 20 gives 20. Shortening
			// labels forces ShowTooltip on. The header text is empty when ShowTitle is off.
			// RefreshTime is in milliseconds only with AutoRefresh on, so a 30-second interval
			// gives 30000. ChartId and ComponentId both receive the hyphen-free ComponentId, and
			// PageId is always empty.
			ChartConfiguration chartConfiguration = new ChartConfiguration
			{
				ChartInfo = model.ChartInformation,
				ReportId = model.ReportId,
				FolderId = model.FolderId,
				UseMatrixAsSource = model.ChartInformation.UseMatrixAsSource,
				ChartType = model.ChartInformation.ChartType,
				DisplayStacked = model.ChartInformation.DisplayStacked,
				ElementsHaveBorder = model.ChartInformation.ElementsHaveBorder,
				ElementBorderColor = model.ChartInformation.ElementsBorderColor,
				ChartId = model.ComponentId,
				PageId = "",
				ComponentId = model.ComponentId,
				ReportContextId = model.ReportContextId,
				Sorting = model.ChartInformation.Sorting,
				TakeFirstCount = model.ChartInformation.TakeFirstCount ?? default(int),
				FieldsDefinition = model.ChartInformation.FieldsDefinition,
				UseUserDefinedColors = model.ChartInformation.UseUserDefinedColors,
				BaseColors = model.ChartInformation.BaseColors,
				ColorsForLabels = ChartConfiguration.FromDefinedColors(model.ChartInformation.UserDefinedColors),
				ChartTitle = model.ChartInformation.Title ?? string.Empty,
				PutAnyGroupOverXIntoOtherCategory = model.ChartInformation.PutAnyGroupOverXIntoOtherCategory,
				GroupsOverXCount =
					(model.ChartInformation.PutAnyGroupOverXIntoOtherCategory
						? model.ChartInformation.GroupsOverXCount
						: 0),
				ShortenLabelsAt = (model.ChartInformation.ShortenLongLabels
					? model.ChartInformation.MaxLabelLength
					: 0),
				DataDrillMode = model.DataDrillMode,
				ShowTooltip = (model.ChartInformation.ShowTooltip || model.ChartInformation.ShortenLongLabels),
				TooltipType = model.ChartInformation.TooltipType,
				ChartHeader = new ChartHeaderConfig
				{
					text = model.ChartInformation.ShowTitle ? model.ChartInformation.Title : string.Empty,
					visible = model.ChartInformation.ShowTitle,
					textStyle = new ChartTextStyle
					{
						FontSize = 13,
						FontWeight = "bolder",
					}
				},
				PieLabelPosition = model.ChartInformation.PieLabelPosition,
				AxisLabels = new AxisLabels(),
				YAxisOptions = new AxisOptions(model.ChartInformation),
				PieIsDonut = model.ChartInformation.PieIsDonut,
				AllowDataBrowsing = model.ChartInformation.AllowDataBrowsing,
				IsInDesignMode = model.IsInDesignMode,
				IsAutoRefresh = model.AutoRefresh,
				RefreshTime = model.AutoRefresh ? model.AutoRefreshInterval.TotalMilliseconds : 0,
				IsConfigureMinRefreshInterval = model.ConfigureMinRefreshInterval,
				IsEventAutoRefresh = false,
				IntervalBetweenEvents = model.ConfigureMinRefreshInterval ? model.IntervalBetweenEvents.TotalMilliseconds : 0.0,
				RefreshOnCurrentFolderChange = model.RefreshOnCurrentFolderChange,
				RefreshOnAnyFolderChange = model.RefreshOnAnyFolderChange,
				RefreshOnContainedEntityChange = model.RefreshOnContainedEntityChange
				,
				DisableDrillDown = model.DisableDrillDown,
				ReportInstanceId = model.ReportInstanceId,
				OverrideDrillDownTitle = model.OverrideDrillDownTitle,
				DrillDownTitle = model.DrillDownTitle,

				DefaultColors = model.DefaultColors,
				ChartLabelType = model.ChartInformation.ChartLabelType,
				ChartLegendPosition = model.ChartInformation.ChartLegendPosition,
				ChartLegendType = model.ChartInformation.ChartLegendType,
				RotateLabels = model.ChartInformation.RotateLabels,
				RotateLabelsAngle = model.ChartInformation.RotateLabelsAngle,
				LabelNumberFormat = model.ChartInformation.LabelNumberFormat,
				TooltipNumberFormat = model.ChartInformation.TooltipNumberFormat,
				MinimumPointSize = model.ChartInformation.MinimumPointSize,
				MaximumPointSize = model.ChartInformation.MaximumPointSize,
				ShowElementLabels = model.ChartInformation.ShowElementLabels,
				SpecifyStepValue = model.ChartInformation.SpecifyStepValue,
				StepValue = model.ChartInformation.StepValue,
				MixedBarProps = new MixedBarProps(model.ChartInformation),
				ValuesAxisLegend = model.ChartInformation.ValuesAxisLegend,
				EntriesAxisLegend = model.ChartInformation.EntriesAxisLegend,
			};

			BulletsChartInfo bullets;
			WinLooseChartInfo winLose;
			// Adds subtype settings by the runtime type of ChartInformation. Any other chart info
			// type matches no case, and the configuration keeps only the shared fields.
			switch (model.ChartInformation)
			{
				// Bullet charts also carry the target, ok and good values, the minimum and
				// maximum, layout, title position and the range, measure and marker colours.
				case BulletsChartInfo info:
					bullets = info;
					chartConfiguration.TargetValue = bullets.TargetValue;
					chartConfiguration.OkValue = bullets.OkValue;
					chartConfiguration.GoodValue = bullets.GoodValue;
					chartConfiguration.BulletMinimum = bullets.Minimum;
					chartConfiguration.BulletMaximum = bullets.Maximum;
					chartConfiguration.BulletLayout = bullets.BulletLayout;
					chartConfiguration.BulletTitlePosition = bullets.BulletTitlePosition;

					chartConfiguration.RangeColors = bullets.RangeColors;
					chartConfiguration.MeasureColors = bullets.MeasureColors;
					chartConfiguration.MarkerColors = bullets.MarkerColors;
					break;
				// Win/loss charts add the threshold value and the win and loss labels.
				case WinLooseChartInfo info:
					winLose = info;
					chartConfiguration.Threshold = winLose.ThresholdValue;
					chartConfiguration.WinLabel = winLose.WinLabel;
					chartConfiguration.LossLabel = winLose.LossLabel;
					break;
			}

			return chartConfiguration;
		}

		public void SetDefaultChartColors()
		{
		}
	}
}
