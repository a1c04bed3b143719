/*
 * Gantt chart step built on BaseChartStep, with a title and a bar margin that are stored and shown
 * under "Chart Setup". GetAdditionalData appends these settings to the base renderer data, and
 * InputData appends one GanttChartInfo input named "Gantt Data" to the base inputs. GanttChartInfo
 * carries the X-axis date range, the labels and an array of GanttChartData rows. The info and each
 * row report their own validation issues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class GanttChartStep : BaseChartStep
    {
        /// <summary>
        /// Category names used in the property grid attributes below.
        /// </summary>
        const string CHART_SETUP = "Chart Setup";
        const string CHART_DATA_NAME = "Gantt Data";

        [WritableValue]
        private string title;

        [WritableValue]
        private int barOuterMargin = 10;

        [PropertyClassification(new string[] { CHART_SETUP }, "Title", 1 )]
        public string Title
        {
            get { return title; }
            set
            {
                // No equality check here, so every assignment raises Title, even when the value is
                // the same.
                title = value;
                OnPropertyChanged("Title");
            }
        }

        [PropertyClassification(new string[] { CHART_SETUP }, "Bar Outer Margin", 2)]
        public int BarOuterMargin
        {
            get { return barOuterMargin; }
            set
            {
                barOuterMargin = value;
                OnPropertyChanged("BarOuterMargin");
            }
        }

        public override DataPair[] GetAdditionalData()
        {
            // Base pairs come first, followed by these four. ShowLabel and ShowValue are always
            // sent as true for Gantt charts, since this step has no settings for them.
            return base.GetAdditionalData().Concat(new DataPair[]{
                    new DataPair("Title",Title),
                    new DataPair("BarOuterMargin", BarOuterMargin),
                    new DataPair("ShowLabel", true),
                    new DataPair("ShowValue", true)
                }).ToArray();
        }

        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> baseDesc = base.InputData.ToList();
                // The Gantt data input always comes after every input the base step declares.
                return baseDesc.Concat(new DataDescription[]{
                    new DataDescription(typeof(GanttChartInfo), CHART_DATA_NAME, false)
                }).ToArray();
            }
        }
    }

    /// <summary>
    /// Holds the X-axis settings and the rows of a Gantt chart, and is supplied as the step's
    /// "Gantt Data" input.
    /// </summary>
    [DataContract]
    public class GanttChartInfo : IValidationSource
    {
        const string CHART_OPTIONS = "Settings";
        const string X_AXIS_LABEL = "X-Axis";


        [DataMember]
        [PropertyClassification(new string[] { CHART_OPTIONS, X_AXIS_LABEL }, "Start Date", 0)]
        [DateEditor]
        public DateTime StartDate
        {
            get;
            set;
        }

        [DataMember]
        [PropertyClassification(new string[] { CHART_OPTIONS, X_AXIS_LABEL }, "End Date", 1)]
        [DateEditor()]
        public DateTime EndDate
        {
            get;
            set;
        }

        [DataMember]
        [PropertyClassification(new string[] { CHART_OPTIONS, X_AXIS_LABEL }, "Labels", 2)]
        public string[] Labels
        {
            get;
            set;
        }

        /// <summary>
        /// Hidden from the property editor but still part of the data contract.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public int TotalDuration
        {
            get;
            set;
        }

        [DataMember()]
        [PropertyClassification(new string[] { CHART_OPTIONS }, "Chart Data", 2)]
        public GanttChartData[] Data
        {
            get;
            set;
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // Equal start and end dates also fail, because the check is >=. The issue is attached
            // to EndDate.
            if (StartDate >= EndDate)
            {
                issues.Add(new ValidationIssue(EndDate, "End date must be greater than start date."));
            }

            return issues.ToArray();
        }

        public override string ToString()
        {
            // Fixed text, so every info object has the same label wherever it is listed.
            return "Chart Info";
        }
    }
    
    /// <summary>
    /// One bar of the Gantt chart, edited through the Chart Data array of GanttChartInfo.
    /// </summary>
    public class GanttChartData : IValidationSource
    {
        [DataMember]
        [PropertyClassification("Name", 0)]
        public string Name
        {
            get;
            set;
        }

        [DataMember]
        [PropertyClassification("Order", 1)]
        public int Order
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a bar may have no completion value at all, which is different from 0.
        /// </summary>
        [DataMember]
        [PropertyClassification("Complete Percentage", 2)]
        public int? CompletePercentage
        {
            get;
            set;
        }

        [DataMember]
        [DateEditor()]
        [PropertyClassification("Start Date", 3)]
        public DateTime StartDate
        {
            get;
            set;
        }

        [DataMember]
        [DateEditor()]
        [PropertyClassification("End Date", 4)]
        public DateTime EndDate
        {
            get;
            set;
        }

        [DataMember]
        [PropertyClassification("Color", 5)]
        public DesignerColor Color
        {
            get;
            set;
        }

        [DataMember]
        [PropertyClassification("Background Color", 6)]
        public DesignerColor BackgroundColor
        {
            get;
            set;
        }
        
        /// <summary>
        /// StartValue and Duration are hidden from the editor but still carried as data members.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public int StartValue
        {
            get;
            set;
        }

        [DataMember]
        [PropertyHidden]
        public int Duration
        {
            get;
            set;
        }
        
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Only null or empty names fail; a name made only of spaces passes.
            if (string.IsNullOrEmpty(Name))
            {
                issues.Add(new ValidationIssue(Name, "Name must be specified"));
            }

            // The two checks are independent, so an unnamed bar with reversed dates yields two
            // issues.
            if (StartDate >= EndDate)
            {
                issues.Add(new ValidationIssue(EndDate, "End date must be greater than start date."));
            }

            return issues.ToArray();
        }
        
        public override string ToString()
        {
            // A null name gives an empty string, so lists never show null.
            return this.Name ?? "";
        }
    }
}
