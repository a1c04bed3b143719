using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// Debug data for a form shown by a step of a debugged flow. It keeps the view-only copy of the
    /// form so the debugger can show the form again.
    /// </summary>
    public class FormDebugData : AbstractDebugData
    {
        public FormDebugData(string name, string formId, AbstractDebugData parent, string flowTrackingId, string stepTrackingId)
            : base(name, formId, parent, null, null)
        {
            this.FlowTrackingId = flowTrackingId;
            this.StepTrackingId = stepTrackingId;
        }

        /// <summary>
        /// Gets the tracking id of the flow that showed the form.
        /// </summary>
        public string FlowTrackingId { get; private set; }

        /// <summary>
        /// Gets the tracking id of the step that showed the form.
        /// </summary>
        public string StepTrackingId { get; private set; }

        /// <summary>
        /// The view-only form as it was shown; null until the form was shown.
        /// </summary>
        public ViewOnlyFormInstruction ViewInstruction { get; set; }

        /// <summary>
        /// Shows the view-only form to the current user, through the instructions of the flow.
        /// </summary>
        public void SendViewFormEvent()
        {
            if (this.ViewInstruction == null)
                return;
            AbstractUserContext root = UserContextHolder.GetRootUserContext();
            if (root != null)
                this.ViewInstruction.InstructionForUser = root.GetAccount().AccountID;
            InstructionStack.Push(this.ViewInstruction);
        }

        public override string GetEntityShortName()
        {
            return "Form";
        }

        public override string GetEntityDescription()
        {
            return string.Empty;
        }

        public override DebugTreeNodeType NodeType
        {
            get { return DebugTreeNodeType.Form; }
        }

        public override string GetInfo()
        {
            return "FORM";
        }
    }
}
