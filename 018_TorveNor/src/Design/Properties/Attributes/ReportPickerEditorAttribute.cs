/*
 * Picker over registered Report elements, titled "Pick Report". Subclasses that override the
 * property inherit it.
 */
using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace TorveNor.Design.Properties.Attributes
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class ReportPickerEditorAttribute : ElementRegistrationPickerEditor
	{
		public ReportPickerEditorAttribute()
            : base(ElementType.Report, "Pick Report")
		{
		}
    }
}
