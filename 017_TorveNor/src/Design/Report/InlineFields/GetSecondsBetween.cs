/*
 * Reports the configured time span in seconds; TimeSpanCalculator in the base class does all of
 * the row reading and arithmetic.
 */
using System.Runtime.Serialization;
using System.Data;

namespace TorveNor.Design.Report.InlineFields
{ 
    [DataContract]
    public class GetSecondsBetween : AbstractTimeBetween
    {
        public override object Calc(DataRow row)
        {
            return TimeSpanCalculator(row, TimeMetric.Seconds);
        }
    }
}
