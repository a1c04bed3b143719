/*
 * Gathers everything one report run produces. This covers columns, grouping, runtime filters, raw
 * rows, charts, text and blurb blocks, cells, calendar entries and a hierarchical view, along with
 * the ReportDefinition itself. All of it is marked [WritableValue], either on a private field or
 * on the HierarchicalViewOutputData auto-property. Configuration storage therefore keeps the full
 * set. Only Columns, ReportGroups, GroupBy, Filters, AllData and Cells carry [DataMember]. A
 * DataContract serializer leaves out the report, the charts, the text, blurb and calendar data and
 * the hierarchical view. The properties only pass through to their fields and hand out the stored
 * arrays themselves.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Report.Service.Comunication;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    [DataContract]
    [Writable]
    public class ReportOutputData
    {
        [WritableValue]
        private ColumnData[] columns;
        [WritableValue]
        private ReportDefinition report;
        [WritableValue]
        private ReportGroup[] reportGroups;
        [WritableValue]
        private String[] groupBy;
        /// <summary>
        /// Stored under the name runtimeFilters but exposed as the Filters property.
        /// </summary>
        [WritableValue]
        private FilterData[] runtimeFilters;
        [WritableValue]
        private DynamicDataRow[] allData;
        [WritableValue]
        private ChartOutputData[] charts;
        [WritableValue] private TextOutputData[] textData;
        /// <summary>
        /// Uses the same element type as textData but is kept as a separate array, exposed as
        /// BlurbData.
        /// </summary>
        [WritableValue] private TextOutputData[] blurbData;
        [WritableValue] private ReportCells cells;
        [WritableValue] private CalendarOutputData[] calendar;

        [DataMember]
        public ColumnData[] Columns
        {
            get { return this.columns; }
            set { this.columns = value; }
        }

        /// <summary>
        /// Has no [DataMember], so the definition is lost when this object goes through
        /// data-contract serialization.
        /// </summary>
        public ReportDefinition Report
        {
            get
            {
                return this.report;
            }
            set
            {
                this.report = value;
            }
        }

        [DataMember]
        public ReportGroup[] ReportGroups
        {
            get
            {
                return this.reportGroups;
            }
            set
            {
                this.reportGroups = value;
            }
        }

        [DataMember]
        public String[] GroupBy
        {
            get
            {
                return this.groupBy;
            }
            set
            {
                this.groupBy = value;
            }
        }

        [DataMember]
        public FilterData[] Filters
        {
            get
            {
                return this.runtimeFilters;
            }
            set
            {
                this.runtimeFilters = value;
            }
        }

        [DataMember]
        public DynamicDataRow[] AllData
        {
            get
            {
                return this.allData;
            }
            set
            {
                this.allData = value;
            }
        }

        public ChartOutputData[] Charts
        {
            get
            {
                return this.charts;
            }
            set
            {
                this.charts = value;
            }
        }

        public TextOutputData[] TextData
        {
            get
            {
                return this.textData;
            }
            set
            {
                this.textData = value;
            }
        }

        public TextOutputData[] BlurbData
        {
            get
            {
                return this.blurbData;
            }
            set
            {
                this.blurbData = value;
            }
        }


        /// <summary>
        /// The [WritableValue] attribute sits on the property here, not on a field as for the other
        /// members.
        /// </summary>
        [WritableValue]
        public HierarchicalViewOutputData HierarchicalViewOutputData { get; set; }

        [DataMember]
        public ReportCells Cells
        {
            get { return this.cells; }
            set { this.cells = value; }
        }

        public CalendarOutputData[] Calendar
        {
            get { return this.calendar; }
            set { this.calendar = value; }
        }
    }
}
