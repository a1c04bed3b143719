/*
 * Report picker that narrows the choices through ReportWithMatrixElementTypeFilter. It otherwise
 * keeps the parent's report element type and title.
 */
using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// UI for picking a report name
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ReportWithMatrixPickerEditorAttribute : ReportPickerEditorAttribute
    {
        /// <summary>
        /// Replaces the inherited filter list instead of adding to it.
        /// </summary>
        protected override string[] FilterNames
            => new[] { typeof(ReportWithMatrixElementTypeFilter).FullName };
    }
}
