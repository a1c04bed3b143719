/*
 * Report picker that keeps the base element type and title. It replaces the filter list with a
 * single report-with-matrix filter.
 */
using System;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace TorveNor.Design.Properties.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ReportWithMatrixPickerEditorAttribute : ReportPickerEditorAttribute
    {
        protected override string[] FilterNames
        {
            get
            {
                // Only this filter's full type name is returned; any filters from the base class
                // are not included.
                return new string[] { typeof(ReportWithMatrixElementTypeFilter).FullName };
            }
        }
    }
}
