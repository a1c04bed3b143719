/*
 * A flow behavior that runs a flow with process-folder context. It declares three inputs ahead of
 * the flow's own and, at run time, fills them from a setup object that the caller places in the
 * flow state under a fixed key. If that object is missing, it logs a warning and leaves the inputs
 * untouched.
 */
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    public class ProcessFolderDataAwareFlow : DefaultFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Process Folder Data Aware Flow";
            }
        }

        public override bool IncludeInRecentResults
        {
            get
            {
                return true;
            }
        }

        public override bool ShowFlowInputData(Flow f)
        {
            return true;
        }

        /// <summary>
        /// The base handling runs first. The `as` cast yields null when the key is missing or holds
        /// another type, and either case takes the warning branch.
        /// </summary>
        public override void ProcessInputValues(Flow flow, FlowStateData data)
        {
            base.ProcessInputValues(flow, data);
            ProcessFolderSetupData setupData = data["PROCESS_FOLDER_DATA_SETUP____"] as ProcessFolderSetupData;
            if (setupData != null)
            {
                data["ProcessFolderId"] = setupData.ProcessFolderId;
                data["UniqueFlowRunId"] = setupData.UniqueFlowRunId;
                data["ExtensionData"] = setupData.ExtensionData;
            }
            else
            {
                TorveNor.ServiceLayer.LogConstants.FLOW_ENGINE.Warn("Process Folder Data Aware flow is being run, but not run from a 'Setup Process Folder and Run Flow' Step so there is no process data.  Errors may occur.");
            }
        }

        public override string GetUserMessage(Flow f)
        {
            return "This flow can be used from a 'Setup Process Folder and Run Flow' Step in the Designer.  The flow will automatically have ProcessFolderId as an input.";
        }


        /// <summary>
        /// ProcessFolderId, UniqueFlowRunId and ExtensionData come first, followed by the flow's
        /// own declared inputs in their order.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            List<DataDescription> ret = new List<TorveNor.Design.Flow.Mapping.DataDescription>
            {
                new DataDescription(typeof(string), "ProcessFolderId"),
                new DataDescription(typeof(string), "UniqueFlowRunId"),
                new DataDescription(typeof(object), "ExtensionData")
            };
            ret.AddRange(inputData);
            return ret.ToArray();
        }
        public override string GetDescription()
        {
            return null;
        }
    }
}
