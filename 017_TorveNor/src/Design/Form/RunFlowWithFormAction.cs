/*
 * Serializable action that carries a RunFlowWithFormInstruction to a client handler named
 * RunFlowWithFormActionHandler, registered for both the SilverLight and the MVC clients. The
 * constructor decides the window mode from the root user context's display type. It also attaches
 * a debugging id when the instruction's flow tracking id is registered for debugging.
 */
using TorveNor.ServiceLayer.Actions;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Form
{
    [DataContract]
    public class RunFlowWithFormAction : BaseActionType
    {
        public RunFlowWithFormAction(string name, string description, string category, RunFlowWithFormInstruction instruction)
            : base(name, description, category)
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("RunFlowWithFormActionHandler");
            this.MvcActionHandler = new MvcActionHandler("RunFlowWithFormActionHandler", true);
            this.Intruction = instruction;
            // Only the HtmlMobile display opens in a new window; otherwise RunInNewWindow stays
            // false. RunInSidePanel is not set here.
            if (UserContextHolder.GetRootUserContext().DisplayType == TorveNor.ServiceLayer.Services.Folder.DisplayType.HtmlMobile)
            {
                RunInNewWindow = true;
            }

            string debuggingId;
            // DebuggingId is null unless the tracking id is registered with DebugDataStorage.
            this.DebuggingId = DebugDataStorage.IsTrackingIdRegistered(instruction.FlowTrackingId, out debuggingId) ? debuggingId : null;
        }


        [DataMember]
        public bool RunInSidePanel { get; set; }

        [DataMember]
        public bool RunInNewWindow { get; set; }

        [DataMember]
        public RunFlowWithFormInstruction Intruction { get; set; }

        [DataMember]
        public string DebuggingId { get; set; }
        
    }
}
