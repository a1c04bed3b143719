using NorbeTix.UI.Forms;

namespace Welnotec.Designers.Flows.Executioner
{
    /// <summary>
    /// Gives the inputs and outputs a flow needs when it is hosted in a user control.
    /// </summary>
    interface IProcessInputsForUserControls
    {
        FormCustomRuleInput[] GetFlowInputs();
        FormDataFlowOutput[] GetFlowOutputs();
    }

    /// <summary>
    /// Form control that runs a sub flow identified by FlowId.
    /// </summary>
    public interface ISubDataFlowControl
    {
        string FlowId { get; set; }
        /// <summary>
        /// True while the control runs the flow picked in FlowId; otherwise it runs its own hidden
        /// rule flow, FormFlowId.
        /// </summary>
        bool UseLegacy { get; }
        string FormFlowId { get; }
        FormCustomRuleInput[] FlowInputs { get; set; }
        FormDataFlowOutput[] FlowOutputs { get; set; }
        /// <summary>
        /// When true, the flow runs as soon as the control starts.
        /// </summary>
        bool RunatStartup { get; set; }
    }
}
