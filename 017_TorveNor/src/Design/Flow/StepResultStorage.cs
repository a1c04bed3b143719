/*
 * A persisted record of one step execution: ids, names, time, result path, input and output
 * values, and error details. It comes with a static queue that a background job drains. The
 * constructors fill the record from RunningStepData plus either a result or an exception, and
 * BeforeSave turns the DataPair arrays into readable JSON text fields. AddTrigger queues a record
 * with an optional flow id. ProcessTriggers then either batch-inserts the record or starts the
 * named trigger flow with the record as its StepRunData input. Only one job instance is pending at
 * a time, guarded by triggerLock.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    [ORMEntity]
    public class StepResultStorage : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string id;

        [ORMField]
        private string stepId;

        [ORMField]
        private string stepType;

        [ORMField]
        private string flowId;

        [ORMField]
        private string flowTrackingId;

        [ORMField]
        private string stepTrackingId;

        [ORMField]
        private string flowName;

        [ORMField]
        private string stepName;

        [ORMField]
        private DateTime executionDateTime;

        [ORMField]
        private string resultName;

        [ORMField(typeof(TextFieldConverter))]
        private string inputValues;

        [ORMField(typeof(TextFieldConverter))]
        private string outputValues;

        [ORMField]
        private FlowStepTriggerType triggerType;

        [ORMField]
        private string errorType;

        [ORMField]
        private string errorMessage;

        [ORMField(typeof(TextFieldConverter))]
        private string errorStack;

        public StepResultStorage()
        {

        }

        /// <summary>
        /// If the running step or flow is null, its id, name and type stay null. executionDateTime
        /// is the construction time, not the save time, and the inputs stay DataPairs until
        /// BeforeSave serializes them.
        /// </summary>
        public StepResultStorage(RunningStepData data)
        {
            this.stepTrackingId = data.StepTrackingId;
            this.stepId = data.GetFlowStep(false)?.FlowStepId;
            this.stepName = data.GetFlowStep(false)?.Name;
            this.stepType = data.GetFlowStep(false)?.FlowStepType;
            
            this.flowTrackingId = data.FlowTrackingId;
            this.flowId = data.GetFlow()?.Id;
            this.flowName = data.GetFlow()?.Name;

            this.InputValuesData = data.StepStartData;
            this.executionDateTime = DateUtilities.Now();
        }

        /// <summary>
        /// Runs the base constructor first, then adds the result path as resultName and the
        /// result's pairs as outputs.
        /// </summary>
        public StepResultStorage(RunningStepData data, ResultData result) : this(data)
        {
            this.resultName = result.ResultPath;
            this.OutputValuesData = result.ToDataPairs();
        }

        /// <summary>
        /// Keeps only the short type name, such as "InvalidOperationException". StackTrace is null
        /// for an exception that was never thrown.
        /// </summary>
        public StepResultStorage(RunningStepData data, Exception ex) : this(data)
        {
            this.errorType = ex.GetType().Name;
            this.errorMessage = ex.Message;
            this.errorStack = ex.StackTrace;
        }

        public string Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        public string StepId
        {
            get
            {
                return this.stepId;
            }

            set
            {
                this.stepId = value;
            }
        }

        public string StepType
        {
            get
            {
                return this.stepType;
            }

            set
            {
                this.stepType = value;
            }
        }

        public string FlowId
        {
            get
            {
                return this.flowId;
            }

            set
            {
                this.flowId = value;
            }
        }

        public string FlowTrackingId
        {
            get
            {
                return this.flowTrackingId;
            }

            set
            {
                this.flowTrackingId = value;
            }
        }

        public string StepTrackingId
        {
            get
            {
                return this.stepTrackingId;
            }

            set
            {
                this.stepTrackingId = value;
            }
        }

        public string FlowName
        {
            get
            {
                return this.flowName;
            }

            set
            {
                this.flowName = value;
            }
        }

        public string StepName
        {
            get
            {
                return this.stepName;
            }

            set
            {
                this.stepName = value;
            }
        }

        public DateTime ExecutionDateTime
        {
            get
            {
                return this.executionDateTime;
            }

            set
            {
                this.executionDateTime = value;
            }
        }

        public string ResultName
        {
            get
            {
                return this.resultName;
            }

            set
            {
                this.resultName = value;
            }
        }

        public string InputValues
        {
            get
            {
                return this.inputValues;
            }

            set
            {
                this.inputValues = value;
            }
        }

        public string OutputValues
        {
            get
            {
                return this.outputValues;
            }

            set
            {
                this.outputValues = value;
            }
        }

        public string ErrorType
        {
            get
            {
                return this.errorType;
            }

            set
            {
                this.errorType = value;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }

            set
            {
                this.errorMessage = value;
            }
        }

        public string ErrorStack
        {
            get
            {
                return this.errorStack;
            }

            set
            {
                this.errorStack = value;
            }
        }

        /// <summary>
        /// These arrays are not ORM fields; they reach the database only through the text fields
        /// that BeforeSave fills.
        /// </summary>
        public DataPair[] InputValuesData { get; set; }

        public DataPair[] OutputValuesData { get; set; }

        /// <summary>
        /// A null array leaves its text field unchanged, so text set directly through InputValues
        /// or OutputValues survives a save.
        /// </summary>
        public override void BeforeSave()
        {
            if (InputValuesData != null)
            {
                this.InputValues = StringUtils.DataPairsToReadableJSON(InputValuesData);                
            }
            if (OutputValuesData != null)
            {
                this.OutputValues = StringUtils.DataPairsToReadableJSON(OutputValuesData);                
            }
            base.BeforeSave();
        }

        /// <summary>
        /// The constructor registers the instance as runningJob and queues its first Run ten
        /// seconds out; AddTrigger creates it only while holding triggerLock.
        /// </summary>
        private class ProcessTriggers : IThreadJob
        {
            private static Log log = new Log("Flow Engine (Trigger)");
            private static DynamicORM orm = new DynamicORM();
            public ProcessTriggers()
            {
                runningJob = this;
                ThreadJobService.AddToQueue(DateTime.Now.AddSeconds(10), this);
            }

            public string Id
            {
                get
                {
                    return "Process Flow Triggers";
                }
            }

            public void Run()
            {
                try
                {
                    List<Tuple<StepResultStorage, string>> results;
                    // Swaps in a fresh list under the lock and works on the old one outside it, so
                    // AddTrigger calls made during slow flow runs go to the new list without
                    // waiting.
                    lock (triggerLock)
                    {
                        results = toProcess;
                        toProcess = new List<Tuple<StepResultStorage, string>>();
                    }
                    foreach (Tuple<StepResultStorage, string> pair in results)
                    {
                        if (string.IsNullOrEmpty(pair.Item2))
                        {
                            // A record with no trigger flow id is only inserted, through
                            // AutoBatchInsert with a five-second span.
                            orm.AutoBatchInsert(pair.Item1, TimeSpan.FromSeconds(5));
                        }
                        else
                        {
                            try
                            {
                                // BeforeSave is called directly because the record is not saved on
                                // this path; this fills the JSON text fields before the trigger
                                // flow reads them.
                                pair.Item1.BeforeSave();
                                // The input name matches
                                // AbstractExecutionTriggerBehavior.RUN_DATA, the single input that
                                // trigger flows declare.
                                FlowStateData data = new FlowStateData(new DataPair("StepRunData", pair.Item1));
                                // The debug context is keyed by the tracking id of the flow whose
                                // step produced the record.
                                using (DebugFlowContext.CreateDebugContext(pair.Item1?.FlowTrackingId, false)) {
                                    FlowEngine.Start(FlowEngine.LoadFlowByID(pair.Item2, false, true, false), data);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failing trigger flow is logged, and the loop moves on to the
                                // next record.
                                log.Warn(ex, "Error running flow trigger. Flow: " + pair.Item2);
                            }
                        }
                    }
                }
                finally
                {
                    lock (triggerLock)
                    {
                        // Checking and clearing runningJob under the same lock that AddTrigger
                        // uses means no record can be added while no job is pending: either this
                        // run re-queues itself, or the next AddTrigger creates a new job.
                        if (toProcess.Count > 0)
                        {
                            ThreadJobService.AddToQueue(DateTime.Now.AddSeconds(10), this);
                        }
                        else
                        {
                            runningJob = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Records waiting for the job, each paired with a trigger flow id, which may be null or
        /// empty.
        /// </summary>
        private static List<Tuple<StepResultStorage, string>> toProcess = new List<Tuple<StepResultStorage, string>>();
        private static ProcessTriggers runningJob = null;
        private static readonly object triggerLock = new object();
        /// <summary>
        /// A null or empty flowId means the record is only stored; otherwise the flow with that id
        /// is loaded and started with the record. A job is created only when none is pending.
        /// </summary>
        public static void AddTrigger(StepResultStorage storage, string flowId)
        {
            lock (triggerLock)
            {
                toProcess.Add(new Tuple<StepResultStorage, string>(storage, flowId));
                if(runningJob == null)
                {
                    runningJob = new ProcessTriggers();
                }
            }
        }
    }
}
