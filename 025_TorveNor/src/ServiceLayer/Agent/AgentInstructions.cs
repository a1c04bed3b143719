/*
 * Carries one unit of agent work as a data contract: inputs as name/value pairs in Data, outputs
 * in ResultData, a State string taken from the STATE_ constants, and an optional deadline,
 * priority and handler type. Only members marked DataMember are serialized, and AddData lets code
 * in this assembly append inputs one pair at a time.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using System.Data.SqlClient;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Agent
{
    /// <summary>
    /// Represents a step that the server wants the agent to handle.  Instructions are sent to the agent which
    /// are then turned into instances of this type for processing.
    /// </summary>
    [DataContract]
    public class AgentInstructions : IPlatformEvent
    {
        private string id;
        private DateTime? mustBeCompletedBy;
        private int priority;
        private string agentInstructionHandlerType;
        private string clientIdPostedResult;

        [DataMember]
        public DataPair[] Data { get; set; }
        [DataMember]
        public DataPair[] ResultData { get; set; }

        [DataMember]
        public string Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// Short name of the work asked for, such as "Database ExecuteNonQuery".
        /// </summary>
        [DataMember]
        public string EntityName { get; set; }

        /// <summary>
        /// One of the STATE_ values below.
        /// </summary>
        [DataMember]
        public string State { get; set; }

        /// <summary>
        /// Nullable, so it stays null until a deadline is assigned.
        /// </summary>
        [DataMember]
        public DateTime? MustBeCompletedBy
        {
            get { return this.mustBeCompletedBy; }
            set { this.mustBeCompletedBy = value; }
        }

        [DataMember]
        public int Priority
        {
            get { return this.priority; }
            set { this.priority = value; }
        }

        /// <summary>
        /// The serialized member name comes from the property, not the private field behind it, so
        /// renaming this property or the one below changes what is exchanged.
        /// </summary>
        [DataMember]
        public string ClientIdSentResult
        {
            get { return this.clientIdPostedResult; }
            set { this.clientIdPostedResult = value; }
        }

        [DataMember]
        public string AgentInstructionHanlderType
        {
            get { return this.agentInstructionHandlerType; }
            set { this.agentInstructionHandlerType = value; }
        }

        /// <summary>
        /// Copies the current array into a list, adds the pair and builds a new array, so every
        /// call allocates and a null Data counts as empty. Names are not checked, so adding a name
        /// that already exists keeps both pairs; starting from null, two calls give lengths 1 and
        /// then 2.
        /// </summary>
        internal void AddData(string name, object value)
        {
            this.Data = new List<DataPair>(this.Data ?? new DataPair[0])
            {
                new DataPair(name, value)
            }.ToArray();
        }

        /// <summary>
        /// State holds these text values exactly as written, so changing one changes what is
        /// serialized.
        /// </summary>
        public const string STATE_COMPLETE = "Complete";
        public const string STATE_FAILED = "Failed";
        public const string STATE_QUEUED = "Queued";
        public const string STATE_FORWARDED = "Forwarded";
        public const string STATE_SENT_TO_AGENT = "Sent to Agent";
    }
}
