/*
 * Serializable platform event, also marked local, that carries the id of a changed step; the
 * parameterless constructor leaves StepId null.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow
{
    [DataContract]
    public class StepChangedEvent : IPlatformEvent, ILocalPlatformEvent
    {
        public StepChangedEvent()
        {
        }

        public StepChangedEvent(string stepId)
        {
            StepId = stepId;
        }

        [DataMember]
        public string StepId { get; set; }
    }
}
