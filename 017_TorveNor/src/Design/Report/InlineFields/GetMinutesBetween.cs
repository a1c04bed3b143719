/*
 * Reports the configured time span in minutes; TimeSpanCalculator in the base class does all of
 * the row reading and arithmetic.
 */
using System.Runtime.Serialization;
using System.Data;

namespace TorveNor.Design.Report.InlineFields
{    
    [DataContract]
    public class GetMinutesBetween : AbstractTimeBetween
    {
        public override object Calc(DataRow row)
        {
            return TimeSpanCalculator(row,TimeMetric.Minutes);
        }
    }
}
