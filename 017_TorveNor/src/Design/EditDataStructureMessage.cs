/*
 * Wraps a data type full name and an entity type name in a serializable client event. SendMe
 * builds one and sends it as EditDataStructureEvent to the account and client event session of the
 * root user context.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design
{
    [DataContract]
    public class EditDataStructureMessage : IPlatformEvent, ILocalPlatformEvent
    {
        public EditDataStructureMessage() { }
        public EditDataStructureMessage(string dataTypeFullName, string entityTypeName)
        {
            this.DataTypeFullName = dataTypeFullName;
            this.EntityTypeName = entityTypeName;
        }

        [DataMember]
        public string DataTypeFullName { get; set; }

        [DataMember]
        public string EntityTypeName { get; set; }

        public static void SendMe(string dataTypeFullName, string entityTypeName)
        {
            // The account id and session id both come from the root user context, not from the
            // caller.
            ClientEventsService.SendEvent(
                UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                UserContextHolder.GetRootUserContext().ClientEventSessionId,
                "EditDataStructureEvent",
                new EditDataStructureMessage(dataTypeFullName, entityTypeName));
        }
    }
}
