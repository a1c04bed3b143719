using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Runs the flow of an element registration, in a dialog by default, or in the side panel or a
    /// new window when asked.
    /// </summary>
    [DataContract]
    public class RunFlowAction : RegistrationElementAction
    {
        public RunFlowAction(string elementRegistrationID)
            : this("Run Flow", "Run", elementRegistrationID, "Runs the flow")
        {
        }

        /// <summary>
        /// The arguments come in the order label, category, registration ID, description.
        /// </summary>
        public RunFlowAction(string name, string category, string elementRegistrationID, string description)
            : base(name, description, category, elementRegistrationID)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("RunFlowActionHandler");
            this.MvcActionHandler = new MvcActionHandler("RunFlowActionHandler", true);
        }

        [DataMember]
        public bool RunInSidePanel { get; set; }

        [DataMember]
        public bool RunInNewWindow { get; set; }

        /// <summary>
        /// When set, the flow's inputs are checked before it runs.
        /// </summary>
        [DataMember]
        public bool TestForFlowInputs { get; set; }
    }
}
