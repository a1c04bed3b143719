/*
 * Report filter that keeps only the rows whose instance_id equals the filter's FolderId. It is
 * offered only for reports whose first filter entry is a custom data source with an instance_id
 * field, such as the per-instance statistics source.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Data;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    [Writable]
    [AutoRegisterReportElement("Hosting Current Instance Filter", new[] { "Hosting" })]
    public class HostingInstanceFilter : AbstractCustomFilter, IFolderAwareFilter
    {
        public override bool Applies(ReportDefinition definition)
        {
            ReportFieldData[] validFields = definition.GetAvailableFields(true);
            
            //Super hacky way to check the type whose available data would give this filter the instance id as a field
            if (definition.Filters != null && definition.Filters.Length > 0 && definition.Filters[0] is AbstractCustomDataSource)
            {
                // Only the presence of a field named exactly instance_id matters, and the name
                // match is case-sensitive.
                if (validFields.Where(field => field.Name == "instance_id").FirstOrDefault() is ReportFieldData instanceCategoryIDField)
                {
                    return true;
                }
            }

            return false;
        }
        
        public override bool IncludeRow(DataRow row)
        {
            // Compares as text. A DBNull value converts to an empty string, so it matches only an
            // empty FolderId, and a null FolderId matches no row.
            if( Convert.ToString(row["instance_id"]) == FolderId)
            {
                return true;
            }

            return false;

        }

        [PropertyHidden()]        
        public string FolderId { get; set; }

        public override string ToString()
        {
            return "Current Instance Folder Filter";
        }
    }
}
