using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace TorveNor.Design
{
    /// <summary>
    /// Identifies an FlowElement as an expected candidate for integration implementation in a State Step.
    /// </summary>
    public enum IntegrationType
    {
        /// <summary>
        /// FlowElement is for an external API call (from outside of the platform) of which State Steps may be created
        /// to leverage the service preoperly in a flow.
        /// </summary>
        [Description("API Service")]
        ExternalService,

        /// <summary>
        /// FlowElement is for an internal platform infrastructure service of which all state Steps
        /// (available and needed) will need support/alignment with as the subject service evolves/changes.
        /// For example, any new or changed design to the Case/Workflow services will require adjustments to the:
        ///     Start Case
        ///     Submit Task
        ///     Cancel Case
        ///     Take Task Ownership
        ///     Release Task Ownership
        /// state steps.
        /// </summary>
        [Description("Internal Only")]
        [Browsable(false)]
        InternalService,

        /// <summary>
        /// Element is presented by the user interface as a form (or similar) to user.  Typically associated with a User Action or Task service.
        /// </summary>
        [Description("User Interface")]
        UiOrForm,

        /// <summary>
        /// Element acts as a callback to other applications/services/etc that may trigger an action to occur; e.g. Web Hooks.
        /// </summary>
        [Description("Webhook")]
        WebHook,

        /// <summary>
        /// Element does not have any specific integration-related behaviors.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Element's integration is enabled system wide; the boot gives such elements the default integration configuration.
        /// </summary>
        [Description("System Wide")]
        SystemWideEnabled
    }
}
