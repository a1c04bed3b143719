/*
 * Holds an extension that writes a DateTimeOffset as comma-separated parts with a zero-based
 * month, and a model that bundles chart data, grid data, range bounds and a display format.
 */
using System;
using System.Web;

namespace CpuChartGUI.Models
{
    public static class helpers
    {
        public static string ToJsDateTime(this DateTimeOffset datetime)
        {
            return string.Format("{0},{1},{2},{3},{4},{5}",
                datetime.Year, datetime.Month-1, datetime.Day, datetime.Hour, datetime.Minute, datetime.Second);
        }
    }

    public class ProcessorModel
    {
        public object CpuData { get; set; }
        public object GridData { get; set; }
        public string Min { get; set; }
        public string Max { get; set; }
        public string DisplayFormat { get; set; }
    }
}
