/*
 * Runs a child flow once for each item of an input list, as a flow step, and can gather the
 * per-item results into a result list. Design-time properties set the list type, the result type,
 * the run behavior and the child flow; Run copies the input list, takes a snapshot of the parent's
 * flow data when ExposeAllFlowData is set, and starts each item with an "Input" pair plus that
 * snapshot. Items run in sequence, go round-robin onto named thread-job queues, are drained by
 * private background threads, or are submitted to a flow work queue. The waiting modes poll a
 * shared WorkState until its output count equals the item count or an error is flagged. The child
 * flow is created hidden when the step is added to a flow and is deleted when the step is removed.
 * It is also the single registration handed back for export, delete, undelete and clone.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Interface;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.FlowQueues;
using TorveNor.Design.ConfigurationStorage.Attributes;
using ThreadState = System.Threading.ThreadState;
using Thread = System.Threading.Thread;
using System.Collections.Concurrent;
using TorveNor.ServiceLayer.Actions;
using TorveNor;
using TorveNor.Utilities.Threading;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;

using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Step that sends each element of the mapped list through its own hidden child flow. The
    /// AutoRegisterStep input name "INPUTS" is the same name that MappingAdded watches to infer the
    /// list type.
    /// </summary>
    [AutoRegisterStep("Run Flows For List [Batch Processing]", "INPUTS", typeof(object), true, "System", "Advanced")]
    [ShapeImageAndColorProvider(null, "flow step images|list.svg")]
    [Writable]
    public class RunTransformFlowForList : BaseFlowAwareStep, IDataConsumer, IExposeAllFlowData, ISyncStep, IDataProducer, IFlowEntity, IAddedToFlow, IObjectEditorSource, IValidationSource, IFlowAwareInputMappingChanged, IPlatformEntity, ICascadeDeleteEntity, IExportable, ICloneEntitiesOnCopy
    {
        /// <summary>
        /// Type of the incoming list. It is set through InputType or inferred by MappingAdded, and
        /// it gates every input that InputData reports.
        /// </summary>
        [WritableValue]
        DecisionsType inputType;
        /// <summary>
        /// Type of the result list. The stored value is kept even while OutputType reports null for
        /// WorkQueue mode.
        /// </summary>
        [WritableValue]
        DecisionsType outputType;
        /// <summary>
        /// Chooses which branch of Run executes. Every value other than Synchronous, ThreadJob,
        /// ThreadJobAsync and AsyncAndWait falls through to the work-queue submission at the end of
        /// Run.
        /// </summary>
        [WritableValue]
        TransformFlowRunBehavior runBehavior;
        /// <summary>
        /// Registration id of the child flow. AddedToFlow fills it, and Run, validation, editors
        /// and the owned-registration methods all read it.
        /// </summary>
        [WritableValue]
        string associatedFlowId;

        [PropertyClassification(100, "ListType", new string[] { "Step Information" })]
        [ReadonlyEditor]
        public virtual string ListTypeName
        {
            get
            {
                // The displayed name comes from inputType. The setter below discards writes, so
                // the value can only change through InputType or MappingAdded.
                if (inputType != null)
                {
                    return inputType.GetTypeName();
                }
                return "[no type specified]";
            }
            set
            {
                // Do nothing This is a read-only property set from Input Mapping
            }
        }


        [NullRule("Type must be specified")]
        [PropertyClassification(10, "Input Type", new string[] { "Data" })]
        public virtual DecisionsType InputType
        {
            get
            {
                return inputType;
            }
            set
            {
                // InputData is named along with InputType because InputData is derived from
                // inputType, so the step's input list must be recomputed when the type changes.
                ChangeProperty(ref inputType, value, "InputType", "InputData");
            }
        }

        [PropertyHiddenByValue("RunBehavior", TransformFlowRunBehavior.WorkQueue, true)]
        [PropertyClassification(20, "Output Type", new string[] { "Data" })]
        public DecisionsType OutputType
        {
            get
            {
                // In WorkQueue mode, returning null here makes OutcomeScenarios offer no
                // ResultList, because Run returns from that branch without results. The stored
                // outputType is left untouched and comes back if the mode changes.
                if (runBehavior == TransformFlowRunBehavior.WorkQueue)
                    return null;
                return outputType;
            }
            set
            {
                ChangeProperty(ref outputType, value, "OutputType", "OutcomeScenarios");
            }
        }

        [PropertyClassification(new string[] { "Flow" }, "Item Workflow", 1)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(TransformFlowForListBehavior), PickerActions.Edit)]
        public string AssociatedFlowId
        {
            get
            {
                return associatedFlowId;
            }
            set
            {
                associatedFlowId = value;
            }
        }

        /// <summary>
        /// Builds the child flow id from the parent flow id and the step id. For example, flow "F1"
        /// and step "S7" give "F1.S7".
        /// </summary>
        public static string GetAssociatedFlowId(string flowId, string stepId)
        {
            return flowId + "." + stepId;
        }

        /// <summary>
        /// Creates a registration under the given id, reads it back, marks it hidden and gives its
        /// flow the list behavior type. It throws ElementRegistrationNotFoundException if the
        /// read-back finds nothing, and returns the id it was given.
        /// </summary>
        private static string CreateAssociatedFlow(string flowId, string proposedName, string folderId)
        {
            //create the element with the given id
            ConfigurationStorageService.Instance.CreateFlowWithId(UserContextHolder.GetCurrent(), flowId, folderId, proposedName);

            // We're fetching the object via another path, there's a flag that needs to be set that ORMapping doesn't do by itself
            ElementRegistration er = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), flowId, false);
            
            if (er == null)
            {
                throw new ElementRegistrationNotFoundException(flowId, "specified element registration was not found");
            }
            //hide element here for the moment
            er.Hidden = true;

            // Initialize the element.
            Flow flow = er.CreateObject<Flow>();
            // The behavior type is set on the in-memory flow object. It only reaches storage
            // through the serialize-and-save that follows.
            flow.SetFlowBehaviorType(typeof (TransformFlowForListBehavior));

            // The whole flow object graph is serialized and stored as the registration's
            // configuration data. This replaces whatever content the creation call stored.
            byte[] data = ObjectGraphSerializer.Serialize(flow);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), er, data);
            return flowId;
        }

        [PropertyClassification(new string[] { "Flow" }, "Run Behavior", 2)]
        public TransformFlowRunBehavior RunBehavior
        {
            get
            {
                return runBehavior;
            }
            set
            {
                // Each notification below is for a value computed from runBehavior, so editors
                // re-read them when the mode changes.
                runBehavior = value;
                this.OnPropertyChanged("RunBehavior");
                this.OnPropertyChanged("ShowQueueName");
                this.OnPropertyChanged("ShowThreadCount");
                OnPropertyChanged("ShowRemoveNullsOption");
                //Needs to change when the run behavior changes
                OnPropertyChanged("InputData");
            }
        }

        [PropertyHidden]
        public bool ShowQueueName
        {
            get
            {
                // Every mode except Synchronous uses a queue name: the ThreadJob modes use it as a
                // prefix, and the work-queue branch uses it directly.
                return RunBehavior != TransformFlowRunBehavior.Synchronous;
            }
        }

        [PropertyHiddenByValue("ShowQueueName", true, false)]
        [PropertyClassification(new string[] { "Flow" }, "Queue Name", 3)]
        public string QueueName
        {
            get
            {
                return queueName;
            }
            set
            {
                queueName = value;
                this.OnPropertyChanged("QueueName");
            }
        }

        [PropertyHidden]
        public bool ShowThreadCount
        {
            get
            {
                // These are the three modes that split work across Threads queues or threads. The
                // other modes ignore the count.
                return RunBehavior == TransformFlowRunBehavior.ThreadJob || RunBehavior == TransformFlowRunBehavior.ThreadJobAsync || RunBehavior == TransformFlowRunBehavior.AsyncAndWait;
            }
        }

        [PropertyHiddenByValue("ShowThreadCount", true, false)]
        [PropertyClassification(new string[] { "Flow" }, "Thread Count", 4)]
        public int Threads
        {
            get
            {
                return threads;
            }
            set
            {
                // Values below 1 are raised to 1, so 0 or -3 store 1. This guarantees that
                // AsyncAndWait starts at least one worker and that the ThreadJob round-robin
                // always has queue 1.
                if (value < 1)
                    value = 1;
                threads = value;
                this.OnPropertyChanged("Threads");
            }
        }

        [PropertyHidden]
        public bool ShowRemoveNullsOption
        {
            get
            {
                // Mirrors the condition in InputData that adds "Remove Null Results". Only these
                // two modes pass the flag on to GetResultsToReturn. The empty setter keeps the
                // property read-only in practice.
                return RunBehavior == TransformFlowRunBehavior.AsyncAndWait || RunBehavior == TransformFlowRunBehavior.Synchronous; 
            }set
            {
            }
        }

        /// <summary>
        /// Defaults to true, so new steps pass the parent's last flow data to every child run
        /// unless this is turned off.
        /// </summary>
        [WritableValue]
        bool _exposeAllFlowData = true;

        [PropertyClassification(new string[] { "Flow" }, "Expose All Flow Data", 5)]
        public bool ExposeAllFlowData 
        { 
            get
            {
                return _exposeAllFlowData;
            }
            set
            {
                _exposeAllFlowData = value;
                this.OnPropertyChanged("ExposeAllFlowData");
            }
        }

        /// <summary>
        /// Default queue name. In the ThreadJob modes, with threads = 4, jobs go to "BatchQueue-1"
        /// through "BatchQueue-4".
        /// </summary>
        [WritableValue]
        string queueName = "BatchQueue";
        [WritableValue]
        int threads = 4;
        
        public virtual DataDescription[] InputData
        {
            get
            {
                // With no list type the step exposes no inputs at all, not even the filter flag.
                if (inputType == null)
                {
                    return new DataDescription[0];
                }
                List<DataDescription> retVal = new List<DataDescription>();
                // InputList is the only required data input. Run enumerates it and removes it from
                // the preserved flow data by this exact name.
                retVal.Add(new DataDescription(inputType, "InputList", true, false, true));

                // The filter flag is offered only where results are collected through
                // GetResultsToReturn. The ThreadJob wait path builds its array without it.
                if ((RunBehavior == TransformFlowRunBehavior.AsyncAndWait ||
                    RunBehavior == TransformFlowRunBehavior.Synchronous))
                {
                    retVal.Add(new DataDescription(typeof(bool), "Remove Null Results"));
                }
                
                return retVal.ToArray();


            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                DataDescription[] dataDescriptions;
                // ThreadJobAsync returns before any result exists. A null OutputType, which also
                // covers every WorkQueue case, likewise means no ResultList. Both still expose the
                // single "Done" outcome.
                if (RunBehavior == TransformFlowRunBehavior.ThreadJobAsync || OutputType == null)
                {
                    dataDescriptions = new DataDescription[0];
                }
                else
                {
                    dataDescriptions = new DataDescription[]
                    {
                        new DataDescription(outputType, "ResultList", true, false, false)
                    };
                }
                // Every path through Run returns "Done", so this single outcome covers all of
                // them.
                OutcomeScenarioData[] retVal = new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done", dataDescriptions)
                };
                return retVal;
            }
        }

        /// <summary>
        /// Dispatches one child run per list item according to RunBehavior. It then returns
        /// immediately (ThreadJobAsync, work queue), after all items finish (Synchronous), or after
        /// polling the shared WorkState (ThreadJob, AsyncAndWait).
        /// </summary>
        public virtual ResultData Run(StepStartData data)
        {

            System.Collections.ArrayList list = new ArrayList();
            
            // The list is copied into an ArrayList so its Count is fixed. That count is the
            // completion target in the wait loops and is passed to every job.
            foreach (object o in ((IEnumerable)data.Data["InputList"]))
            {
                list.Add(o);
            }

            // A missing-or-non-bool value yields null through the as cast and is then treated as
            // false, so nulls are kept by default.
            bool? filterOutNulls = data.Data["Remove Null Results"] as bool?;
            if(filterOutNulls == null) { filterOutNulls = false; }
            List<DataPair> preservedNodes;
            if (ExposeAllFlowData)
            {
                // Snapshot of the parent flow's last state. A null pair array becomes an empty
                // list, so the later RemoveAll and Concat calls always have a list to work on.
                preservedNodes = (FlowEngine.GetFlowTrackingData(data.FlowTrackingID).LastFlowStateData.ToDataPairs() ?? new DataPair[0]).ToList();
            }
            else
            {
                // With ExposeAllFlowData off, each child sees only its "Input" pair.
                preservedNodes = new DataPair[0].ToList();
            }

            //Remove input list from preserved nodes
            preservedNodes.RemoveAll(d => d.Name == "InputList");


            // Loaded once here but used only by the Synchronous branch. The thread and queue
            // branches pass associatedFlowId to their jobs instead.
            Flow associatedFlow = FlowEngine.GetFlow(AssociatedFlowId);
            

            //Start individual flows for each input 'flow item'
            if (RunBehavior == TransformFlowRunBehavior.Synchronous)
            {
                // The sequential path: each item runs to completion before the next one starts,
                // all inside one debug context for the parent's tracking id.
                ArrayList results = new ArrayList();
                using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID, false))
                {
                    //Let's do this sequentially
                    foreach (object o in list)
                    {
                        //Initialize the input map
                        FlowStateData flowData = new FlowStateData(new[] { new DataPair("Input", o) }, preservedNodes.ToArray());
                        
                        //Start the flow for this step instance
                        FlowCompletedInstruction results1 = FlowEngine.StartSyncFlow(associatedFlow, flowData);
                        // Only runs ending in "Done" contribute, and from those only the first
                        // output value. For items yielding Done(a), Done with no data, and another
                        // outcome, the result is [a, null], or [a] when filtering nulls.
                        if (results1.ResultName == "Done")
                        {
                            if (results1.ResultData != null && results1.ResultData.Length != 0)
                            {
                                results.Add(results1.ResultData[0].OutputValue);
                            }
                            else
                            {
                                if (filterOutNulls == false)
                                {
                                    results.Add(null);
                                }
                            }
                        }
                    }
                }

                // With no contributions at all, the step returns "Done" with no ResultList instead
                // of an empty array.
                if (results.Count == 0)
                {
                    return new ResultData("Done");
                }
                return GetResultsToReturn(results.ToArray(), filterOutNulls);
            }
            else if (RunBehavior == TransformFlowRunBehavior.ThreadJob || RunBehavior == TransformFlowRunBehavior.ThreadJobAsync)
            {
                

                // The WorkState is shared by every job of this run; the wait loop below reads its
                // error flag and output count.
                WorkState threadState = new WorkState(data);
                // Round-robin over Threads queues. With Threads = 3 and 7 items, the items go to
                // queues 1, 2, 3, 1, 2, 3, 1 with item numbers 1 through 7.
                int currentThread = 1;
                int itemNumber = 1;
                foreach (object o in list)
                {
                    DataPair[] startData = new[] { new DataPair("Input", o) }.Concat(preservedNodes).ToArray();
                
                    //Add the job to the queue
                    ThreadJobService.AddToQueue(DateUtilities.FastNow(), new WorkTaskThreadJob(data.StepTrackingID, itemNumber, data, this.Flow, this.FlowStep, threadState, startData, this.associatedFlowId, list.Count), this.QueueName + "-" + currentThread);
                    
                    //Switch to the next thread unless we've hit our limit
                    currentThread++;
                    itemNumber++;
                    // The counter wraps back to 1 once it passes Threads, keeping queue suffixes
                    // in the range 1 to Threads.
                    if (currentThread > this.Threads)
                    {
                        currentThread = 1;
                    }
                }

                //Skip waiting if this is an async job
                if (RunBehavior == TransformFlowRunBehavior.ThreadJobAsync)
                {
                    // The async mode leaves the queued jobs running and returns without a
                    // ResultList.
                    return new ResultData("Done");
                }

                
                // Polls every 5 ms. Completion means OutputList holds as many entries as there
                // were items; an empty input list therefore returns at once. The first flagged
                // error is rethrown as a LoggedException.
                while (true)
                {
                    if (threadState.EndedInError)
                    {
                        throw new LoggedException("Error processing batch item", threadState.ItemException);
                    }

                    //Work is done, indicate that
                    if (threadState.NumberComplete == list.Count)
                    {
                        if (threadState.OutputList.Count == 0)
                        {
                            return new ResultData("Done");
                        }
                        // Here the array is typed with outputType and the "Remove Null Results"
                        // flag is not applied.
                        return new ResultData("Done", new Dictionary<string, object>()
                        {
                            {"ResultList", threadState.OutputList.ToTypedArray(outputType)}
                        });
                    }
                    Thread.Sleep(5);
                }
            }
            else if (RunBehavior == TransformFlowRunBehavior.AsyncAndWait)
            {
                // All jobs are queued before any thread starts, so the workers simply drain a
                // queue that is already complete.
                var threadState = new WorkState(data);

                ConcurrentQueue<IThreadJob> jobs = new ConcurrentQueue<IThreadJob>();
                int currentThreadToDispatchTo = 1;
                foreach (object o in list)
                {

                    DataPair[] startData = (new[] { new DataPair("Input", o) }).Concat(preservedNodes).ToArray();
                    

                    // The second argument counts 1, 2, 3 and so on per item, matching itemNumber
                    // in the ThreadJob branch; it does not name a thread.
                    jobs.Enqueue(new WorkTaskThreadJob(data.StepTrackingID, currentThreadToDispatchTo, data, this.Flow,
                        this.FlowStep, threadState, startData, this.associatedFlowId, list.Count));

                    currentThreadToDispatchTo++;
                }

                //Actually dispatch the jobs, then just spin untill everything's done or errors.
                for (int i = 0; i < this.Threads; i++)
                {
                    // Each worker repeatedly dequeues and runs a job until the queue is empty. An
                    // exception ends only that worker, after recording itself in the WorkState;
                    // the other workers keep draining.
                    Thread thread = new Thread(() =>
                                      {
                                          try
                                          {
                                              using (ProfilerService.StartProfile(ProfilerType.Flow, $"Running Transform for step: {FlowStep.Name}"))
                                              { 
                                                  while (true)
                                                  {
                                                      // A fresh system user context is registered for
                                                      // every loop pass, including the final pass that
                                                      // finds the queue empty. The finally block always
                                                      // unregisters it.
                                                      SystemUserContext sysContext = new SystemUserContext();
                                                      UserContextHolder.Register(sysContext);
                                                      try
                                                      {
                                                          if (jobs.TryDequeue(out IThreadJob job))
                                                          {
                                                              // Each job runs inside its own managed async-local
                                                              // section, so per-job ambient state is scoped to
                                                              // that run.
                                                              using (AsyncLocalManager.EnterManagedSection())
                                                              {
                                                                  job.Run();
                                                              }
                                                          }
                                                          else
                                                          {
                                                              //Nothing else to do, so end
                                                              break;
                                                          }
                                                      }
                                                      finally
                                                      {
                                                          UserContextHolder.UnRegister(sysContext, true);
                                                      }
                                                  }
                                              }
                                          }
                                          catch (Exception ex)
                                          {
                                              threadState.EndedInError = true;
                                              threadState.ItemException = ex;
                                          }
                                      });
                    // Background threads do not keep the process alive if it shuts down while jobs
                    // are still running.
                    thread.IsBackground = true;

                    thread.Start();
                }
                
                // Same polling contract as the ThreadJob wait: finish when the output count equals
                // the item count, and throw on the first recorded error.
                while (true)
                {
                    if (threadState.EndedInError)
                    {
                        throw new LoggedException("Error processing batch item", threadState.ItemException);
                    }

                    //Work is done, indicate that
                    if (threadState.NumberComplete == list.Count)
                    {
                        if (threadState.OutputList.Count == 0)
                        {
                            return new ResultData("Done");
                        }

                        // OutputList is a ConcurrentBag, which does not keep insertion order, so
                        // the result order need not match the input order.
                        return GetResultsToReturn(threadState.OutputList.ToArray(), filterOutNulls);
                    }
                    Thread.Sleep(5);
                }
            }


            
            // Reached for every remaining behavior. The preserved flow data is stored once in
            // shared data here, not copied into each item's start data.
            FlowQueueSharedData shareData = new FlowQueueSharedData();
            shareData.Id = data.StepTrackingID;
            shareData.BatchId = data.StepTrackingID;
            shareData.Data = preservedNodes.ToArray();

            int currentItem = 1;
            foreach (object o in list)
            {
                DataPair[] startData = new[] { new DataPair("Input", o) };
                // Per-item tracking ids extend the step's id. For example, step tracking id "abc"
                // gives "abc-1", "abc-2" and so on.
                string stepTrackingId = data.StepTrackingID + "-" + currentItem;
                
                
                // Each job carries only the "Input" pair. The preserved pairs reach it through
                // shareData, whose Id and BatchId are both the step tracking id.
                BatchRunWorkJob workAssignment = new BatchRunWorkJob(associatedFlowId, stepTrackingId, new FlowStateData(startData), queueName, shareData);

                //Actually run the event
                FlowQueueService.CurrentFlowQueue.SubmitToWorkQueue(queueName, workAssignment, data.StepTrackingID, stepTrackingId, Flow.Id, Flow.Name, data.FlowTrackingID);

                currentItem++;

            }

            // Submission is fire-and-forget: no results are collected, which matches the missing
            // OutputType in this mode.
            return new ResultData("Done");
        }

        /// <summary>
        /// The element type of the returned array is the nearest type that every non-null result is
        /// assignable to. If every result is null it falls back to object.
        /// </summary>
        private static ResultData GetResultsToReturn(object[] possibleResults, bool? filterOutNulls)
        {
            // Builds the ResultList output from collected results, optionally dropping nulls
            // first. For [a, null, b], a filter of true yields [a, b], while false or null yields
            // [a, null, b].
            Dictionary<string, object> outputs = new Dictionary<string, object>();
            var newResultArray = new ArrayList();

            if (filterOutNulls == true)
            {
                newResultArray = new ArrayList(possibleResults.Where(x => x != null).ToArray());
            }
            else
            {
                newResultArray = new ArrayList(possibleResults.ToArray());
            }
            

            // The element type is computed after filtering, so removed nulls never affect which
            // type is chosen.
            outputs["ResultList"] = newResultArray.ToArray(RunTransformFlowForCSV.GetCommonElementType(newResultArray));

            return new ResultData("Done", outputs);
        }
        
        /// <summary>
        /// Makes sure the step has a child flow. An existing registered id is kept as is; an empty
        /// id gets a newly created hidden flow; an id that no longer resolves leaves the field
        /// unchanged and only renames a registration found under the generated id.
        /// </summary>
        public void AddedToFlow()
        {
            //do we have an associated flow id

            // if its not empty, check that it has a valid element reg
            if(!String.IsNullOrEmpty(this.associatedFlowId) && ElementRegistrationUtils.Exists(associatedFlowId, false))
            {
                return;
            }
            else
            {
                // The name follows the parent flow and step. For example, flow "Orders" and step
                // "Split" give "Orders_Split".
                var newId = GetAssociatedFlowId(this.Flow.Id, this.FlowStep.Id);
                var newName = this.Flow.Name +"_"+ this.FlowStep.Name;
                // if we don't have an assocated flow id, create one.
                if(string.IsNullOrEmpty(associatedFlowId))
                {
                    // The child flow is created in the parent flow's folder, under the generated
                    // id.
                    associatedFlowId = CreateAssociatedFlow(newId, newName, this.Flow.Source.EntityFolderID);
                    return;
                }
                else
                {
                    //if there is an associated flow registered under the generated id, keep its name in sync.
                    var associatedRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), newId, false);
                    // Nothing happens if no registration exists under the generated id or if its
                    // name already matches.
                    if (associatedRegistration != null)
                    {
                        if (associatedRegistration.Name != newName)
                        {
                            associatedRegistration.Name = newName;
                            associatedRegistration.Store();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the child flow's registration, but only while the step still has both a flow and
        /// a flow step, and only if the registration is found.
        /// </summary>
        public void RemovedFromFlow()
        {
            if (this.Flow != null && this.FlowStep != null)
            {
                ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.associatedFlowId, false);

                if (reg != null)
                {
                    //delete the associated flow created for this step.
                    ConfigurationStorageService.Instance.Delete(UserContextHolder.GetCurrent(), reg.ComponentRegistrationId);
                }
            }
        }

        /// <summary>
        /// Offers a single "Open Flow" editor pointing at the child flow's registration. Each
        /// missing value is sent as an empty string.
        /// </summary>
        public EditorInformation[] GetEditors()
        {
            // If the cast yields null, the step's own Flow and FlowStep are used instead.
            IFlowAwareStep flowStep = (this as IFlowAwareStep);
            Flow flow = (flowStep == null ? this.Flow : flowStep.Flow);
            FlowStep fstep = (flowStep == null ? this.FlowStep : flowStep.FlowStep);
            string itemWorkflowElementRegId = string.Empty;
            ElementRegistration itemWorkflowElementReg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), associatedFlowId, false);
            if (itemWorkflowElementReg != null)
            {
                itemWorkflowElementRegId = itemWorkflowElementReg.ComponentRegistrationId;
            }
            return new[]
            {
                new ElementRegistrationEditorInformation()
                {
                    Name="Open Flow",
                    RegistrationType=ElementType.Flow.ToString(),
                    EditorType=ObjectEditorType.AsPrimaryAction,
                    EditorClassName = "Silverdark.Designers.Flows.Editors.ShowElementRegistrationDesignerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
                    RegistrationId =itemWorkflowElementRegId, 
                    FlowSessionId =(flow == null?string.Empty:flow.EditSessionId),
                    FlowId = (flow == null?string.Empty:flow.Id), 
                    FlowStepId = (fstep == null?string.Empty:fstep.Id)
                }
            };
        }

        public string GetEntityShortName()
        {
            return GetType().Name;
        }

        public string GetEntityDescription()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Always returns one primary edit action on the child flow, whatever action types are
        /// requested.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[] {
                new EditFlowAction(AssociatedFlowId){DisplayType=ActionDisplayType.Primary}
            };
        }

        /// <summary>
        /// Collects fatal issues for a missing input type, a missing child flow, a child flow with
        /// unhandled step outcomes, and a missing queue name in the modes that use one.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> retVal = new List<ValidationIssue>();

            if (InputType == null)
            {
                retVal.Add(new ValidationIssue(this, "Input Type is required", "Intput Type is required", BreakLevel.Fatal, "InputType"));
            }

            //Validate the Flow

            var flowRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.AssociatedFlowId, false)?.CreateObject<Flow>();
            // Even when the flow is missing, the checks continue: the null-conditional access
            // below then yields no steps, so only this issue is added for the flow.
            if (flowRegistration == null)
            {
                retVal.Add(new ValidationIssue(this, "Item Workflow is required", "Associated flow was not found", BreakLevel.Fatal, "AssociatedFlowId"));
            }
            var flowSteps = flowRegistration?.Steps;
            
            var flowValid = true;
            // The loop stops at the first step with an unhandled outcome. One such step is enough
            // to add the single "invalid" issue.
            if (flowSteps != null && flowSteps.Any())
            {
                foreach (var step in flowSteps)
                {
                    var unhandledOutcomesFromStep = flowRegistration.GetUnhandledOutcomesFromStep(step);
                    if (unhandledOutcomesFromStep != null && unhandledOutcomesFromStep.Any())
                    {
                        flowValid = false;
                        break;
                    }
                }
            }
            
            if (!flowValid)
            {
                retVal.Add(new ValidationIssue("Associated flow is invalid", "Associated flow contains validation issues", BreakLevel.Fatal));
            }

            // Uses the same ShowQueueName rule as the editor, so Synchronous steps are never
            // flagged for a missing queue name.
            if (ShowQueueName && string.IsNullOrEmpty(QueueName))
            {
                retVal.Add(new ValidationIssue(this, "Must specify queue name", "No Queue Name Specified", BreakLevel.Fatal, "QueueName"));
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// When a select-value mapping feeds "INPUTS", the list type is taken from the selected
        /// data's description. The field is written directly, bypassing the InputType setter.
        /// </summary>
        public void MappingAdded(IInputMapping mapping)
        {
            if (mapping is SelectValueInputMapping select)
            {
                if (mapping.InputDataName == "INPUTS")
                {
                    var data = this.FlowStep.GetDataDescriptionsForStep(DataDescriptionType.Read, false, true, true);
                    if (data != null)
                    {
                        DataDescription od = select.GetDataDescription(data);
                        if (od != null)
                        {
                            this.inputType = od.Type;

                            // Clearing the stored type name makes the mapping compute it again
                            // from the newly set input type.
                            mapping.InputDataTypeName = null; // force it to re-calc
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns no registrations when there is no child flow id, and otherwise exactly the child
        /// flow's registration. Only undelete passes includeDeleted so that logically deleted
        /// registrations can still be found.
        /// </summary>
        private ElementRegistration[] GetOwnedRegistrations(bool includeDeleted = false)
        {
            if (string.IsNullOrEmpty(AssociatedFlowId))
            {
                return new ElementRegistration[] {  };
            }
            return new ElementRegistration[] { ElementRegistrationUtils.Fetch(AssociatedFlowId, includeDeleted, false) };
        }

        public void MappingRemoved(IInputMapping mapping)
        {
        }

        /// <summary>
        /// Export, delete, undelete and clone-on-copy all operate on the same owned child
        /// registration.
        /// </summary>
        public TorveNor.Data.ORMapper.IORMEntity[] GetExportEntities(TorveNor.Data.ORMapper.IORMEntity[] entities)
        {
            var registrations = GetOwnedRegistrations();
            return registrations;
        }

        public TorveNor.Data.ORMapper.IORMEntity[] GetEntitiesToDelete()
        {
            var registrations = GetOwnedRegistrations();
            return registrations;
        }

        public ILogicalDeleteEntity[] GetEntitiesToUndelete()
        {
            var registrations = GetOwnedRegistrations(true);
            return registrations;
        }

        public IORMEntity[] GetEntitiesToCloneOnCopy()
        {
            var registrations = GetOwnedRegistrations();
            return registrations;
        }

        /// <summary>
        /// Shared between Run's wait loop and the jobs of one run. The wait loop reads EndedInError
        /// and ItemException, and completion is measured by the number of entries placed in
        /// OutputList.
        /// </summary>
        public class WorkState
        {
            public WorkState(StepStartData data)
            {
                this.data = data;
            }

            public bool EndedInError
            {
                get { return endedInError; }
                set { endedInError = value; }
            }

            /// <summary>
            /// The count is derived from OutputList instead of being a separate counter, so a run
            /// counts as complete only once one entry exists per item.
            /// </summary>
            public int NumberComplete { get { return outputList.Count; } }
            public ConcurrentBag<object> OutputList { get { return outputList; } }
            public StepStartData Data { get {return data; } }
            public Exception ItemException { get { return ex; } set { ex = value; } }

            private bool endedInError;
            private Exception ex;
            private StepStartData data;
            private ConcurrentBag<object> outputList = new ConcurrentBag<object>();
        }


    }
}
