/*
 * Flow step that creates a folder under the configured parent to track one run of a flow. Run
 * fetches the tracking data for the run's tracking id and passes it, together with the step data
 * and the current user, to DoSetupProcessFolder. That method builds a run id from the prefix and a
 * sequential GUID, and names the folder from the input or, failing that, from the run id. It then
 * attaches flow tracking extension data and a behavior type, saves the folder and records the
 * flow's prefix. The folder id and the run id leave on the Done path, along with any extension
 * data that was passed in. GetValidationIssues rejects a step that has no parent folder.
 */
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Makes a folder in the process folder area for the running flow: the folder tracks the
    /// flow run and gets a unique run id made from the prefix.
    /// </summary>
    [Writable]
    public class SetupProcessFolder : BaseFlowAwareStep, ISyncStep, IDataConsumer, IValidationSource
    {
        /// <summary>
        /// The input names are the keys read from StepStartData, and the output names are the keys
        /// of the result dictionary, so they must match InputData and OutcomeScenarios.
        /// </summary>
        public const string INPUT_FOLDER_NAME = "Folder Name";
        public const string INPUT_FOLDER_DESCRIPTION = "Folder Description";
        /// <summary>
        /// Extension Data is not declared in InputData or OutcomeScenarios; DoSetupProcessFolder
        /// copies it to the results only when the step data holds it.
        /// </summary>
        public const string EXTENSION_DATA_NAME = "Extension Data";
        public const string PROCESS_FOLDER_ID_NAME = "ProcessFolderId";
        public const string OUTPUT_UNIQUE_FLOW_RUN_ID = "UniqueFlowRunId";
        public const string OUTPUT_PATH_DONE = "Done";

        [WritableValue]
        private string parentFolder;

        [WritableValue]
        private string flowRunIdPrefix;

        [WritableValue]
        private bool saveFlowData = true;

        /// <summary>
        /// The folder under which the process folders are made.
        /// </summary>
        [FolderPickerEditor]
        [PropertyClassification(0, "Parent Folder", "Process Folder")]
        public string ParentFolder
        {
            get { return parentFolder; }
            set
            {
                parentFolder = value;
                OnPropertyChanged(nameof(ParentFolder));
            }
        }

        /// <summary>
        /// Prepended to every run id this step makes; a null or empty prefix leaves the bare GUID,
        /// and then nothing is stored in FlowPrefixData.
        /// </summary>
        [PropertyClassification(1, "Flow Run Id Prefix", "Process Folder")]
        public string FlowRunIdPrefix
        {
            get { return flowRunIdPrefix; }
            set
            {
                flowRunIdPrefix = value;
                OnPropertyChanged(nameof(FlowRunIdPrefix));
            }
        }

        /// <summary>
        /// Whether the flow's data is kept with the process folder.
        /// </summary>
        [PropertyClassification(2, "Save Flow Data", "Process Folder")]
        public virtual bool SaveFlowData
        {
            get { return saveFlowData; }
            set
            {
                saveFlowData = value;
                OnPropertyChanged(nameof(SaveFlowData));
            }
        }

        /// <summary>
        /// The description input is declared with additional DataDescription flags, and at run time
        /// a missing or empty description leaves the folder's description unchanged.
        /// </summary>
        public virtual DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(new QuameVex(typeof(string)), INPUT_FOLDER_NAME),
                    new DataDescription(new QuameVex(typeof(string)), INPUT_FOLDER_DESCRIPTION, false, true, false),
                };
            }
        }

        /// <summary>
        /// A single Done outcome carrying exactly the two keys that DoSetupProcessFolder fills.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(OUTPUT_PATH_DONE, new DataDescription[]
                    {
                        new DataDescription(new QuameVex(typeof(string)), PROCESS_FOLDER_ID_NAME),
                        new DataDescription(new QuameVex(typeof(string)), OUTPUT_UNIQUE_FLOW_RUN_ID),
                    })
                };
            }
        }

        public virtual ResultData Run(StepStartData data)
        {
            // The tracking data may come back null; DoSetupProcessFolder reads it only through the
            // null-conditional operator.
            PrimaryFlowTrackingData trackingData = FlowEngine.GetTopFlowTrackingData(data.FlowTrackingID);
            return new ResultData(OUTPUT_PATH_DONE, DoSetupProcessFolder(data, trackingData, UserContextHolder.GetCurrent()));
        }

        /// <summary>
        /// Makes the process folder for the flow run of the given tracking data and returns its id
        /// and the run id (and the extension data, when given) by their output names.
        /// </summary>
        protected Dictionary<string, object> DoSetupProcessFolder(StepStartData data, PrimaryFlowTrackingData trackingData, AbstractUserContext userContext)
        {
            // For example, prefix "INV-" gives "INV-" followed by the GUID's string form, and a
            // null prefix gives the GUID string alone.
            string flowRunId = (FlowRunIdPrefix ?? string.Empty) + SequentialGuid.NewGuid().ToString();

            // A missing or non-string Folder Name falls back to the run id, so the folder always
            // has a name.
            Folder folder = new Folder(data[INPUT_FOLDER_NAME] as string ?? flowRunId, ParentFolder);
            string description = data[INPUT_FOLDER_DESCRIPTION] as string;
            // Only a non-empty description is set on the folder.
            if (!string.IsNullOrEmpty(description))
                folder.EntityDescription = description;
            // When the step has no flow or no tracking data, the corresponding fields are left
            // null.
            folder.ExtensionData = new FlowTrackingFolderData
            {
                FlowId = Flow?.Id,
                FlowName = Flow?.Name,
                FlowTrackingId = trackingData?.FlowTrackingID,
                FlowRunId = flowRunId
            };
            // The behavior is recorded by its full type name.
            folder.FolderBehaviorType = typeof(FlowTrackingFolderBehavior).FullName;
            // The folder's id is read into the results only after this save.
            FolderService.Instance.Save(userContext, folder);

            // The prefix of the flow is kept so the run ids of its process folders can be found.
            if (!string.IsNullOrEmpty(FlowRunIdPrefix) && Flow != null)
            {
                // Written on every run that has both a prefix and a flow.
                new ORM<FlowPrefixData>().Store(new FlowPrefixData { FlowId = Flow.Id, Prefix = FlowRunIdPrefix });
            }

            Dictionary<string, object> results = new Dictionary<string, object>();
            results[PROCESS_FOLDER_ID_NAME] = folder.FolderID;
            results[OUTPUT_UNIQUE_FLOW_RUN_ID] = flowRunId;
            // Copied only when the key is present, so the output holds it just for runs that were
            // given it.
            if (data.Data.ContainsKey(EXTENSION_DATA_NAME))
            {
                results[EXTENSION_DATA_NAME] = data[EXTENSION_DATA_NAME];
            }
            return results;
        }

        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Only the parent folder is required; the prefix and the folder name may be empty.
            if (string.IsNullOrEmpty(ParentFolder))
            {
                issues.Add(new ValidationIssue(this, "Parent folder must be specified", "", BreakLevel.Fatal, nameof(ParentFolder)));
            }
            return issues.ToArray();
        }
    }
}
