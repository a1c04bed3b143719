using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// A folder is setup for the job in the Process Folder area, then a new flow
    /// run is started
    /// </summary> 
    [Writable]
    [AutoRegisterStep("Setup Process Folder And Run Flow", "Process")]
    public class SetupProcessFolderAndRunFlow : SetupProcessFolder, IExportable, IReadComplete, IStepWithDefaultShapeSettings 
    {
        /// <summary>
        /// Id of the child flow to start; changing it through FlowId reloads inputData from that
        /// flow's registration.
        /// </summary>
        [WritableValue]
        private string flowId;
        [WritableValue]
        private int threads = 5;
        [WritableValue]
        private string threadJobName = "Worker-";
        [WritableValue]
        private DataDescription[] inputData;
        /// <summary>
        /// Round-robin cursor over the worker queues, shared by every run of this step instance and
        /// guarded by lock(this) in Run.
        /// </summary>
        private int lastAssignedThread;

        /// <summary>
        /// Base inputs first, then the child flow's declared inputs, so the designer shows both;
        /// the child's list is fetched lazily on first read if still empty.
        /// </summary>
        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> baseData = base.InputData.ToList();
                EnsureInputData(false);
                if (inputData != null)
                {
                    baseData.AddRange(inputData);
                }
                return baseData.ToArray();
            }
        }

        /// <summary>
        /// Copies the child flow's registered input list. Without force, an already filled list is
        /// kept; with no FlowId, or no registration found, inputData stays as it was.
        /// </summary>
        private void EnsureInputData(bool force)
        {
            if (!force && inputData.IsNotEmpty())
            {
                return;
            }
            if (string.IsNullOrEmpty(FlowId))
            {
                return;
            }
            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
            ElementRegistration reg = orm.Fetch(FlowId, false, false);
            if (reg != null)
            {
                inputData = reg.InputData;
            }
        }

        [ElementRegistrationPickerEditor(new ElementType[]{ ElementType.Flow },typeof(ProcessFolderDataAwareFlow),PickerActions.All)]
        public string FlowId
        {
            get { return flowId; }
            set { 
                flowId = value;
                EnsureInputData(true);
                OnPropertyChanged("FlowId");
            }
        }

        public int Threads
        {
            get
            {
                // Zero or negative counts are written back as 5, so the round-robin in Run always
                // has at least one queue.
                if (threads < 1)
                {
                    threads = 5;
                }
                return threads;
            }
            set { threads = value; }
        }

        public string ThreadJobName
        {
            // An empty or null name falls back to "Worker-" and is stored, so queue names never
            // start with an empty prefix.
            get { if (string.IsNullOrEmpty(threadJobName))
                {
                    threadJobName = "Worker-";
                }
                return threadJobName; 
            }
            set { threadJobName = value; }
        }

        [PropertyHidden]
        public override bool SaveFlowData
        {
            get
            {
                return false;
            }

            set
            {
                // do nothing
            }
        }

        /// <summary>
        /// Sets up the process folder synchronously, queues the child flow on a worker queue, and
        /// returns Done at once without waiting for the child.
        /// </summary>
        public override ResultData Run(StepStartData data)
        {
            // setting the process folder happens regardless of whether the flow replaces its instance
            PrimaryFlowTrackingData tdata = new PrimaryFlowTrackingData(flowId, SequentialGuid.NewGuid().ToString());
            // The folder setup runs under a system user context, and the context is released when
            // Run returns.
            using (UserContextHolder.Register(new SystemUserContext()))
            {
                tdata.DebugFlow = false;
                Dictionary<string, object> results = this.DoSetupProcessFolder(data, tdata, new SystemUserContext());
                ProcessFolderSetupData fData = new ProcessFolderSetupData();
                if (results.ContainsKey(PROCESS_FOLDER_ID_NAME))
                {
                    fData.ProcessFolderId = results[PROCESS_FOLDER_ID_NAME] as string;
                }
                if (results.ContainsKey(OUTPUT_UNIQUE_FLOW_RUN_ID))
                {
                    fData.UniqueFlowRunId = results[OUTPUT_UNIQUE_FLOW_RUN_ID] as string;
                }
                if (results.ContainsKey(EXTENSION_DATA_NAME))
                {
                    fData.ExtensionData = new DataPair("ExData", results[EXTENSION_DATA_NAME]); 
                }

                // this used to send the current flow's stuff, that's not needed, and in fact asynch doesn't even let it send,
                // it seems unnecessary to have it
                DataPair[] startData = data.ToDataPairArray().Concat(new DataPair[]{
                        new DataPair(ProcessFolderSetupData.PROCESS_FOLDER_DATA_NAME, fData)
                    }).ToArray();

                // start a parallel flow with the same process data...
                int asignedThread = 0;
                lock (this)
                {
                    // Queue picks cycle 1..threads, then 0 on the reset pass. With threads = 2
                    // successive runs use Worker-1, Worker-2, Worker-0, Worker-1. Because the
                    // reset pass also uses 0, there are threads + 1 distinct queues.
                    if (lastAssignedThread >= threads)
                    {
                        lastAssignedThread = 0;
                    } else
                    {
                        lastAssignedThread++;
                        asignedThread = lastAssignedThread;
                    }
                }
                // we do not debug the parent(current) flow, do not want to debug it, 
                // the child flow still needs to be debugged
                tdata.ResetDebugFlow();
                // The lambda captures startData, tdata and FlowId. It reads the FlowId property
                // when the job runs, not the value it had when the job was queued.
                ThreadJobService.AddToQueue(
                    DateUtilities.Now(),
                    new DefaultThreadJob(new SimpleDelegate(() =>
                    {
                        using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID, false))
                        {
                            // The child flow gets a fresh tracking id from tdata, not the
                            // parent's, and receives the parent's input pairs plus the folder
                            // setup data.
                            FlowEngine.Start(FlowEngine.LoadFlowByID(FlowId, false, true, false), new FlowStateData(startData), false, tdata.FullFlowTrackingID, null, false, null, tdata);
                        }
                    })), ThreadJobName + asignedThread.ToString()
                );

                // ok, let the flow continue...
                return new ResultData(OUTPUT_PATH_DONE, results);
            }
        }

        /// <summary>
        /// For export, returns the child flow's registration so a package carries the flow it
        /// starts. Returns an empty array when FlowId is null or no registration is found. The
        /// entities passed in are ignored.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // entities are not passed in, and not consumed, because the asynch job replaces the running flow via an export
            // this the domino effect of that action, they should be turned into a new package
            if (FlowId == null)
            {
                return new IORMEntity[0];
            }
            ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
            ElementRegistration element = orm.Fetch(FlowId, false, false);
            if (element != null)
            {
                return new IORMEntity[] { element };
            }

            return new IORMEntity[0];
        }

        public void ReadComplete()
        {
            // After deserialisation, the input list is refreshed from the child flow's current
            // registration, replacing the saved copy.
            EnsureInputData(true);
        }

        public FlowStepShapeSettings DefaultShapeSettings
        {
            get { return BaseLinkedFlowStep.CreateFlowShape(true); }
        }

        public override ValidationIssue[] GetValidationIssues() 
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());
            if (string.IsNullOrEmpty(FlowId)){
                issues.Add(new ValidationIssue(this, "Flow must be specified", "", BreakLevel.Fatal, "FlowId"));
            }
            return issues.ToArray();
        }
    }

    // internal class to pass Process Setup data to a child flow 
    [Writable]
    public class ProcessFolderSetupData
    {
        /// <summary>
        /// Key under which Run passes folder data to the child flow; both sides must use this exact
        /// name.
        /// </summary>
        public const string PROCESS_FOLDER_DATA_NAME = "PROCESS_FOLDER_DATA_SETUP____";

        [WritableValue]
        private string processFolderId;
        [WritableValue]
        private string uniqueFlowRunId;
        [WritableValue]
        private DataPair extensionData;

        public string ProcessFolderId
        {
            get { return processFolderId; }
            set { processFolderId = value; }
        }

        public string UniqueFlowRunId
        {
            get { return uniqueFlowRunId; }
            set { uniqueFlowRunId = value; }
        }

        public DataPair ExtensionData
        {
            get { return extensionData; }
            set { extensionData = value; }
        }
    }

    // internal entity, only created when this flow step is used,
    // pointing to a process folder flow step that also has targeted input properties
    [ORMEntity]
    public class FlowPrefixData : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        public string FlowId { get; set; }

        [ORMField]
        public string Prefix { get; set; }
    }

}
