/*
 * Starts another registered flow without waiting for it. Run picks the flow id, makes a new
 * tracking id, copies the step inputs and hands them to FlowExecutionService on a background task.
 * It then returns at once on its single "Done" outcome, carrying that tracking id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.CoreSteps
{
	[AutoRegisterStep("[Start Linked Flow Async]", "Flows"), Writable, EmbeddedElement]
	public sealed class FireAndForgetLinkedFlowStep : BaseLinkedFlowStep, ISyncStep
	{
		public FireAndForgetLinkedFlowStep()
			: this(string.Empty, false)
		{
		}

		/// <summary>
		/// When avoidRefreshingRegistration is true, the id is stored through
		/// SetRegistrationIdWithoutRefresh instead of the RegistrationId setter.
		/// </summary>
		public FireAndForgetLinkedFlowStep(string flowId, bool avoidRefreshingRegistration)
		{
			if (avoidRefreshingRegistration)
				SetRegistrationIdWithoutRefresh(flowId);
			else
				this.RegistrationId = flowId;
		}

		public FireAndForgetLinkedFlowStep(string flowId)
			: base(flowId)
		{
		}

		/// <summary>
		/// Starts the linked flow as a flow of its own, under a new tracking id and on another
		/// thread, so this step goes on at once; the started flow logs its own errors.
		/// </summary>
		public ResultData Run(StepStartData data)
		{
			// A null id from the step data falls back to the configured RegistrationId.
			string flowId = this.GetRegistrationID(data) ?? this.RegistrationId;
			string trackingId = Guid.NewGuid().ToString();
			// ToArray runs the Select now, so the task reads a fixed array of pairs.
			DataPair[] inputs = data.Data.Select(d => new DataPair(d.Key, d.Value)).ToArray();
			// Captured on this thread and registered inside the task, so the started flow runs
			// under the caller's context.
			AbstractUserContext userContext = UserContextHolder.GetCurrent();
			System.Threading.Tasks.Task.Run(() =>
			{
				using (UserContextHolder.Register(userContext))
				{
					FlowExecutionService.StartFlowWithData(userContext, flowId, inputs, trackingId);
				}
			});
			return new ResultData("Done", new KeyValuePair<string, object>("trackingId", trackingId));
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[] {
					new OutcomeScenarioData("Done", new DataDescription(typeof(string), "trackingId")),
				};
			}
		}
	}
}
