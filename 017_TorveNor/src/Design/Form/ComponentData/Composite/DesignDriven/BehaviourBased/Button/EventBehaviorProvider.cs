/*
 * Declares a button behavior that has no settings of its own and reports a single trigger type,
 * Event, through ProvidedEvents.
 */
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button
{
    [ClientOptionProvider]
    public class EventBehaviorProvider : BaseBehaviorProvider, IControlEventsProvider
    {
        public const string NAME = "Event";

        public FormTriggerType[] ProvidedEvents
        {
            get
            {
                // Builds a new array on every read.
                return new FormTriggerType[] { FormTriggerType.Event };
            }
        }
    }
}
