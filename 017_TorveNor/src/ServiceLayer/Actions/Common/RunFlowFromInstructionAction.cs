/*
 * Lets the client ask for a flow-execution instruction for an entity; the instruction comes from a
 * delegate supplied at construction, and subclasses can override GetFlowInstruction instead.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class RunFlowFromInstructionAction : BaseActionType
    {
        private InvokeServiceMethodWithReturn<FlowExecutionStateInstruction> runFlowDelegate;

        /// <summary>
        /// Leaves runFlowDelegate null, so a subclass using this constructor must override
        /// GetFlowInstruction to return anything but null.
        /// </summary>
        protected RunFlowFromInstructionAction(string name, string description, string category)
            : base(name, description, category)
        {
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("RunFlowFromInstructionActionHandler");
            MvcActionHandler = new MvcActionHandler("RunFlowFromInstructionActionHandler", true);
        }

        public RunFlowFromInstructionAction(string name, string description, string category, InvokeServiceMethodWithReturn<FlowExecutionStateInstruction> runFlowDelegate)
            : base(name, description, category)
        {
            this.runFlowDelegate = runFlowDelegate;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("RunFlowFromInstructionActionHandler");
            MvcActionHandler = new MvcActionHandler("RunFlowFromInstructionActionHandler", true);
        }

        /// <summary>
        /// Returns null when no delegate was given, so callers must treat null as "no flow to run".
        /// </summary>
        public virtual FlowExecutionStateInstruction GetFlowInstruction(AbstractUserContext userContext, string entityId)
        {
            if (runFlowDelegate != null)
            {
                return runFlowDelegate(userContext, entityId);
            }
            return null;
        }
    }
}
