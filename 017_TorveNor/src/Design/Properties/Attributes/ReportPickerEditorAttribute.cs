/*
 * Element picker attribute restricted to report elements and titled "Pick Report". It can be used
 * once per property and is inherited by overriding properties.
 */
using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace TorveNor.Design.Properties.Attributes
{
    [AttributeUsage(System.AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ReportPickerEditorAttribute : ElementRegistrationPickerEditor
    {
        public ReportPickerEditorAttribute()
            : base(ElementType.Report, "Pick Report")
        {
        }
    }
}
