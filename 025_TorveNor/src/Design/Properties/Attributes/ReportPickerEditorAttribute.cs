/*
 * Picker over report element registrations, titled "Pick Report". It is allowed once per property
 * and is inherited by overriding properties.
 */
using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// UI for picking a report name
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ReportPickerEditorAttribute : ElementRegistrationPickerEditor
    {
        public ReportPickerEditorAttribute() : base(ElementType.Report, "Pick Report")
        {
        }
    }
}
