/*
 * Describes one field available to a report, copied from a ReportFieldDataInfo, and takes part in
 * object comparison with FieldName as its descriptor.
 */
using System.Runtime.Serialization;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportFieldInfo : IObjectComparisonDescriptor
    {
        public ReportFieldInfo()
        {

        }
        public ReportFieldInfo(ReportFieldDataInfo field)
        {
            this.FieldName = field.Name;
            this.DisplayName = field.DefaultDisplayName;
            // The field's data type is wrapped in a new QuameVex rather than stored directly.
            this.DecisionsType = new QuameVex(field.DataType);
            this.FieldCategory = field.FieldCategory;
            this.DataSource = field.DataSourceName;
            
        }
        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string FieldCategory { get; set; }
        [DataMember]
        public QuameVex DecisionsType { get; set; }
        /// <summary>
        /// Not set from ReportFieldDataInfo; it stays false until a caller marks the field.
        /// </summary>
        [DataMember]
        public bool IsUsed { get; set; }

        /// <summary>
        /// Marked to be skipped in object comparison, unlike the other fields.
        /// </summary>
        [SkipInComparison]
        [DataMember]
        public string DataSource { get; set; }


        public string Descriptor
        {
            get { return this.FieldName; }
        }
    }
}
