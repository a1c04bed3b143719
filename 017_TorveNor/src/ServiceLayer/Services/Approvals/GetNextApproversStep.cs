using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.ServiceLayer.Services.Approvals
{
    /// <summary>
    /// Walks an approval chain one level per run: each run moves to the next level that is valid
    /// (its rule passes and its time has not run out) and has approvers, records it in the level
    /// history that the flow keeps under GetTrackingDataId, and outputs its approvers. When no
    /// level is left, the "Done" path is taken.
    /// </summary>
    [Obsolete(ApprovalsHelper.ApprovalChainObsoleteMessage)]
    [AutoRegisterStep("Get Next Approvers", "Integration", "Approvals")]
    [Writable]
    public sealed class GetNextApproversStep : ISyncStep, IDataConsumer, INotifyPropertyChanged
    {
        const string NEXT_LEVEL_PATH = "Next Level";
        const string DONE_PATH = "Done";
        const string CHAIN_INPUT = "Chain";
        const string TRACKING_DATA_PREFIX = "ApproversStepTrackingData_";

        /// <summary>
        /// The key of the level history in the top flow's execution data, so that the steps of a
        /// subflow read the history recorded by the flow that started it.
        /// </summary>
        public static string GetTrackingDataId(StepStartData data)
        {
            PrimaryFlowTrackingData ftd = FlowEngine.GetTopFlowTrackingData(data.FlowTrackingID);
            return TRACKING_DATA_PREFIX + (ftd != null ? ftd.FlowTrackingID : data.FlowTrackingID);
        }

        public DataDescription[] InputData
        {
            get { return new[] { new DataDescription(new QuameVex(typeof(ApprovalChainEntityDto)), CHAIN_INPUT, false, false, false) }; }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]{
                    new OutcomeScenarioData(NEXT_LEVEL_PATH,
                            new DataDescription(new QuameVex(typeof(String)), "AccountApprovers", true, false, true),
                            new DataDescription(new QuameVex(typeof(String)), "GroupApprovers", true, false, true),
                            new DataDescription(new QuameVex(typeof(int)), "LevelNumber", false, false, false)),
                    new OutcomeScenarioData(DONE_PATH)
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            object chainValue = null;
            data.Data?.TryGetValue(CHAIN_INPUT, out chainValue);
            ApprovalChainEntityDto chain = chainValue as ApprovalChainEntityDto;
            ApprovalData[] levels = chain?.Levels ?? new ApprovalData[0];

            PrimaryFlowTrackingData ftd = FlowEngine.GetTopFlowTrackingData(data.FlowTrackingID);
            string key = GetTrackingDataId(data);
            ApproversStepTrackingData tracking = ftd.GetExecutionData(key) as ApproversStepTrackingData
                ?? new ApproversStepTrackingData { LevelHistory = new ApprovalData[0], CurrentLevelIndex = -1 };

            for (int index = tracking.CurrentLevelIndex + 1; index < levels.Length; index++)
            {
                ApprovalData level = levels[index];
                if (level == null || !level.HasApprovers || !level.IsLevelValid())
                    continue;

                tracking.CurrentLevelIndex = index;
                tracking.CurrentLevel = level;
                tracking.LevelHistory = new List<ApprovalData>(tracking.LevelHistory ?? new ApprovalData[0]) { level }.ToArray();
                ftd.SetExecutionData(key, tracking);

                Dictionary<string, object> outputData = new Dictionary<string, object>();
                outputData.Add("AccountApprovers", level.GetAccountApprovers);
                outputData.Add("GroupApprovers", level.GetGroupApprovers);
                outputData.Add("LevelNumber", index + 1);
                return new ResultData(NEXT_LEVEL_PATH, outputData);
            }

            tracking.CurrentLevelIndex = levels.Length;
            tracking.CurrentLevel = null;
            ftd.SetExecutionData(key, tracking);
            return new ResultData(DONE_PATH);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
