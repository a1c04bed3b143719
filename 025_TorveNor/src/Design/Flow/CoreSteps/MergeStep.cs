using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps
{
	[AutoRegisterStep("Merge Step", "Flow Management")]
	[Writable, EmbeddedElement]
	public class MergeStep : BaseFlowAwareStep, IAsyncStep, IDataConsumer, IValidationSource, IOrderedExecutionStep
	{
		private readonly Log log = new Log("FlowStep");

		public enum MergeStepType
		{
			Pending,
			MergePending
		}

		[WritableValue]
		private MergeType mergeType = MergeType.ForThisFlow;
		[PropertyClassification("Merge Data")]
		public MergeType MergeType
		{
			get { return this.mergeType; }
			set
			{
				this.mergeType = value;
			}
		}

		[WritableValue]
		private bool allowCancelMerge = false;

		public const string OUTPUT_MERGE_COMPLETE_PATH = "Merge Complete";
		private const string INPUT_NAME_CANCEL_ON_MERGE = "Cancel Pending Forms";

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]
					{
						new OutcomeScenarioData(MergeStep.OUTPUT_MERGE_COMPLETE_PATH)
					};
			}
		}

		/// <summary>
		/// Optionally cancels pending cancellable steps first, then merges flow data and either
		/// completes or leaves this branch parked until every other pending step has reached a
		/// merge.
		/// </summary>
		public void Start(StepStartData data)
		{
			//Check to see if there are any tracking data entries. 
			//If there are any merge steps running and there aren't any tracking data entries, we should just have the pending merge continue to run.

			if (this.allowCancelMerge)
			{
				// The cancel input only exists when allowCancelMerge is set; a missing key counts
				// as false.
				bool cancelOnMerge = data.ContainsKey(INPUT_NAME_CANCEL_ON_MERGE) ? (bool)data.Data[INPUT_NAME_CANCEL_ON_MERGE] : false;
				if (cancelOnMerge)
				{
					PrimaryFlowTrackingData tempTrackingData = FlowEngine.GetTopFlowTrackingData(data.FlowTrackingID);
					// StartsWith keeps steps of this flow and of any flow whose tracking id
					// extends it, so nested sub flows are included.
					IEnumerable<RunningStepData> runningSteps = (tempTrackingData.GetCurrentSteps() ?? new RunningStepData[0]).Where(cs => cs.FlowTrackingId.StartsWith(data.FlowTrackingID));
					if (runningSteps != null)
					{
						string cancelReason = data.ContainsKey("Cancel Reason") ? data["Cancel Reason"] as string : "Canceled by step " + this.FlowStep.Name;
						foreach (RunningStepData runningStep in runningSteps)
						{
							// Global cancels every matching cancellable step; otherwise only steps
							// in exactly this flow are cancelled.
							if (this.MergeType == MergeType.Global)
							{
								if (runningStep.GetFlowStep(false).WrappedStep is IAsyncStepCancel)
								{
									if (runningStep.GetFlowStep(false).WrappedStep is IAsyncStepMergeCancel)
									{
										(runningStep.GetFlowStep(false).WrappedStep as IAsyncStepMergeCancel).Cancel(runningStep, cancelReason, true);
									}
									else
									{
										(runningStep.GetFlowStep(false).WrappedStep as IAsyncStepCancel).Cancel(runningStep, cancelReason);
									}
									// The cancelled step's run data is removed so it no longer
									// counts as pending in the merge check below.
									FlowEngine.GetFlowTrackingData(runningStep.FlowTrackingId).RemoveStepRunData(runningStep, true, true);
								}
							}
							else
							{
								if (runningStep.FlowTrackingId == data.FlowTrackingID && runningStep.GetFlowStep(false).WrappedStep is IAsyncStepCancel)
								{
									if (runningStep.GetFlowStep(false).WrappedStep is IAsyncStepMergeCancel)
									{
										(runningStep.GetFlowStep(false).WrappedStep as IAsyncStepMergeCancel).Cancel(runningStep, cancelReason, false);
									}
									else
									{
										(runningStep.GetFlowStep(false).WrappedStep as IAsyncStepCancel).Cancel(runningStep, cancelReason);
									}
									FlowEngine.GetFlowTrackingData(runningStep.FlowTrackingId).RemoveStepRunData(runningStep, true, true);
								}
							}
						}
					}
				}

			}

			PrimaryFlowTrackingData currentTrackingdata = FlowEngine.CurrentEngine.GetTopFlowTrackingData();
			// Locking the top tracking data keeps concurrently arriving merge steps from counting
			// and merging the same pending set at once.
			lock (currentTrackingdata)
			{
				List<RunningStepData> currentRunningSteps = new List<RunningStepData>();
				if (FlowEngine.CurrentEngine.GetTopFlowTrackingData().GetCurrentSteps() != null)
					currentRunningSteps.AddRange(FlowEngine.CurrentEngine.GetTopFlowTrackingData().GetCurrentSteps());

				if (FlowEngine.CurrentEngine.GetTopFlowTrackingData().GetAllQueuedSteps() != null)
				{
					foreach (PendingStepData pendingStep in FlowEngine.CurrentEngine.GetTopFlowTrackingData().GetAllQueuedSteps())
					{
						// Queued steps are wrapped as running steps so they count as pending too;
						// each wrap increments totalStepCount.
						currentRunningSteps.Add(new RunningStepData(pendingStep.Flow, pendingStep.Step, pendingStep.FlowTrackingId, pendingStep.StepTrackingId, pendingStep.Step.Id, pendingStep.Data, FlowEngine.CurrentEngine.GetTopFlowTrackingData().totalStepCount++, pendingStep.GetTrackingData()));
					}
				}
				currentRunningSteps.RemoveAll(cs => !cs.FlowTrackingId.StartsWith(data.FlowTrackingID));
				if (this.GetSteps(currentRunningSteps, data.StepTrackingID, data.FlowTrackingID, MergeStepType.Pending).Length != 0)
				{
					AbstractFlowTrackingData td = FlowEngine.CurrentEngine.GetTrackingDataForFlowID(data.FlowTrackingID);
					FlowStateData startFlowState = td.GetFlowStepRunData(data.StepTrackingID,false).FlowDataAtStepStart;
					//data.FlowData messes up for the merge and the drilldown sub flow crashes the flow so it is stored at the start
					if (startFlowState == null)
						startFlowState = td.LastFlowStateData;

					//If all the steps in the MergeTrackingData have the same amount of merge steps in said flow, go ahead and do the merge and continue.
					if (this.GetSteps(currentRunningSteps, data.StepTrackingID, data.FlowTrackingID, MergeStepType.Pending).Length ==
						this.GetSteps(currentRunningSteps, data.StepTrackingID, data.FlowTrackingID, MergeStepType.MergePending).Length)
					{
						Merge(startFlowState, currentRunningSteps, data.StepTrackingID, data.FlowTrackingID);
						if (FlowEngine.CurrentEngine.GetTopFlowTrackingData().HasBeenStored)
							FlowEngine.CurrentEngine.StoreFlow(true, new ResultData(OUTPUT_MERGE_COMPLETE_PATH, new Dictionary<string, object>()), null, null);
						FlowEngine.CurrentEngine.Done(data.FlowTrackingID, data.StepTrackingID, new ResultData(OUTPUT_MERGE_COMPLETE_PATH, new Dictionary<string, object>()));
					}
					else    //There are other steps pending, finish the flow and wait for the other steps to come back.
					{
						Merge(startFlowState, currentRunningSteps, data.StepTrackingID, data.FlowTrackingID);
						if (FlowEngine.CurrentEngine.GetTopFlowTrackingData().HasBeenStored)
							FlowEngine.CurrentEngine.StoreFlow(true, null, null, null);
					}

				}
				else //No tracking data entries, meaning we can just continue on our merry way.
				{
					AbstractFlowTrackingData td = FlowEngine.CurrentEngine.GetTrackingDataForFlowID(data.FlowTrackingID);
					FlowStateData startFlowState = td.GetFlowStepRunData(data.StepTrackingID,false).FlowDataAtStepStart;
					//data.FlowData messes up for the merge and the drilldown sub flow crashes the flow so it is stored at the start
					if (startFlowState == null)
						startFlowState = td.LastFlowStateData;

					Merge(startFlowState, currentRunningSteps, data.StepTrackingID, data.FlowTrackingID);
					if (FlowEngine.CurrentEngine.GetTopFlowTrackingData().HasBeenStored)
						FlowEngine.CurrentEngine.StoreFlow(true, new ResultData(OUTPUT_MERGE_COMPLETE_PATH, new Dictionary<string, object>()), null, null);
					FlowEngine.CurrentEngine.Done(data.FlowTrackingID, data.StepTrackingID, new ResultData(OUTPUT_MERGE_COMPLETE_PATH, new Dictionary<string, object>()));
				}
			}
		}

		/// <summary>
		/// Should the merging flow cancel any pending, blocking steps when it hits the merge.
		/// </summary>
		[PropertyClassification("Merge Data")]
		public bool AllowCancelMerge
		{
			get { return this.allowCancelMerge; }
			set
			{
				this.allowCancelMerge = value;
				this.OnPropertyChanged("AllowCancelMerge");
				this.OnPropertyChanged("InputData");
			}
		}

		///<summary>
		/// Merging should occur only when doing a parallel operation and the flows need to collapse into
		/// 1.  So the "sub" threads should get all the values from the parent thread, or the parent thread should get all the values
		/// from the sub threads.  If the parent did not start the thread data will be lost, unless another swimlane starts from the parent.
		/// In that case both would be there...
		/// </summary>
		private void Merge(FlowStateData stepData, List<RunningStepData> currentSteps, string stepTrackingData, string flowTrackingId)
		{
			foreach (RunningStepData runningStep in this.GetSteps(currentSteps, stepTrackingData, flowTrackingId, MergeStepType.Pending))
			{
				//skip the merge steps
				if (runningStep.GetFlowStep(false) != null && runningStep.GetFlowStep(false).WrappedStep is MergeStep)
				{
					continue;
				}

				if (runningStep.FlowDataAtStepStart != null)
				{
					// "Flow Data" is a ghost "key" that you won't find in the FlowStateData.
					foreach (string keyName in stepData.DataNames)
					{
						// "Flow Data" is skipped so the pseudo key is never written into a step's
						// data.
						if (stepData.ContainsValue(keyName) && !"Flow Data".Equals(keyName))
						{
							runningStep.FlowDataAtStepStart[keyName] = stepData[keyName];
						}
					}
				}
				// Make sure to save the merged FlowDataAtStepStart
				// Exception being if it's not stored in Delta structure
				if (FlowEngine.CurrentEngine.GetTopFlowTrackingData().HasBeenStoredInDeltaStructure)
				{
					runningStep.TrackingData?.AddStepRunData(runningStep, true);
				}
			}

			foreach (RunningStepData mergeStep in this.GetSteps(currentSteps, stepTrackingData, flowTrackingId, MergeStepType.MergePending))
			{
				if (mergeStep.FlowDataAtStepStart != null)
				{
					//Add any keys that were not in the parent to the parent
					foreach (string keyName in mergeStep.FlowDataAtStepStart.DataNames)
					{
						if (!stepData.ContainsValue(keyName))
						{
							//NOTE: Because results are not saved out in the FlowDataAtStepStart we should not need to do any value comparison
							stepData[keyName] = mergeStep.FlowDataAtStepStart[keyName];
						}
					}
				}

				// Waiting merge steps are dropped so only the completing merge step continues the
				// flow.
				mergeStep.TrackingData?.RemoveStepRunData(mergeStep, false, true);
			}
		}

		/// <summary>
		/// Global considers every step passed in except this one; otherwise only steps in exactly
		/// this flow. MergePending further limits to merge steps.
		/// </summary>
		public RunningStepData[] GetSteps(List<RunningStepData> currentSteps, string stepTrackingId, string flowTrackingId, MergeStepType typeOfStep)
		{
			if (this.mergeType == MergeType.Global)
			{
				if (typeOfStep == MergeStepType.Pending)
				{
					return currentSteps.Where(s => s.StepTrackingId != stepTrackingId).ToArray();
				}
				else
					return currentSteps.Where(s => s.StepTrackingId != stepTrackingId && s.GetFlowStep(false).WrappedStep is MergeStep).ToArray();
			}
			else
			{
				if (typeOfStep == MergeStepType.Pending)
				{
					return currentSteps.Where(s => s.FlowTrackingId == flowTrackingId && s.StepTrackingId != stepTrackingId).ToArray();
				}
				else
					return currentSteps.Where(s => s.FlowTrackingId == flowTrackingId && s.StepTrackingId != stepTrackingId && s.GetFlowStep(false).WrappedStep is MergeStep).ToArray();
			}
		}

		#region IValidationSource Members

		/// <summary>
		/// Walks upstream from this step through inbound connections; reaching any other merge step
		/// yields one issue and stops.
		/// </summary>
		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> ret = new List<ValidationIssue>();
			List<FlowStep> checkedSteps = new List<FlowStep>();
			Stack<FlowStep> stack = new Stack<FlowStep>();

			stack.Push(this.FlowStep);
			while (stack.Count != 0)
			{
				FlowStep current = stack.Pop();

				if (checkedSteps.Contains(current))
				{
					continue;
				}
				checkedSteps.Add(current);

				// this is to avoid a situation where two merge steps occur right after one another
				if (current.WrappedStep is MergeStep && current != this.FlowStep)
				{
					ret.Add(new ValidationIssue(this, "Merge steps cannot be inline or downline in a flow from eachother."));
					break;
				}

				StepConnection[] conns = this.Flow.GetInboundConnectionsFromStep(current);
				if (conns != null)
				{
					foreach (StepConnection conn in conns)
					{
						if (!checkedSteps.Contains(conn.FromStep))
						{
							stack.Push(conn.FromStep);
						}
					}
				}

			}

			return ret.ToArray();
		}

		#endregion

		public DataDescription[] InputData
		{
			get
			{
				//ensures the data is in the right order
				if (!this.allowCancelMerge)
					return (new DataDescription[] { });
				else
					return (new DataDescription[] { 
						new DataDescription(typeof(bool), INPUT_NAME_CANCEL_ON_MERGE),
						new DataDescription(typeof(string), "Cancel Reason")
					}); 
			}
		}

		/// <summary>
		/// Ordering to ensure merge with cancel proceeds other merge
		/// </summary>
		public ushort ExecutionOrder
		{
			get
			{
				// A merge that can cancel gets the higher order so it runs ahead of plain merges.
				return this.AllowCancelMerge ? ushort.MaxValue : (ushort)(ushort.MaxValue - 1);
			}
		}

	}
}
