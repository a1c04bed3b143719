/*
 * Holds the settings a chart request carries: report, folder and context ids, chart type, drill
 * level, series and colour options. GetSeries derives the series names from whichever source is
 * filled first.
 */
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.Report;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Decisions.Models
{
    public class ChartArrayModel
    {
        public string OldContextId { get; set; }
        public ChartType ChartType { get; set; }
        public bool UseMatrixAssource { get; set; }
        public bool IsFromRowDimension { get; set; }
        public int CurrentDrillLevel { get; set; }
        public string OutputName { get; set; }
        public List<string> ChartSeries { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public List<string> SeriesInfo { get; set; }
        public string SeriesName { get; set; }
        public List<string> GroupingField { get; set; }
        public string AvailabelSeriesName { get; set; }
        public SubCalcFieldDefinition[] FieldsDefinition { get; set; }
        public bool UseUserDefinedColors { get; set; }
        public DataPair[] UserDefinedColors { get; set; }
        public string ReportContextId { get; set; }    
        
        public bool IsInDesignMode { get; set; }
        /// <summary>
        /// Precedence is FieldsDefinition, then SeriesInfo, then AvailabelSeriesName split on "|~|"
        /// with empty entries dropped, so "Sales|~||~|Cost" gives [Sales, Cost]. A non-null but
        /// empty FieldsDefinition returns an empty array without trying the others. Null comes back
        /// only when all three are unset or blank.
        /// </summary>
        public string[] GetSeries()
        {
            if (FieldsDefinition != null)
            {
                return FieldsDefinition.Select(s => s.OutputName).ToArray();
            }           
            if (SeriesInfo != null)
            {
                return SeriesInfo.ToArray();
            }
            if (!String.IsNullOrWhiteSpace(AvailabelSeriesName))
            {
                return AvailabelSeriesName.Split(new[]{ "|~|"}, StringSplitOptions.RemoveEmptyEntries);                     
            }    
            return null;
        } 
    }
}
