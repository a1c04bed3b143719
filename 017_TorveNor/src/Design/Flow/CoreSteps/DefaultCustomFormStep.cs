/*
 * Holds CustomFormData, a plain bag of flow, step, service, input and result-method details, and
 * NoFormAssignmentHandler, an assignment handler for steps that show no form. The handler keeps
 * the flow, step and tracking ids given to its constructor and returns no form instruction. It
 * offers users only an informational action naming the assignment's entity, and gives
 * administrators no actions.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.CoreSteps
{
	public class CustomFormData
	{
		public string FlowId { get; set; }

		public string StepId { get; set; }

		public string ServiceName { get; set; }

		public string NameSpace { get; set; }

		public DataDescription[] StepInputData { get; set; }

		public CodeMethodDefinition[] ResultMethods { get; set; }
        public string ExternalFormReferenceId { get; set; }
    }

	[Writable]
	public class NoFormAssignmentHandler : AbstractCustomFormAssignmentHandler
	{
		/// <summary>
		/// These ids are marked WritableValue. The parameterless constructor leaves all four of
		/// them null.
		/// </summary>
		[WritableValue]
		private readonly string _flowId;
		[WritableValue]
		private readonly string _stepId;
		[WritableValue]
		private readonly string _flowTrackingId;
		[WritableValue]
		private readonly string _stepTrackingId;

		public NoFormAssignmentHandler(string flowId, string stepId, string flowTrackingId, string stepTrackingId)
		{
			_flowId = flowId;
			_stepId = stepId;
			_flowTrackingId = flowTrackingId;
			_stepTrackingId = stepTrackingId;
		}

		public NoFormAssignmentHandler()
		{
		}

		public override string FlowId => _flowId;

		public override string StepId => _stepId;

		public override string FlowTrackingId => _flowTrackingId;

		public override string StepTrackingId => _stepTrackingId;

		/// <summary>
		/// This is always null because this handler has no form to show.
		/// </summary>
		public override IFormInstructionWithStepTrackingId Instruction => null;

		public override BaseActionType[] GetAssignmentActions(ServiceLayer.Utilities.AbstractUserContext userContext, Assignment assignment)
		{
			// The only user action displays a string naming the entity. For example, an entity
			// named Invoice shows "External System Interaction: Invoice".
			return new BaseActionType[] { new DisplayStringAction("Show Info", "", "External System Interaction: " + assignment.EntityName) };
		}

		public override string GetEntityShortName(Assignment assignment)
		{
			return assignment.EntityName;
		}

		public override BaseActionType[] GetAdministrationActions(ServiceLayer.Utilities.AbstractUserContext userContext, Assignment assignment)
		{
			// Administrators get an empty action list for these assignments.
			return new BaseActionType[0];
		}

	}
}
