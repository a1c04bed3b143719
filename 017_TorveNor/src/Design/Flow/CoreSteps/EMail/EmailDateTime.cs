/*
 * Email timestamp kept three ways, as local time, zone offset and UTC, each set independently with
 * no consistency check between them.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.EMail
{
    [Writable]
    public class EmailDateTime
    {
        [WritableValue]
        public DateTime LocalTime { get; set; }
        [WritableValue]
        public TimeSpan TimeZone { get; set; }
        [WritableValue]
        public DateTime UniversalTime { get; set; }
    }
}
