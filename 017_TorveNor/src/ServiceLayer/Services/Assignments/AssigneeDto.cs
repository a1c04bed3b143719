/*
 * Carries one assignee across a serialization boundary. Every property is a DataMember: Id,
 * primary and secondary text, an AssigneeType, extra DataPair entries and a State value, with no
 * logic.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [DataContract]
    public class AssigneeDto
    {
        [DataMember]
        public String Id { get; set; }

        [DataMember]
        public String PrimaryText { get; set; }

        [DataMember]
        public String SecondaryText { get; set; }

        [DataMember]
        public AssigneeType Type { get; set; }

        [DataMember]
        public DataPair[] AdditionalData { get; set; }

        [DataMember]
        public State State { get; set; }
    }
}
