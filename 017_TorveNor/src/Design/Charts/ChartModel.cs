/*
 * Data contracts carrying a rendered chart: its configuration, one ChartRenderData per series
 * holding its ChartDatum points, and personalization pairs. ChartDatum can also build a readable
 * title from a matrix intersection by walking its row and column parent chains.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Design.Page.Personalization;
using TorveNor.Design.Report.Matrix;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Charts {
	[DataContract]
	
	public class ChartModel : IPersonalizable {
        [DataMember]
		public ChartConfiguration Configuration { get; set; }
        [DataMember]
		public ChartRenderData[] CurrentData { get; set; }
		
        [DataMember]
        public DataPair[] Personalization { get; set; }
    }
    
    [DataContract]
    public class ChartRenderData {
        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public string Color { get; set; }
        [DataMember]
        public ChartDatum[] Value { get; set; }
    }

    [DataContract]
    public class ChartDatum {
        public ChartDatum() { }
        public ChartDatum(string label, decimal value, bool navigable) {
            this.Label = label;
            this.Value = value;
            this.Navigable = navigable;
        }
        [DataMember]
        public string Label { get; set; }
        [DataMember]
        public string DisplayLabel { get; set; }
        public string DisplayLabelOrLabel {
            get {
                // An empty DisplayLabel counts as missing, just like null.
                if (!String.IsNullOrEmpty(DisplayLabel))
                    return DisplayLabel;
                return Label;
            }
        }
        [DataMember]
        public decimal Value { get; set; }
        [DataMember]
        public bool Navigable { get; set; }
        [DataMember]
        public string ColorString { get; set; }
        [DataMember]
        public string IntersectionDataKey { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string RowName { get; set; }
        [DataMember]
        public string ColumnName { get; set; }

        /// <summary>
        /// Not a data member, so the default of -1 comes back after deserialization.
        /// </summary>
        public int SortIndex { get; set; } = -1;

        [DataMember]
        public decimal ColorOpacity { get; set; }

        /// <summary>
        /// Each axis name is prefixed with its ancestors' names, joined by " &gt; ". For example,
        /// column Q1 under Sales and row East give "Sales &gt; Q1 x East data". With a blank column
        /// only "East data" remains, and a null intersection gives an empty string.
        /// </summary>
        public static string GetTitleFromIntersection(IntersectionData intersection) {
            if (intersection == null) return "";
            string column = intersection.Column.Name;
            for (
                var curr = intersection.Column.Parent;
                curr != null;
                curr = curr.Parent
                )
            {
                column = curr.Name + " > " + column;
            }
            string row = intersection.Row.Name;
            for(
                var curr = intersection.Row.Parent;
                curr != null;
                curr = curr.Parent
                ) {
                row = curr.Name + " > " + row;
            }
            // The blank check runs on the joined path, so it applies only when every name in the
            // chain is blank.
            column = string.IsNullOrWhiteSpace(column) ? "" : column + " x ";
            row = string.IsNullOrWhiteSpace(row) ? "" : row;
            return column + row + " data";
        }
    }
}
