/*
 * Data contracts for a Gantt chart's settings. GanttChartInfo holds the X-axis date range, the
 * labels and an array of GanttChartData rows, and each row holds its own name, order, completion,
 * dates and colors. Both classes report problems through IValidationSource and check only their
 * own fields, so the rows are validated separately from the chart info. PropertyClassification
 * places the visible fields into editor categories and an order. PropertyHidden fields stay in the
 * contract but are not shown.
 */
using NorbeTix.UI.Utilities;
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Annotations
{
	[DataContract]
	public class GanttChartInfo : IValidationSource
	{
		/// <summary>
		/// These two names combine into the category path Settings &gt; X-Axis for the date and
		/// label properties.
		/// </summary>
		const string CHART_OPTIONS = "Settings";
		const string X_AXIS_LABEL = "X-Axis";

		[DateEditor]
		[PropertyClassification(new string[] { CHART_OPTIONS, X_AXIS_LABEL }, "Start Date", 0)]
		[DataMember]
		public DateTime StartDate { get; set; }

		[DateEditor]
		[PropertyClassification(new string[] { CHART_OPTIONS, X_AXIS_LABEL }, "End Date", 1)]
		[DataMember]
		public DateTime EndDate { get; set; }

		[PropertyClassification(new string[] { CHART_OPTIONS, X_AXIS_LABEL }, "Labels", 2)]
		[DataMember]
		public string[] Labels { get; set; }

		[PropertyHidden]
		[DataMember]
		public int TotalDuration { get; set; }

		[PropertyClassification(new string[] { CHART_OPTIONS }, "Chart Data", 2)]
		[DataMember]
		public GanttChartData[] Data { get; set; }

		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> retVal = new List<ValidationIssue>();

			// Equal dates fail too, because the range must be strictly increasing. The issue is
			// attached to EndDate.
			if (StartDate >= EndDate)
			{
				retVal.Add(new ValidationIssue(EndDate, "End date must be greater than start date."));
			}

			return retVal.ToArray();
		}

		public override string ToString()
		{
			return "Chart Info";
		}
	}

	public class GanttChartData : IValidationSource
	{
		[PropertyClassification("Name", 0)]
		[DataMember]
		public String Name { get; set; }

		[PropertyClassification("Order", 1)]
		[DataMember]
		public int Order { get; set; }

		[PropertyClassification("Complete Percentage", 2)]
		[DataMember]
		public Int32? CompletePercentage { get; set; }

		[DateEditor]
		[PropertyClassification("Start Date", 3)]
		[DataMember]
		public DateTime StartDate { get; set; }

		[DateEditor]
		[PropertyClassification("End Date", 4)]
		[DataMember]
		public DateTime EndDate { get; set; }

		[PropertyClassification("Color", 5)]
		[DataMember]
		public DesignerColor Color { get; set; }

		[PropertyClassification("Background Color", 6)]
		[DataMember]
		public DesignerColor BackgroundColor { get; set; }

		[PropertyHidden]
		[DataMember]
		public int StartValue { get; set; }

		[PropertyHidden]
		[DataMember]
		public int Duration { get; set; }

		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> retVal = new List<ValidationIssue>();

			// A null or empty name yields an issue. The date rule is checked on its own, so one
			// row can report both issues.
			if (String.IsNullOrEmpty(Name))
			{
				retVal.Add(new ValidationIssue(Name, "Name must be specified"));
			}
			if (StartDate >= EndDate)
			{
				retVal.Add(new ValidationIssue(EndDate, "End date must be greater than start date."));
			}

			return retVal.ToArray();
		}

		public override string ToString()
		{
			// Falls back to an empty string, so a row without a name never shows as null.
			return Name ?? "";
		}
	}
}
