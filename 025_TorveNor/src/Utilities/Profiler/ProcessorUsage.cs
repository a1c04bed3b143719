using System.Runtime.Serialization;
using System;

namespace TorveNor.Utilities.Profiler
{
    /// <summary>
    /// this is a class to keep track of cpu usages and is stored in the process manager
    /// </summary>
    [DataContract]
    public class ProcessorUsage
    {
        [DataMember]
        public DateTime When { get; set; }

        [DataMember]
        public Double Value { get; set; }

        public ProcessorUsage()
        {

        }

    }
}
