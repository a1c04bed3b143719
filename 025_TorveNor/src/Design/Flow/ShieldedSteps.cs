/*
 * PendingStepData records a flow step that is queued for later execution. It keeps the flow, step
 * and tracking ids in fields marked WritableValue, and it loads Flow, Step and tracking data from
 * those ids through FlowEngine when they are not already held. As an IFlowDeltaAction, it adds
 * itself to the top tracking data's queue of steps when processed. VolunteerToRunStepsToCheck
 * pairs a step array with a fixed data-member name.
 */
using TorveNor.Utilities;
using TorveNor.Utilities.Collections;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Extensions;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.StepDisplayInformation;



namespace TorveNor.Design.Flow
{
	internal class VolunteerToRunStepsToCheck
	{
		internal FlowStep[] Steps;
		static internal string DATA_MEMBER_NAME = "__VOLUNTEER_TO_RUN_STEP_LIST__";
	}

	[ReflectionSize]
	[Writable]
	public class PendingStepData : IFlowDeltaAction
	{
		[ExcludeFromSizing]
		private Flow _flow;
		[ExcludeFromSizing]
		private FlowStep _step;

		[WritableValue]
		private string flowID;
		[WritableValue]
		private string stepID;
		[WritableValue]
		private string flowTrackingID;
		[WritableValue]
		private FlowStateData _data;

		/// <summary>
		/// This field has no WritableValue attribute, unlike the ids. GetTrackingData fetches it by
		/// flowTrackingID when it is null and keeps it.
		/// </summary>
		private AbstractFlowTrackingData trackingData;

		/// <summary>
		/// All fields stay null here. Flow, Step and GetTrackingData work only once flowID, stepID
		/// and flowTrackingID are set some other way.
		/// </summary>
		public PendingStepData ()
		{
		}

		public PendingStepData (Flow flow, FlowStep step, string flowTrackingId, FlowStateData data, AbstractFlowTrackingData trackingData)
		{
			_flow = flow;
			_step = step;
			flowTrackingID = flowTrackingId;
			_data = data;
			this.trackingData = trackingData;
			// The ids are read from flow and step, so neither argument may be null.
			flowID = flow.Id;
			stepID = step.Id;
		}

		[WritableValue]
		public string StepTrackingId 
		{
			get;
			set;
		}


		public AbstractFlowTrackingData GetTrackingData ()
		{
			if (trackingData != null)
			{
				return trackingData;
			}
			else
			{
				trackingData = FlowEngine.GetFlowTrackingData (flowTrackingID);
				return trackingData;
			}
		}
		public Flow Flow
		{
			get
			{
				if (_flow == null) _flow = FlowEngine.GetFlow (flowID);
				return _flow;
			}
		}

		public FlowStep Step 
		{
			get 
			{
				// Resolving Step goes through Flow, so the flow is loaded first if needed.
				if (_step == null) _step = Flow.GetStepById (stepID);
				return _step;
			}
		}

		public string FlowId 
		{
			get 
			{ 
				return flowID;
			}
		}

		public string StepId 
		{
			get 
			{
				return stepID;
			}
		}

		public string FlowTrackingId 
		{
			get 
			{ 
				return flowTrackingID;
			}
		}

		public FlowStateData Data 
		{
			get 
			{
				return _data;
			}
		}

		public void ProcessFlowAction(AbstractFlowTrackingData data)
		{
			data.GetTopTrackingData().allQueuedSteps.Add(this);
			// hasOrderedStep is set to null after every addition, so no value derived from the old
			// queue is reused.
			data.GetTopTrackingData().hasOrderedStep = null;
		}

		public void PreSave (PrimaryFlowTrackingData data)
		{

		}

		public string ActionFlowTrackingId
		{
			get
			{
				return flowTrackingID;
			}
			// This setter changes the same field that FlowTrackingId and GetTrackingData use, but
			// it does not clear tracking data already loaded.
			set
			{
				flowTrackingID = value;
			}
		}

		public override string ToString ()
		{
			// Uses only a flow and step already loaded, never loading them. Any exception falls
			// back to the default ToString.
			try
			{
				if (_flow != null && _step != null)
					return "[pending step data] "  + _flow.Name + "  " + _step.Name +  " : [" + _step.WrappedStep.ToString() +  "]" ;
				return "[pending step data] Unknown or null step";
			}
			catch{}
			return base.ToString();
		}
	}

}
