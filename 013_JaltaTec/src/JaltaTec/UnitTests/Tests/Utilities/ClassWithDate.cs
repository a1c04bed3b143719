/*
 * Two shapes, each with one string and one DateTime member; the second repeats them with
 * DataContract and DataMember attributes, so DataContractSerializer includes both members.
 */
using System;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class ClassWithDate
    {
        public string NonDate { get; set; }
        public DateTime DateValue { get; set; }

    }
    [System.Runtime.Serialization.DataContract]
    public class ClassWithDateDataMember
    {
        [System.Runtime.Serialization.DataMember]
        public string NonDate { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime DateValue { get; set; }
    }
}
