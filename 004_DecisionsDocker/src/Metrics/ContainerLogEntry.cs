/*
 * Defines a container log record that can be stored through the ORM and serialized as a data
 * contract. Each new entry takes a fresh GUID string as its primary key and the current time when
 * constructed. The static builders only pick the entry kind and pass the text through to the
 * three-argument constructor.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace Decisions.Docker.Metrics
{
    [ORMEntity]
    [DataContract, Writable]
    public sealed class ContainerLogEntry : BaseORMEntity
    {
        [DataMember, WritableValue, ORMField]
        public string ContainerId { get; set; }
        [DataMember, WritableValue, ORMField]
        public string ContainerName { get; set; }
        
        
        /// <summary>
        /// The default runs once per instance, so entries made by either constructor get a distinct
        /// key unless a loaded value replaces it.
        /// </summary>
        [DataMember, WritableValue, ORMPrimaryKeyField]
        public string EntryId { get; set; } = Guid.NewGuid().ToString();
        
        [DataMember, WritableValue, ORMField]
        public DateTime EntryTime { get; set; } = DateUtilities.FastNow();
        
        [DataMember, WritableValue, ORMField]
        public ContainerLogEntryType EntryType { get; set; }
        
        [DataMember, WritableValue, ORMField]
        public string Message { get; set; }
        
        [DataMember, WritableValue, ORMField]
        public string Details { get; set; }

        /// <summary>
        /// Leaves EntryType at its default, Message, and the text fields null.
        /// </summary>
        public ContainerLogEntry() { }
        
        public ContainerLogEntry(ContainerLogEntryType type, string message, string details = null)
        {
            EntryType = type;
            Message = message;
            Details = details;
        }
        
        public static ContainerLogEntry BuildMessage(string message, string details = null)
        {
            return new ContainerLogEntry(ContainerLogEntryType.Message, message, details);
        }
        
        public static ContainerLogEntry BuildError(string error, string details = null)
        {
            return new ContainerLogEntry(ContainerLogEntryType.Error, error, details);
        }
        
        /// <summary>
        /// The flow id goes into Message, since the entry has no separate flow field.
        /// </summary>
        public static ContainerLogEntry BuildFlowStart(string flowId, string details = null)
        {
            return new ContainerLogEntry(ContainerLogEntryType.FlowStart, flowId, details);
        }

        public static ContainerLogEntry BuildFlowEnd(string flowId, string details = null)
        {
            return new ContainerLogEntry(ContainerLogEntryType.FlowEnd, flowId, details);
        }

    }
    
    /// <summary>
    /// Message is the first member, so it is the default kind of a new entry when no type is set.
    /// </summary>
    public enum ContainerLogEntryType
    {
        Message,
        Error,
        FlowStart,
        FlowEnd,
        ContainerStart,
        ContainerStop,
    }
}
