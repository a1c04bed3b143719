/*
 * Data-contract fault carrying a message and a numeric error code.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Utilities
{
    [DataContract]
    public class FrameworkFault
    {
        [DataMember]
        public String Message { get; set; }
        [DataMember]
        public int ErrorCode { get; set; }
    }
}
