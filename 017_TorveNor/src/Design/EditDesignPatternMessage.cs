/*
 * Wraps a design pattern id in a serializable client event and sends it as EditDesignPattern to
 * the account and client event session of the root user context.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design
{
    [DataContract]
    public class EditDesignPatternMessage : IPlatformEvent, ILocalPlatformEvent
    {
        /// <summary>
        /// The id is the only constructor argument, and it is stored as given.
        /// </summary>
        public EditDesignPatternMessage(string designPatternId)
        {
            this.DesignPatternId = designPatternId;
        }

        [DataMember]
        public string DesignPatternId { get; set; }

        public static void SendMe(string designPatternId)
        {
            ClientEventsService.SendEvent(
                UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                UserContextHolder.GetRootUserContext().ClientEventSessionId,
                "EditDesignPattern",
                new EditDesignPatternMessage(designPatternId));
        }
    }
}
