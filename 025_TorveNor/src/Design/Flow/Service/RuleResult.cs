using TorveNor.Utilities.Data;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// One piece of result data for a rule step, as shown in the monitor.
    /// </summary>
    [DataContract]
    public class RuleResult
    {
        [DataMember]
        public int Index { get; set; } // Index of item within list of rules, if store is in list

        [DataMember]
        public string Name { get; set; } // Name of result data; null if no name

        [DataMember]
        public string DataType { get; set; }

        [DataMember]
        public string Value { get; set; }

        [DataMember]
        public string MappingText { get; set; }

        [DataMember]
        public string MappingType { get; set; }

        [DataMember]
        public bool IsList { get; set; }
    }
}
