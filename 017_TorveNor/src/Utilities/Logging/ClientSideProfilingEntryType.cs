/*
 * A data-contract enum for client profiling entries: start, end and error. Each member is marked
 * EnumMember so that WCF serializes it.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace TorveNor.Utilities.Logging
{
    [DataContract]
    public enum ClientSideProfilingEntryType
    {
        [EnumMember] Start,
        [EnumMember] End,
        [EnumMember] Error,
    }
}
