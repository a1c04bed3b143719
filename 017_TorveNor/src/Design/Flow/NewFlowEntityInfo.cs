/*
 * Serializable description of a newly added flow entity: its entity type and id, plus step display
 * data and connection data, each a plain settable property.
 */
using System.Runtime.Serialization;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public sealed class NewFlowEntityInfo
    {
        [DataMember]
        public NewFlowEntityType EntityType
        {
            get;
            set;
        }

        [DataMember]
        public string EntityId
        {
            get;
            set;
        }

        [DataMember]
        public StepDisplayData StepDisplayData
        {
            get;
            set;
        }

        [DataMember]
        public StepConnectionData ConnectionData
        {
            get;
            set;
        }
    }
}
