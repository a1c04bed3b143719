using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Scheduled job that runs a flow with the input data stored with the job, synchronously
    /// (the run waits for the flow) or as a started flow.
    /// </summary>
    [ValidationRules]
    [Writable]
    public class RunFlowJob : IContextProviderScheduledItem
    {
        private Log log = new Log("Scheduled Job");

        [WritableValue]
        private string flowId;
        [WritableValue]
        private bool isSync;
        [WritableValue]
        private DataPair[] flowInputData;

        public RunFlowJob(string flowId, bool isSync, DataPair[] flowInputData = null)
        {
            this.flowId = flowId;
            this.isSync = isSync;
            this.flowInputData = flowInputData;
        }

        public RunFlowJob()
        {}

        /// <summary>
        /// Set while the job is edited, so the flow's inputs can be edited beside it.
        /// </summary>
        [PropertyHidden]
        public CompositeContextProvider Provider { get; set; }

        /// <summary>
        /// Choosing another flow while editing brings up that flow's inputs.
        /// </summary>
        [PropertyClassification(new string[] { "Flow Job Information" }, "Flow", 0)]
        [RequiredProperty("Flow is Required Field")]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, null, false, PickerActions.Pick)]
        public string FlowId
        {
            get { return flowId; }
            set
            {
                flowId = value;
                if (Provider != null)
                {
                    flowInputData = FlowDataHelper.CreateFlowInputs(flowId, Provider, flowInputData);
                }
            }
        }

        [PropertyClassification(new string[] { "Flow Job Information" }, "Run Synchronously", 1)]
        public bool IsSync
        {
            get { return isSync; }
            set { isSync = value; }
        }

        [PropertyHidden]
        public DataPair[] FlowInputData
        {
            get { return flowInputData; }
            set { flowInputData = value; }
        }

        public void RunScheduledItem()
        {
            log.Debug("Running flow {0}", flowId);
            if (isSync)
            {
                FlowEngine.StartSyncFlow(flowId, flowInputData ?? new DataPair[0]);
            }
            else
            {
                FlowExecutionService.Instance.StartFlowWithData(new SystemUserContext(), flowId, flowInputData ?? new DataPair[0]);
            }
        }

        public override string ToString()
        {
            return string.Format("RunFlowJob: {0}", flowId);
        }

        public string ShortTypeName { get { return "Flow Job"; } }
        public bool IsHidden { get { return false; } }
    }
}
