using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow
{

	/// <summary>
	/// An abstract base class for UnitTest behaviors. There should not be customer use for
	/// this.  Look at the UnitTestRuleBehavior for an example of customizing your own
	/// behaviors. 
	/// </summary>
	
	public abstract class AbstractUnitTestEvaluationRuleBehavior : DefaultRuleBehavior
	{
		/// <summary>
		/// Every editor option is turned off, so users cannot reshape unit-test rules or call them
		/// directly as a service.
		/// </summary>
		public override bool IsUserSettable => false;
		public override bool ShowOrder => false;
		public override bool ShowEnabledCapabilities => false;
		public override bool ShowTestingOptions => false;
		public override bool CanAllowActions => false;
		public override bool CanLoadSampleSet => false;
		public override bool CanChangeBehavior => false;
		public override bool AllowUserToEditRuleInputData => false;
		public override bool CanChangeRuleType => false;
		public override bool AllowDirectServiceCall => false;
		public override bool CanChangeOutputData => false;


		// This message will be placed on the inspector to give the user some guidance about how to 
		// write the rule for a unit test. 
		public override string GetUserMessage(Rule r)
		{
			return "Use this rule to evaluate results. It should 'Return True' to confirm an expected result but will report 'Failed' if left empty.";
		}

		public override void OnBehaviorAssigned(Rule r)
		{
			// Actions are disabled before the base assignment runs, so a unit-test rule never
			// takes actions.
			r.AllowActions = false;
			base.OnBehaviorAssigned(r);
		}
	}

	/// <summary>
	/// This is the standard UnitTestRuleBehavior. GetUserMessage tells users how to write their rules,
	/// and ProcessInputDeclaration adds the data available at the tested flow step to the rule's input.
	/// </summary>
	public class UnitTestRuleBehavior : AbstractUnitTestEvaluationRuleBehavior
	{
		public override string Name => "Unit Test Rule";
		public override string GetUserMessage(Rule r)
		{
			return "Return 'True' if this Unit Test Passes.  This rule will run before the step executes.";
		}

		public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
		{
			var temp = new List<DataDescription>(inputData ?? new DataDescription[0]);
			// Ids of the form "flowId.stepName" pull in the data available at that step; other ids
			// keep only the given inputs.
			if (r.Id != null && r.Id.Contains('.'))
			{
				
				var parts = r.Id.Split('.');
				var flowId = parts[0];
				// Only the first two dot-separated parts are used, so "a.b.c" is read as flow "a"
				// and step "b".
				var stepName = parts[1];
				FlowStep[] lastSteps = null;
				var allNames = (inputData ?? new DataDescription[0]).Select(i => i.Name).ToArray();

				// Step data whose name already appears in the inputs, or that is a flow constant,
				// is left out, so each name occurs once.
				temp.AddRange(FlowEditService.GetDataDescriptionForFlowAndStep(flowId, stepName, out lastSteps, true).Where(dd => !allNames.Contains(dd.Name) && !Flow.IsConstantName(dd.Name)));
			}

			return temp.ToArray();
		}
	}
}
