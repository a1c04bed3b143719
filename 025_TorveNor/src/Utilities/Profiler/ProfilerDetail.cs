/*
 * Holds one serializable profiling message with its kind and occurrence count; Count starts at 1
 * because an instance is made on a message's first occurrence.
 */
using System.Runtime.Serialization;
using System.Collections.Concurrent;

namespace TorveNor.Utilities.Profiler
{
    [DataContract]
    public class ProfilerDetail
    {
        public ProfilerDetail(ProfilerDetailType detailType, string message)
        {
            this.DetailType = detailType;
            this.Message = message;
            this.Count = 1;
        }

        [DataMember]
        public ProfilerDetailType DetailType { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public int Count { get; set; }
    }
}
