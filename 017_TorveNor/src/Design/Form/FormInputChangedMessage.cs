/*
 * Client event raised when a form's inputs change, carrying the prompt display data built from the
 * form surface. It can merge with other events of its own type, so only the latest display data
 * needs to survive.
 */
using TorveNor.ComponentData;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.Design.Form
{
    [DataContract]
    public class FormInputChangedMessage : IPlatformEvent, IMergeableEvent, ILocalPlatformEvent
    {
        public FormInputChangedMessage()
        {

        }
        public FormInputChangedMessage(FormSurface formSurface)
        {
            InputDisplayData = new DesignerPromptDisplayData(formSurface);
        }

        [DataMember]
        public DesignerPromptDisplayData InputDisplayData { get; set; }

        /// <summary>
        /// Only messages of this same type can absorb this one.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev)
        {
            return ev is FormInputChangedMessage;
        }

        public void MergeInto(IMergeableEvent ev)
        {
            // Merging overwrites the target's display data with this event's data.
            if (ev is FormInputChangedMessage message)
            {
                message.InputDisplayData = InputDisplayData;
            }
        }
    }
}
