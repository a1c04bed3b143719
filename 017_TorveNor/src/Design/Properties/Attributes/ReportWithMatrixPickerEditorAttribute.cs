/*
 * Narrows the report picker by replacing the filter list with the single
 * ReportWithMatrixElementTypeFilter, named by its full type name. The base report type and title
 * stay as they are.
 */
using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace TorveNor.Design.Properties.Attributes
{
    [AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ReportWithMatrixPickerEditorAttribute : ReportPickerEditorAttribute
    {

        protected override string[] FilterNames
        {
            get
            {
                return new string[] { 
                    typeof(ReportWithMatrixElementTypeFilter).FullName
                };
            }
        }
       
    }
}
