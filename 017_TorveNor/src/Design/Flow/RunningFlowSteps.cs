/*
 * Presents one step of a flow run (current, finished or still queued) as a platform entity that
 * administrators can inspect and act on. An entity is built either from its pipe-joined id string,
 * which is how the factory at the end rebuilds it, or from running or pending step data plus the
 * tracking data of its flow. In the data constructors, SetupMainData fills the main-flow fields
 * first, and the constructor then overwrites the step-specific ones. GetEntityActions fetches live
 * step data again through GetStepInfo and builds actions whose delegates change the engine or the
 * tracking data only when a user invokes them. Profiling changes and stopping a running flow are
 * queued as execution actions on the top tracking data instead of being run directly.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace TorveNor.Design.Flow
{
	public class RunningFlowSteps : IPlatformEntity
	{
		private string mainFlowName;
		private string flowName;
		private string stepName;
		private string stepTypeName;
		private string mainFlowTrackingId;
		private string flowTrackingId;
		private string stepTrackingId;
		private string mainFlowId;
		private string flowId;
		private string stepId;
		private DateTime startedDate;
		private DateTime? endedDate;
		private string startedByUser;
		/// <summary>
		/// Current, Historical or Pending; each constructor decides this, and GetStepInfo and
		/// GetEntityActions branch on it.
		/// </summary>
		private RunningStepType typeOfStep;
		private string result;
		private long stepSequenceNumber;

		/// <summary>
		/// Joins five parts with "|" in the order main flow tracking id, flow id, step id, flow
		/// tracking id, step tracking id; the id constructor splits in the same order, so both must
		/// change together, and no part may contain "|" or later parts shift.
		/// </summary>
		public string Id { get { return this.mainFlowTrackingId + "|" + this.flowId + "|" + this.stepId + "|" + this.FlowTrackingId + "|" + this.stepTrackingId; } }

		/// <summary>
		/// Restores only the five id parts and the step kind; names, dates, result and user stay at
		/// their defaults. An id with fewer than five parts throws when indexing the split array.
		/// </summary>
		public RunningFlowSteps(string id)
		{
			string[] parts = id.Split(new string[] { "|" }, StringSplitOptions.None);
			this.mainFlowTrackingId = parts[0];
			this.flowId = parts[1];
			this.stepId = parts[2];
			this.flowTrackingId = parts[3];
			this.stepTrackingId = parts[4];

			// An empty step tracking id, as in "M|F|S|T|", marks a step that has not started, so
			// no lookup is done.
			if (string.IsNullOrEmpty(this.stepTrackingId))
			{
				this.typeOfStep = RunningStepType.Pending;
			}
			else
			{
				// The step counts as Current only if the top tracking data is found and lists this
				// step tracking id among its current steps; otherwise it is Historical.
				PrimaryFlowTrackingData data = FlowEngine.GetTopFlowTrackingData(this.flowTrackingId);
				if (data != null)
				{
					if (data.GetCurrentSteps().FirstOrDefault((sd) => sd.StepTrackingId == this.stepTrackingId) == null)
						typeOfStep = RunningStepType.Historical;
					else
						typeOfStep = RunningStepType.Current;
				}
				else
				{
					typeOfStep = RunningStepType.Historical;
				}
			}
		}

		/// <summary>
		/// The current flag alone chooses Current or Historical. The step id is not set here, and
		/// the start date taken from the tracking data is overwritten by the step's own start.
		/// </summary>
		public RunningFlowSteps(RunningStepData data, AbstractFlowTrackingData trackingData, bool current)
		{
			this.SetupMainData(trackingData);

			if (current)
			{
				this.typeOfStep = RunningStepType.Current;
			}
			else
			{
				this.typeOfStep = RunningStepType.Historical;
			}
			this.stepTrackingId = data.StepTrackingId;
			// Overrides the FullFlowTrackingID that SetupMainData stored with the step's own flow
			// tracking id.
			this.flowTrackingId = data.FlowTrackingId;
			// When no flow step is found, StepName and StepTypeName stay null.
			FlowStep flowStep = data.GetFlowStep(false);
			this.StepName = flowStep == null ? null : flowStep.Name;
			if (flowStep != null && flowStep.WrappedStep != null)
			{
				object wrappedStep = flowStep.WrappedStep;
				// A method-invoking step shows as "MethodName [ClassName]", for example "Save
				// [Order]"; any other wrapped step shows its runtime type name.
				if (wrappedStep is InvokeMethodStep)
				{
					this.StepTypeName = (wrappedStep as InvokeMethodStep).MethodName + " [" + (wrappedStep as InvokeMethodStep).ClassName + "]";
				}
				else
				{
					this.StepTypeName = flowStep.WrappedStep.GetType().Name;
				}
			}
			Flow flow = data.GetFlow();
			this.FlowName = flow == null ? null : flow.Name;

			this.startedDate = data.StartDateTime;
			this.endedDate = data.EndDateTime;
			this.stepSequenceNumber = data.StepSequenceId;
			// The result is kept only as text; a null result stays null.
			this.result = data.Result == null ? null : data.Result.ToString();
		}

		/// <summary>
		/// A pending step has no start or end of its own, so StartedDate keeps the tracking data's
		/// start time, EndedDate stays null and the sequence number stays 0. data.Step and
		/// data.Flow are read without a check, so they must be set.
		/// </summary>
		public RunningFlowSteps(PendingStepData data, AbstractFlowTrackingData trackingData)
		{
			this.SetupMainData(trackingData);
			this.FlowTrackingId = data.FlowTrackingId;
			this.typeOfStep = RunningStepType.Pending;
			this.stepTrackingId = data.StepTrackingId;
			this.stepId = data.StepId;
			this.StepName = data.Step.Name;
			if (data.Step.WrappedStep != null)
			{
				object wrappedStep = data.Step.WrappedStep;
				if (wrappedStep is InvokeMethodStep)
				{
					this.StepTypeName = (wrappedStep as InvokeMethodStep).MethodName + " [" + (wrappedStep as InvokeMethodStep).ClassName + "]";
				}
				else
				{
					this.StepTypeName = data.Step.WrappedStep.GetType().Name;
				}
			}
			this.FlowName = data.Flow.Name;
		}

		/// <summary>
		/// Fields for the main flow come from the top tracking data, and fields for this flow come
		/// from the given data itself; both that data and its top tracking data must have a flow.
		/// </summary>
		public void SetupMainData(AbstractFlowTrackingData data)
		{
			this.startedDate = data.StartTime;
			this.startedByUser = data.GetTopTrackingData().InitiatingAccountId;
            this.mainFlowId = data.GetTopTrackingData().GetFlow().Id;
            this.mainFlowName = data.GetTopTrackingData().GetFlow().Name;
            this.mainFlowTrackingId = data.GetTopTrackingData().FlowTrackingID;
            this.flowTrackingId = data.FullFlowTrackingID;
			this.flowId = data.FlowId;
			this.flowName = data.GetFlow().Name;
		}

		public string FlowTrackingId
		{
			get
			{
				return flowTrackingId;
			}
			set
			{
				this.flowTrackingId = value;
			}
		}
		public DateTime StartedDate
		{
			get
			{
				return startedDate;
			}
			set
			{
				this.startedDate = value;
			}
		}
		public DateTime? EndedDate
		{
			get
			{
				return endedDate;
			}
			set
			{
				this.endedDate = value;
			}
		}
		public string Result
		{
			get
			{
				return result;
			}
			set
			{
				this.result = value;
			}
		}
		public long StepSequenceNumber
		{
			get
			{
				return stepSequenceNumber;
			}
			set
			{
				this.stepSequenceNumber = value;
			}
		}
		public string StartedByUser
		{
			get
			{
				return startedByUser;
			}
			set
			{
				this.startedByUser = value;
			}
		}
		public string MainFlowName
		{
			get
			{
				return mainFlowName;
			}
			set
			{
				this.mainFlowName = value;
			}
		}
		public string MainFlowTrackingId
		{
			get
			{
				return mainFlowTrackingId;
			}
			set
			{
				this.mainFlowTrackingId = value;
			}
		}
		public string MainFlowId
        {
			get
			{
				return mainFlowId;
			}
			set
			{
				this.mainFlowId = value;
			}
		}
		public string FlowName
		{
			get
			{
				return flowName;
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
				return stepName;
			}
			set
			{
				this.stepName = value;
			}
		}
		public string FlowId
		{
			get
			{
				return flowId;
			}
			set
			{
				this.flowId = value;
			}
		}
		public string StepId
		{
			get
			{
				return stepId;
			}
			set
			{
				this.stepId = value;
			}
		}
		public RunningStepType TypeOfStep
		{
			get
			{
				return typeOfStep;
			}
			set
			{
				this.typeOfStep = value;
			}
		}
		/// <summary>
		/// Derived from TypeOfStep; the setter discards any value written to it.
		/// </summary>
		public string TypeOfStepName
		{
			get { return this.TypeOfStep.ToString(); }
			set { }
		}
		public string StepTypeName
		{
			get
			{
				return stepTypeName;
			}
			set
			{
				this.stepTypeName = value;
			}
		}

		/// <summary>
		/// For example "Save [Order] - Save order"; a null part becomes empty text.
		/// </summary>
		public string GetEntityShortName()
		{
			return this.StepTypeName + " - " + this.StepName;
		}

		/// <summary>
		/// Each field appears as a paragraph with a bold label. Null values render as empty text,
		/// and a missing end date shows "Not".
		/// </summary>
		public virtual string GetEntityDescription()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("<html><body>");
			builder.Append("<p><span style=\"font-weight:bold\">Number: </span>");
			builder.Append(stepSequenceNumber);
			builder.Append("</p>");


			builder.Append("<p><span style=\"font-weight:bold\">Flow Name: </span>");
			builder.Append(flowName);
			builder.Append("</p>");


			builder.Append("<p><span style=\"font-weight:bold\">Step Name: </span>");
			builder.Append(stepName);
			builder.Append("</p>");


			builder.Append("<p><span style=\"font-weight:bold\">Step Type Name: </span>");
			builder.Append(stepTypeName);
			builder.Append("</p>");

			builder.Append("<p><span style=\"font-weight:bold\">Step Type: </span>");
			builder.Append(this.typeOfStep);
			builder.Append("</p>");

			builder.Append("<p><span style=\"font-weight:bold\">Result: </span>");
			builder.Append(result);
			builder.Append("</p>");

			builder.Append("<p><span style=\"font-weight:bold\">Started Date: </span>");
			builder.Append(this.startedDate.ToString());
			builder.Append("</p>");

			builder.Append("<p><span style=\"font-weight:bold\">Ended Date: </span>");
			builder.Append(this.endedDate == null ? "Not" : EndedDate.ToString());
			builder.Append("</p>");

			builder.Append("<p><span style=\"font-weight:bold\">Flow Tracking Id: </span>");
			builder.Append(flowTrackingId);
			builder.Append("</p>");

			builder.Append("<p><span style=\"font-weight:bold\">Main Flow Tracking Id: </span>");
			builder.Append(mainFlowTrackingId);
			builder.Append("</p>");

			builder.Append("<p><span style=\"font-weight:bold\">Step Tracking Id: </span>");
			builder.Append(stepTrackingId);
			builder.Append("</p>");

			builder.Append("<p><span style=\"font-weight:bold\">Flow Id: </span>");
			builder.Append(flowId);
			builder.Append("</p>");

			builder.Append("<p><span style=\"font-weight:bold\">Step Id: </span>");
			builder.Append(stepId);
			builder.Append("</p>");

			builder.Append("<p><span style=\"font-weight:bold\">Started By User: </span>");
			builder.Append(startedByUser);
			builder.Append("</p>");

			builder.Append("</body></html>");
			return builder.ToString();
		}

		/// <summary>
		/// Returns object because the result is either PendingStepData or running step data, and
		/// callers type-test it. It returns null when the top tracking data is not found. Pending
		/// steps are matched on both step tracking id and step id.
		/// </summary>
		public object GetStepInfo()
		{
			PrimaryFlowTrackingData trackingData = FlowEngine.GetTopFlowTrackingData(this.flowTrackingId);
			if (trackingData == null)
				return null;
			if (this.TypeOfStep == RunningStepType.Pending)
			{
				return trackingData.GetAllQueuedSteps().FirstOrDefault(s => s.StepTrackingId == this.stepTrackingId && s.StepId == this.stepId);
			}
			else
			{
				return trackingData.GetFlowStepRunData(this.flowTrackingId, this.stepTrackingId, false);
			}
		}

		/// <summary>
		/// Actions are offered only to administrators, checked through the current user context
		/// instead of the userContext argument; everyone else gets an empty array.
		/// </summary>
		public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
		{
			List<TorveNor.ServiceLayer.Actions.BaseActionType> actions = new List<BaseActionType>();
            if (!UserContextHolder.GetCurrent().GetAccount().IsAdministrator()) return actions.ToArray();
            
			object stepInfo = this.GetStepInfo();

			// A started step offers edits of its start data, of the flow data captured at step
			// start and of the latest flow state, then step-kind specific actions.
			if (stepInfo is RunningStepData runningInfo)
			{
				//DataPair
				if (runningInfo.StepStartData != null && runningInfo.StepStartData.Length > 0)
				{
					foreach (DataPair data in runningInfo.StepStartData)
					{
						if (data.OutputValue != null)
						{
							// Each non-null start value gets an editing holder; confirming writes
							// the edited value back into that same DataPair. The loop variable is
							// captured per iteration, so each action edits its own entry.
							IRunningFlowStepEditHolder editThis = RunningFlowStepEditHelper.GetHolder(data.OutputValue.GetType(), data.Name, data.OutputValue);
							actions.Add(new EditObjectAction(editThis.GetType(), data.Name, "Edit Step Start Data", "Edit", editThis, delegate ()
							{
								data.OutputValue = editThis.GetValue();
							})
							{
								OkActionName = "CHANGE",
								CancelActionName = null
							});
						}
					}
				}
				// Fetched once and shared by every delegate built below, so they all act on the
				// same tracking data object.
				AbstractFlowTrackingData data2 = FlowEngine.GetFlowTrackingData(runningInfo.FlowTrackingId);
				if (runningInfo.FlowDataAtStepStart != null && runningInfo.FlowDataAtStepStart.Count > 0)
				{
					foreach (KeyValuePair<string, object> data in runningInfo.FlowDataAtStepStart)
					{
						// Constant flow data is never offered for editing.
						if (data.Value != null && !(data.Value is FlowConstantData))
						{
							IRunningFlowStepEditHolder editThis = RunningFlowStepEditHelper.GetHolder(data.Value.GetType(), data.Key, data.Value);
							actions.Add(new EditObjectAction(editThis.GetType(), data.Key, "Edit Flow Data", "Edit", editThis, delegate ()
							{
								// The step-start snapshot is updated only if the key is still
								// present, while the latest flow state is always updated so later
								// steps see the new value.
								if (runningInfo.FlowDataAtStepStart.ContainsKey(data.Key))
								{
									runningInfo.FlowDataAtStepStart[data.Key] = editThis.GetValue();
								}
								data2.LastFlowStateData[data.Key] = editThis.GetValue();
							})
							{
								OkActionName = "CHANGE FLOW DATA",
								CancelActionName = null
							});
						}
					}
				}

				if (data2 != null)
				{
					// Any failure while reading the latest flow state is swallowed, keeping the
					// actions built so far.
					try
					{
						if (data2.LastFlowStateData != null)
						{
							foreach (KeyValuePair<string, object> data in data2.LastFlowStateData)
							{
								if (data.Value != null && !(data.Value is FlowConstantData))
								{
									IRunningFlowStepEditHolder editThis = RunningFlowStepEditHelper.GetHolder(data.Value.GetType(), data.Key, data.Value);
									// A key already offered from the step-start snapshot is not
									// offered twice, since that action also writes the latest flow
									// state.
									if (actions.FirstOrDefault(a => a.Name == data.Key && a.Category == "Edit Flow Data") == null)
									{
										actions.Add(new EditObjectAction(editThis.GetType(), data.Key, "Edit Flow Data", "Edit", editThis, delegate ()
										{
											if (runningInfo.FlowDataAtStepStart.ContainsKey(data.Key))
											{
												runningInfo.FlowDataAtStepStart[data.Key] = editThis.GetValue();
											}
											data2.LastFlowStateData[data.Key] = editThis.GetValue();
										})
										{
											OkActionName = "CHANGE FLOW DATA",
											CancelActionName = null
										});
									}
								}
							}
						}
					}
					catch
					{
					}
				}

				// A current step gets Remove, Re-Run and one Complete Step action per outcome
				// path; a finished step gets Remove, Restart at Step and one Start After action
				// per path.
				if (this.typeOfStep == RunningStepType.Current)
				{
					actions.Add(new ConfirmAction("Remove", null, "Remove", "Are You Sure You Want To Remove Step: " + this.StepName, delegate ()
					{
						data2.RemoveStepRunData(runningInfo, removeFromDelta: true, sendClientMessage: true);
					}));
					actions.Add(new ConfirmAction("Re-Run Step", null, "Re-Run Step", "Are You Sure You Want To Re-Run Step (Related data like assignments might be changed): " + this.StepName, delegate ()
					{
						FlowEngine.RerunStep(this.flowTrackingId, this.stepTrackingId);
					}));
					// GetFlowStep(false) must return a step here, since its OutcomeScenarios is
					// read without a null check.
					if (runningInfo.GetFlowStep(false).OutcomeScenarios != null)
					{
						foreach (OutcomeScenarioData path in runningInfo.GetFlowStep(false).OutcomeScenarios)
						{
							// A path without output data just needs a confirmation; a path with
							// output data opens a form for those values.
							if (path.OutputData == null || path.OutputData.Length == 0)
							{
								actions.Add(new ConfirmAction("On Path: " + path.ExitPointName, "Complete Step", "Complete Step", "Are You Sure You Want To Complete On Path: " + path.ExitPointName, delegate ()
								{
									// Completes the step as if it had left through this path, with
									// no output data.
									FlowEngine.GetEngine(this.flowTrackingId, true).Done(this.flowTrackingId, this.stepTrackingId, runningInfo.GetFlow(), runningInfo.GetFlowStep(false), new ResultData[] { new ResultData(path.ExitPointName) });
								}));
							}
							else
							{
								List<AbstractDefinedData> dataOut = new List<AbstractDefinedData>();
								foreach (DataDescription description in path.OutputData)
								{
									// Only outputs whose type is QuameVex become form fields, each
									// starting with a null value; other outputs are left out.
									if (description.Type is QuameVex)
									{
										dataOut.Add(new DefinedData("Data", description.Name, (description.Type as QuameVex).GetNativeType(), description.IsList, null));
									}
								}
								DefinedDataContextProvider provider = new DefinedDataContextProvider(dataOut.ToArray());
								actions.Add(new EditProviderAction("On Path: " + path.ExitPointName, "Complete Step", provider, delegate (IContextProvider sender, ContextProviderEditCompleteEventArgs args)
								{
									// The form's DefinedData entries become name/value pairs sent
									// along with the exit point name.
									KeyValuePair<string, object>[] newData = provider.Data.OfType<DefinedData>().Select(pd => new KeyValuePair<string, object>(pd.Name, pd.Value)).ToArray();
									FlowEngine.GetEngine(this.flowTrackingId, true).Done(this.flowTrackingId, this.stepTrackingId, runningInfo.GetFlow(), runningInfo.GetFlowStep(false), new ResultData[] { new ResultData(path.ExitPointName, newData) });
								})
								{
									Category = "Complete Step",
									OkActionName = "COMPLETE",
									CancelActionName = null
								});
							}
						}
					}
				}
				else
				{
					actions.Add(new ConfirmAction("Remove", null, "Remove", "Are You Sure You Want To Remove Step: " + this.StepName, delegate ()
					{
						data2.RemoveStepRunData(runningInfo, removeFromDelta: true, sendClientMessage: true);
					}));
					actions.Add(new ConfirmAction("Restart at Step", null, "Restart", "Are You Sure You Want To Restart At Step: " + this.StepName, delegate ()
					{
						// Restarts the flow at this step using the engine's restart entry point
						// with the flags given here.
						FlowEngine.RestartAtStep(this.flowTrackingId, this.stepTrackingId, null, false, false, true);
					}));
					if (runningInfo.GetFlowStep(false).OutcomeScenarios != null)
					{
						foreach (OutcomeScenarioData path in runningInfo.GetFlowStep(false).OutcomeScenarios)
						{
							if (path.OutputData == null || path.OutputData.Length == 0)
							{
								actions.Add(new ConfirmAction("On Path: " + path.ExitPointName, "Start After", "Start After", "Are You Sure You Want To Start After Step: " + path.ExitPointName, delegate ()
								{
									// Continues the flow after this step as if it had exited
									// through the chosen path.
									FlowEngine.RestartAfterStep(this.flowTrackingId, this.stepTrackingId, new ResultData(path.ExitPointName));
								}));
							}
							else
							{
								List<AbstractDefinedData> dataOut = new List<AbstractDefinedData>();
								foreach (DataDescription description in path.OutputData)
								{
									if (description.Type is QuameVex)
									{
										dataOut.Add(new DefinedData("Data", description.Name, (description.Type as QuameVex).GetNativeType(), description.IsList, null));
									}
								}
								DefinedDataContextProvider provider = new DefinedDataContextProvider(dataOut.ToArray());
								actions.Add(new EditProviderAction("On Path: " + path.ExitPointName, "Start After", provider, delegate (IContextProvider sender, ContextProviderEditCompleteEventArgs args)
								{
									KeyValuePair<string, object>[] newData = provider.Data.OfType<DefinedData>().Select(pd => new KeyValuePair<string, object>(pd.Name, pd.Value)).ToArray();
									FlowEngine.RestartAfterStep(this.flowTrackingId, this.stepTrackingId, new ResultData(path.ExitPointName, newData));
								})
								{
									Category = "Start After",
									OkActionName = "START FLOW",
									CancelActionName = null
								});
							}
						}
					}
				}
			}
			else if (stepInfo is PendingStepData)
			{
				// A queued step offers only edits of the latest flow state and removal from the
				// queue.
				PendingStepData pendingInfo = stepInfo as PendingStepData;
				AbstractFlowTrackingData data2 = FlowEngine.GetFlowTrackingData(pendingInfo.FlowTrackingId);
				if (data2 != null && data2.LastFlowStateData != null)
				{
					foreach (KeyValuePair<string, object> data in data2.LastFlowStateData)
					{
						if (data.Value != null && !(data.Value is FlowConstantData))
						{
							IRunningFlowStepEditHolder editThis = RunningFlowStepEditHelper.GetHolder(data.Value.GetType(), data.Key, data.Value);
							if (actions.FirstOrDefault(a => a.Name == data.Key && a.Category == "Edit Flow Data") == null)
							{
								actions.Add(new EditObjectAction(editThis.GetType(), data.Key, "Edit Flow Data", "Edit", editThis, delegate ()
								{
									data2.LastFlowStateData[data.Key] = editThis.GetValue();
								})
								{
									OkActionName = "CHANGE FLOW DATA",
									CancelActionName = null
								});
							}
						}
					}
				}
				actions.Add(new ConfirmAction("Remove", null, "Remove", "Are You Sure You Want To Remove Step: " + this.StepName, delegate ()
				{
					// Removes the step from the in-memory queue and, if the top tracking data was
					// already stored in the delta structure, also records a RemovePendingStep
					// delta so the stored state drops it as well.
					data2.GetTopTrackingData().allQueuedSteps.Remove(pendingInfo);
					if (data2.GetTopTrackingData().HasBeenStoredInDeltaStructure)
						data2.GetTopTrackingData().AddDeltaObject(new RemovePendingStep()
						{
							ActionFlowTrackingId = pendingInfo.FlowTrackingId,
							Data = pendingInfo.StepTrackingId
						});
				}));
			}
			// The actions from here on are added for every step kind, including when no step data
			// was found.
			actions.Add(new SimpleAction("Start Engine", "", delegate ()
			{
				FlowEngine.GetEngine(flowTrackingId, true).Start();
			}));
			actions.Add(new SimpleAction("Store", "Storage", delegate ()
			{
				FlowEngine.GetEngine(flowTrackingId, true).StoreFlow(true);
			}));
			actions.Add(new SimpleAction("Reload", "Storage", delegate ()
			{
				// Clears the engine for this flow and then asks for its tracking data again,
				// discarding the returned value.
				FlowEngine.ClearEngine(flowTrackingId, true);
				FlowEngine.GetFlowTrackingData(flowTrackingId);
			}));
			// These handlers receive the user context and entity id instead of capturing this
			// instance.
			actions.Add(new SimpleAction("Turn On Profiling", "", TurnOnProfiling) { Category = "Advanced" });
			actions.Add(new SimpleAction("Turn Off Profiling", "", TurnOffProfiling) { Category = "Advanced" });
			actions.Add(new ConfirmAction("Kill Flow", "", KillFlow, "Kill Flow", "Are You Sure You Want To Kill Flow?") { Category = "Advanced" });

			return actions.ToArray();
		}

		/// <summary>
		/// The entity id is used as the flow tracking id. The flow is first marked 100 percent
		/// complete and "Canceled" and its header is stored. If it is still running, a kill action
		/// is queued and the method polls every 500 ms up to 100 times, about 50 seconds. Storage
		/// is then cleared whether or not the engine stopped, and clients are told the folder
		/// changed.
		/// </summary>
		private void KillFlow(AbstractUserContext usercontext, string entityid)
		{
			FlowEngine engine = FlowEngine.GetEngine(entityid, true);

			engine.GetTopFlowTrackingData().PercentComplete = 100;
			engine.GetTopFlowTrackingData().Status = "Canceled";
			engine.GetTopFlowTrackingData().StoreTrackingHeaderData(TrackingDataType.All);

			if (engine.IsRunning())
			{
				FlowEngine.GetFlowTrackingData(entityid).GetTopTrackingData().AddExecutionAction(new KillProcessAction());
				for (int i = 0; engine.IsRunning() && i < 100; i++)
				{
					Thread.Sleep(500);
				}
			}
			FlowEngine.ClearStorage(entityid, true);

			ClientEventsService.SendFolderChangedMessage(entityid);
		}

		private void TurnOnProfiling(AbstractUserContext usercontext, string entityid)
		{
			FlowEngine.GetFlowTrackingData(entityid).GetTopTrackingData().AddExecutionAction(new TurnOnProfilerAction());
		}
		private void TurnOffProfiling(AbstractUserContext usercontext, string entityid)
		{
			FlowEngine.GetFlowTrackingData(entityid).GetTopTrackingData().AddExecutionAction(new TurnOffProfilerAction());
		}

		/// <summary>
		/// Saves the collected profile data when the engine runs it, and returns
		/// ActionResult.Remove like the other two actions here.
		/// </summary>
		private class TurnOffProfilerAction : IFlowExecutionAction
		{
			public ActionResult Run(ActionType typeOfAction)
			{
				ProfilerService.SaveProfileData();
				return ActionResult.Remove;
			}
		}

		private class TurnOnProfilerAction : IFlowExecutionAction
		{
			/// <summary>
			/// Starts a thread profiling session named with the current time, with a five-minute
			/// span, that writes to the log when it ends.
			/// </summary>
			public ActionResult Run(ActionType typeOfAction)
			{
				// Start profiling
				ProfilerService.StartThreadProfileSession("Flow Profiler" + DateUtilities.Now().ToString(), TimeSpan.FromMinutes(5), 5, ThreadProfileEndBehavior.WriteToLog);

				return ActionResult.Remove;
			}
		}

		private class KillProcessAction : IFlowExecutionAction
		{
			public ActionResult Run(ActionType typeOfAction)
			{
				// Throwing from inside the engine's run is how the running flow is stopped; the
				// message records that a user requested it.
				throw new LoggedException("Kill process by user");
			}
		}
	}

	/// <summary>
	/// Rebuilds RunningFlowSteps entities from their id string alone, ignoring the requested type.
	/// Initialize registers it with the platform fetcher for the RunningFlowSteps type.
	/// </summary>
	public class RunningFlowStepsPlatformEntityFactory : TorveNor.ServiceLayer.IPlatformEntityFetcher, IInitializable
	{
		public IPlatformEntity GetPlatformEntity(string id, Type type)
		{
			return new RunningFlowSteps(id);
		}

		public void Initialize()
		{
			TorveNor.ServiceLayer.PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(RunningFlowSteps), this);
		}
	}
}
