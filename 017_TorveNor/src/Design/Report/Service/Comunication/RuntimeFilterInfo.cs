/*
 * Data contract for one runtime filter: a name and a value, plus an optional column name. The
 * parameterless constructor leaves all three properties null until they are set.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Service.Comunication;

[DataContract]
public class RuntimeFilterInfo
{
    public RuntimeFilterInfo()
    {
    }

    public RuntimeFilterInfo(string name, string value)
    {
        this.Name = name;
        this.Value = value;
    }

    public RuntimeFilterInfo(string name, string value, string columnName) : this(name, value)
    {
        ColumnName = columnName;
    }

    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public string Value { get; set; }

    [DataMember]
    public string ColumnName { get; set; }
}
