/*
 * Supplies the data for the chart source picker: an assembly-qualified editor type name, plus
 * picker settings chosen by the data source mode. GetEditorData reads the ChartPart's current
 * source mode. It limits picking to element registrations that pass a report filter for that mode,
 * allows creating or picking, and passes the mode along.
 */
namespace Welnotec.Components.Page.Charts
{
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.ServiceLayer.Services.SearchFilters;
    using System;
    using System.Collections.Generic;

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ChartSourcePickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// The editor type is given as an assembly-qualified name, so renaming or moving that type
        /// needs this string changed too.
        /// </summary>
        public ChartSourcePickerEditorAttribute()
            : base("Welnotec.Components.Page.Charts.ChartSourcePickerEditor,Welnotec.Components.Page, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "ChartSourcePickerEditor")
        {
        }

        /// <summary>
        /// The target must be a ChartPart whose ChartSource is not null. The mode comes from
        /// ChartSource.Mode, not ChartPart.Mode.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var editorData = new Dictionary<string, object>();
            var part = (ChartPart)target;
            var mode = part.ChartSource.Mode;
            string[] filterNames;
            switch (mode)
            {
                case ChartDataSourceMode.SqlReport:
                    filterNames = new[] { typeof(ReportWithSubTotalsOrGroupingFilter).FullName };
                    break;
                // Any mode other than SqlReport falls through to the matrix filter.
                default:
                case ChartDataSourceMode.Matrix:
                    filterNames = new[] { typeof(ReportWithMatrixElementTypeFilter).FullName };
                    break;
            }

            editorData["Settings"] = new EntityPickerSettings
            {
                Types = new TorveNor.ServiceLayer.Services.Folder.EntityTypeInfo[]{ new TorveNor.ServiceLayer.Services.Folder.EntityTypeInfo{ EntityTypeName = typeof(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration).FullName } },
                FilterNames = filterNames,
                Actions = PickerActions.Create | PickerActions.Pick
            };

            editorData["SourceMode"] = mode;
            return editorData;
        }
    }
}
