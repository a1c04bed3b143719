/*
 * Holds the designer setting for a button behavior that runs a chosen flow. FlowId stores the id
 * picked in an element picker that is limited to flows, and the id is passed to the client as a
 * ClientOption.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button
{
    /// <summary>
    /// Simple Behavior Provider for executing a flow on a button click.
    /// </summary>
    [ClientOptionProvider]
    public class SubDialogBehaviorProvider : BaseBehaviorProvider
    {
        public const string NAME = "SubDialog";

        /// <summary>
        /// Plain auto-property, so changing it raises no change notification, and no validation is
        /// done for an empty id.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Flow", "Behavior")]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow}, BehaviorTypeName = "TorveNor.Design.Flow.SubDialogDataFlowBehaviour")]
        public string FlowId { get; set; }
    }
}
