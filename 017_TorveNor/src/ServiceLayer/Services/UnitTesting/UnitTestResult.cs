/*
 * Holds the outcome of one unit test run as a data contract. Every property carries DataMember, so
 * each is serialized, including the test and target names and ids, exception details, timing, flow
 * flag, last run time and state.
 */
using TorveNor.Design.Flow.Service.Debugging;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.UnitTesting
{
    [DataContract]
    public class UnitTestResult
    {

        [DataMember]
        public TestResult ResultType { get; set; }

        [DataMember]
        public string UnitTestName { get; set; }

        [DataMember]
        public string UnitTestId { get; set; }

        [DataMember]
        public string TargetName { get; set; }

        [DataMember]
        public string TargetId { get; set; }

        [DataMember]
        public string ExceptionDetails { get; set; }

        [DataMember]
        public int ExecutionTime { get; set; }

        [DataMember]
        public bool IsFlow { get; set; }

        [DataMember]
        public DateTime LastExecutedOn { get; set; }

        [DataMember]
        public string State { get; set; }
    }
}
