using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Caching;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.Profiler
{
    /// <summary>
    /// One processor-load sample, serialized through its data contract members.
    /// </summary>
    [DataContract]
    public class ProcessorUsage
    {
        /// <summary>
        /// Date and time raw data was collected.
        /// </summary>
        [DataMember]

        public DateTime When
        {
            get;
            set;
        }
        /// <summary>
        /// Raw processor usage collected.
        /// </summary>
        [DataMember]
        public double Value
        {
            get;
            set;
        }
    }
}
