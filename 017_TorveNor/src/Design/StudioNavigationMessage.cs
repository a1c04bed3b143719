/*
 * Wraps an element id, its element type and an optional sample id in a serializable client event.
 * SendMe sends it as StudioNavigationEvent to the account and client event session of the root
 * user context.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design
{
    [DataContract]
    public class StudioNavigationMessage : IPlatformEvent, ILocalPlatformEvent
    {
        public StudioNavigationMessage() { }
        /// <summary>
        /// sampleId defaults to null, so navigation without a sample leaves SampleId unset.
        /// </summary>
        public StudioNavigationMessage(string elementId, ElementType elementType, string sampleId = null)
        {
            this.ElementId = elementId;
            this.ElementType = elementType;
            this.SampleId = sampleId;
        }

        [DataMember]
        public string ElementId { get; set; }

        [DataMember]
        public ElementType ElementType { get; set; }

        /// <summary>
        /// SampleId stays null unless a sample id is passed to the constructor or set later.
        /// </summary>
        [DataMember]
        public string SampleId { get; set; }

        public static void SendMe(string elementId, ElementType elementType, string sampleId = null)
        {
            // GetRootUserContext is called twice, once for the account id and once for the session
            // id.
            ClientEventsService.SendEvent(
                UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                UserContextHolder.GetRootUserContext().ClientEventSessionId,
                "StudioNavigationEvent",
                new StudioNavigationMessage(elementId, elementType, sampleId));
        }
    }
}
