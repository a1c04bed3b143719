/*
 * Passes a row's date through only when it is later than a configurable threshold. It returns
 * DBNull for earlier or equal dates, for non-date values and for an unset column.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.InlineFields;

[DataContract]
public class HideOldDates : SingleDateInlineField
{
    /// <summary>
    /// The default threshold is 1 January 1800; it can be edited through Constant.
    /// </summary>
    [WritableValue] private DateTime olderThan = new DateTime(1800, 1, 1);

    public override object Calc(DataRow row)
    {
        if (string.IsNullOrEmpty(DateField)) return DBNull.Value;
        var dataField = row[DateField];
        // The comparison is strict, so a date equal to the threshold is hidden as well.
        if (dataField != null && typeof(DateTime).IsAssignableFrom(dataField.GetType()))
            if (((DateTime)dataField) > olderThan)
                return dataField;
            else
                return DBNull.Value;
        return DBNull.Value;
    }

    [DataMember]
    [PropertyClassification(1, "Hide Dates Older Than", new[] { " Data" })]
    public DateTime Constant
    {
        get => olderThan;
        set
        {
            olderThan = value;
            OnPropertyChanged("Constant");
        }
    }

    public override Type DataType => typeof(DateTime);
}
