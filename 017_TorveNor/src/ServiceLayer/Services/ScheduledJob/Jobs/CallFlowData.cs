/*
 * Form data for a job that runs a flow: a required job name and flow, the flow's inputs, whether
 * it runs synchronously, and a start date with an optional end date. Setting FlowID rebuilds
 * FlowInputData through FlowDataHelper, which gets the chosen flow, the base Provider and the
 * inputs already held. After the parameterless constructor, the Provider it gets is null.
 * EndBoundary is hidden in the editor while UseEndBoundary is false.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Settings form for the flow job: the job name, the flow and its inputs, and when the schedule starts and ends.
    /// </summary>
    [ValidationRules]
    public class CallFlowData : AbstractJobData
    {
        /// <summary>
        /// Leaves Provider null, and FlowDataHelper later receives that null.
        /// </summary>
        public CallFlowData() { }

        /// <summary>
        /// Keeps the provider so that choosing a flow can build its inputs in this context.
        /// </summary>
        public CallFlowData(CompositeContextProvider provider)
        {
            this.Provider = provider;
        }

        private string jobName;
        [PropertyClassification(new string[] { "Flow Job Information" }, "Job Name", 0)]
        [RequiredProperty("JobName is Required Field")]
        public string JobName
        {
            get
            {
                return jobName;
            }
            set
            {
                jobName = value;
                OnPropertyChanged("JobName");
            }
        }

        private string flowID;
        /// <summary>
        /// Choosing a flow brings up its inputs beside this form (see FlowDataHelper).
        /// </summary>
        [PropertyClassification(new string[] { "Flow Job Information" }, "Flow", 1)]
        [RequiredProperty("Flow is Required Field")]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, null, false, PickerActions.Pick)]
        public string FlowID
        {
            get
            {
                return flowID;
            }
            set
            {
                flowID = value;
                // Rebuilds the input list on every set, passing in the previous list.
                // PropertyChanged for FlowID is raised only after the inputs are replaced, so
                // listeners already see them updated; no event is raised for FlowInputData itself.
                FlowInputData = FlowDataHelper.CreateFlowInputs(flowID, this.Provider, FlowInputData);
                OnPropertyChanged("FlowID");
            }
        }

        /// <summary>
        /// Hidden from the property editor, and its auto setter raises no PropertyChanged.
        /// </summary>
        [PropertyHidden]
        public DataPair[] FlowInputData { get; set; }

        private bool isSync;
        [PropertyClassification(new string[] { "Flow Job Information" }, "Run Synchronously", 2)]
        public bool IsSync
        {
            get
            {
                return isSync;
            }
            set
            {
                isSync = value;
                OnPropertyChanged("IsSync");
            }
        }

        /// <summary>
        /// Defaults to the time this form object is created, taken from DateUtilities.Now.
        /// </summary>
        private DateTime scheduleBaseDate = TorveNor.Utilities.DateUtilities.Now();
        [PropertyClassification(new string[] { "Flow Job Information" }, "Schedule Base Date", 3)]
        public DateTime ScheduleBaseDate
        {
            get
            {
                return scheduleBaseDate;
            }
            set
            {
                scheduleBaseDate = value;
                OnPropertyChanged("ScheduleBaseDate");
            }
        }

        /// <summary>
        /// False by default, which keeps EndBoundary hidden.
        /// </summary>
        private bool useEndBoundary;
        [PropertyClassification(new string[] { "Flow Job Information" }, "Use End Date", 4)]
        public bool UseEndBoundary
        {
            get
            {
                return useEndBoundary;
            }
            set
            {
                useEndBoundary = value;
                OnPropertyChanged("UseEndBoundary");
            }
        }

        /// <summary>
        /// Nullable, so there is no end date until one is chosen; turning UseEndBoundary off does
        /// not clear it.
        /// </summary>
        private DateTime? endBoundary;
        [PropertyClassification(new string[] { "Flow Job Information" }, "End Date", 5)]
        [BooleanPropertyHidden("UseEndBoundary", false)]
        public DateTime? EndBoundary
        {
            get
            {
                return endBoundary;
            }
            set
            {
                endBoundary = value;
                OnPropertyChanged("EndBoundary");
            }
        }

    }
}
