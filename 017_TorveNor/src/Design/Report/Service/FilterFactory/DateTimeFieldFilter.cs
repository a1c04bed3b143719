/*
 * Defines two date-time field filters, one over DateTime and one over nullable DateTime. Each only
 * fixes the value type for the shared date-time base and passes the field and match type through
 * unchanged.
 */
using System;
using System.Xml.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class DateTimeFieldFilter : BaseDateTimeFieldFilter<DateTime>
    {
        public DateTimeFieldFilter()
        {
        }

        public DateTimeFieldFilter(ReportFieldData field, DateTimeMatchType oper) : base(field, oper)
        {
        }
    }

    public class NullableDateTimeFieldFilter : BaseDateTimeFieldFilter<DateTime?>
    {
        public NullableDateTimeFieldFilter()
        {

        }

        public NullableDateTimeFieldFilter(ReportFieldData field, DateTimeMatchType oper) : base(field, oper) 
        { 
        }
    }
}
