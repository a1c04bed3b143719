/*
 * Defines the hint types for the report designer on top of the shared hint base. The KnownType
 * list on the abstract class lets the data contract serializer handle each listed subclass
 * wherever the base type is declared, so a new subclass needs its own entry. Two subclasses also
 * carry the ID of the filter or data source they point at.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints.Report
{
    [DataContract]
    [KnownType(typeof(AddColumnHintData))]
    [KnownType(typeof(AddViewHintData))]
    [KnownType(typeof(ColumnHeaderHintData))]
    [KnownType(typeof(DataFilterHintData))]
    [KnownType(typeof(DataSourceHintData))]
    public abstract class AbstractReportDesignerHintData : AbstractHintData
    {

    }

    [DataContract]
    public class AddColumnHintData : AbstractReportDesignerHintData
    {

    }

    [DataContract]
    public class AddViewHintData : AbstractReportDesignerHintData
    {

    }

    [DataContract]
    public class ColumnHeaderHintData : AbstractReportDesignerHintData
    {

    }

    [DataContract]
    public class DataFilterHintData : AbstractReportDesignerHintData
    {
        [DataMember]
        public string DataFilterID { get; set; }
    }

    [DataContract]
    public class DataSourceHintData : AbstractReportDesignerHintData
    {
        [DataMember]
        public string DataSourceID { get; set; }
    }
}
