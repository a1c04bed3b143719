using System;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.Logging
{
    /// <summary>
    /// The KnownType attributes let a DataContractSerializer handle the abstract base type and
    /// still read both derived entries.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ClientSideLogEntry))]
    [KnownType(typeof(ClientSideProfilingEntry))]
    public abstract class ClientSideMonitoringEntry
    {
        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        [DataMember]
        public DateTime Timestamp { get; set; }
        
        /// <summary>
        /// Gets or sets a string representation of the <see cref="Exception"/> instance upon logging.
        /// </summary>
        [DataMember]
        public string Exception { get; set; }
        
        /// <summary>
        /// Gets or sets the category name used by the caller to categorize the log entry.
        /// </summary>
        [DataMember]
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets an additional information from the caller.
        /// </summary>
        [DataMember]
        public string Details { get; set; }                                          
    }

    /// <summary>
    /// A log record; Severity and Message are serialized together with the base members.
    /// </summary>
    [DataContract]
    public class ClientSideLogEntry : ClientSideMonitoringEntry
    {
        /// <summary>
        /// Gets or sets the severity of log event.
        /// </summary>
        [DataMember]
        public LogSeverity Severity { get; set; }
        
        /// <summary>
        /// Gets or sets the log message.
        /// </summary>
        [DataMember]
        public string Message { get; set; }        
    }

    /// <summary>
    /// A profiling record for one method call; MethodCallId relates the entries of the same call.
    /// </summary>
    [DataContract]
    public class ClientSideProfilingEntry : ClientSideMonitoringEntry
    {
        /// <summary>
        /// Gets or sets the identifier of the profiled method call.
        /// </summary>
        [DataMember]
        public string MethodCallId { get; set; }

        /// <summary>
        /// Gets or sets the profiling entry type.
        /// </summary>
        [DataMember]
        public ClientSideProfilingEntryType Action { get; set; }
        
        /// <summary>
        /// Gets or sets the duration of method call.
        /// </summary>
        [DataMember]
        public long Duration { get; set; }      
    }
}
