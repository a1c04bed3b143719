/*
 * Lets a flow branch on a rule that is tied to one step. The first read of RuleId, once Flow and
 * FlowStep are set, creates and saves a hidden rule registration whose id joins the flow id and
 * step id with a dot. Run evaluates that rule against the latest flow state and maps the boolean
 * to a True or False outcome. BeforeWrite keeps the registration name and folder aligned with the
 * step, and export ships the registration with the flow. FlowAwareRuleBehavior splits the id back
 * apart to build the rule's inputs from the owning flow's data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;

using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow
{
	[Writable]
	[ShapeImageAndColorProvider(null, "flow step images|rule.svg")]
	[AutoRegisterStep("Flow Aware Rule", "Designer Entities", "Rules")]
	public class FlowRuleStep : BaseFlowAwareStep, ISyncStep, IExportable, IStepWithDefaultShapeSettings, IBeforeWrite
	{
		public FlowStepShapeSettings DefaultShapeSettings
		{
			get
			{
				var defaults = new FlowStepShapeSettings();
				RunRuleFlowStep.SetupRuleDefaults(defaults);
				return defaults;
			}
		}
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				// These two names must match the ResultData values Run returns.
				return new OutcomeScenarioData[] { new OutcomeScenarioData("True"), new OutcomeScenarioData("False") };
			}
		}

		public ResultData Run(StepStartData data)
		{
			// Uses the ruleId field rather than the RuleId property, so running never triggers
			// rule creation.
			var result = RuleEngine.RunRule(ruleId, FlowEngine.GetFlowTrackingData(data.FlowTrackingID).LastFlowStateData.ToDataPairs());
			if (result == null)
				throw new LoggedException("No result from rule");

			// Only a boolean result is accepted; any other type or a null ends the step with a
			// logged exception.
			if (!(result is Boolean))
				throw new LoggedException("Result is wrong type");

			if ((Boolean)result)
				return new ResultData("True");
			return new ResultData("False");
		}

		[PropertyClassification("Rule")]
		public string RuleId
		{
			get
			{
				// Reading this property has a storage side effect the first time; for example,
				// flow "F1" and step "S3" with step name "Check" saves a hidden registration
				// "Check (F1.S3)" with id "F1.S3".
				if (ruleId == null && Flow != null && FlowStep != null)
				{
					ruleId = Flow.Id + "." + FlowStep.Id;

					Rule rule = new Rule();
					rule.Name = FlowStep.Name;
					rule.Id = ruleId;
					rule.SetRuleBehaviorType(typeof(FlowAwareRuleBehavior));					
					var registration = new ElementRegistration();
					registration.ComponentRegistrationId = ruleId;
					registration.Hidden = true;
					registration.Name = rule.Name + " (" + ruleId + ")";
					// The registration is placed in the flow's own folder so it moves with the
					// flow's entity.
					registration.EntityFolderID = Flow.Source.EntityFolderID;
					registration.ElementAttribute = new ElementType[] { ElementType.Rule };
					registration.BehaviorType = rule.BehaviorType;
					ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(),
						registration, WritableHelper.Write(rule));
				}
				return ruleId;
			}
			set
			{
				ruleId = value;
			}
		}

		public IORMEntity[] GetExportEntities(IORMEntity[] entities)
		{
			// The incoming entities are not consulted; the result is the rule registration alone,
			// or an empty array when there is no id or no stored registration.
			if (ruleId != null)
			{
				var r = new ORM<ElementRegistration>().Fetch(ruleId);
				if (r != null)
					return new IORMEntity[] { r };
			}
			return new IORMEntity[0];
		}

		[WritableValue]
		private string ruleId;
		ElementRegistration er;
		public void BeforeWrite()
		{
			try
			{
				if (ruleId != null)
				{
					if (er == null)
						er = new ORM<ElementRegistration>().Fetch(ruleId);
					// An update is stored only when the name no longer starts with the step name
					// or the folder differs, which avoids a write on every save.
					if (er != null && Flow != null && Flow.Source != null && FlowStep != null &&
						((er.Name != null && !er.Name.StartsWith(FlowStep.Name)) || er.EntityFolderID != Flow.Source.EntityFolderID))
					{
						er.Name = FlowStep.Name + " (" + ruleId + ")";
						er.EntityFolderID = Flow.Source.EntityFolderID;
						er.Store();
					}
				}
			}
			catch (Exception)
			{
				// Failures are logged as a warning and not rethrown, so keeping names in sync
				// never blocks the step from being written.
				new Log("Rule Step").Warn("could not update name of flow rule step flow");
			}
		}
	}

	public class FlowAwareRuleBehavior : DefaultRuleBehavior
	{
		public override string Name
		{
			get
			{
				return "Flow Aware Rule Behavior";
			}
		}
		/// <summary>
		/// Inputs, type and outputs are all derived from the flow, so none of these settings can be
		/// changed by users or called directly as a service.
		/// </summary>
		public override bool IsUserSettable
		{
			get
			{
				return false;
			}
		}

		public override DataDescription[] ProcessInputDeclaration(Rule flow, DataDescription[] inputData)
		{
			List<FlowStep> sourceFlowStepSelections = new List<FlowStep>();
			string[] flowIdAndStepId;
			// Ids without a dot are not flow-bound, so no candidates are found and the declared
			// inputs are returned unchanged.
			if (flow.Id != null && flow.Id.Contains("."))
			{
				flowIdAndStepId = flow.Id.Split('.');
				List<TorveNor.Design.Flow.Flow> sourceFlows = TorveNor.Design.Flow.Service.FlowEditService.GetAllFlows(flowIdAndStepId[0], false);
				TorveNor.Design.Flow.Flow flowIAmEditing = TorveNor.Design.Flow.Service.BaseEditService<TorveNor.Design.Flow.Flow, TorveNor.Design.Flow.FlowStep>.GetFlowIAmEditing(flowIdAndStepId[0]);
				if (sourceFlows == null)
				{
					new Log("Flow Engine").Warn("Collection sort/filter step: Could not find flow " + flowIdAndStepId[0]);
					return inputData;
				} 
				else
				{
					// Candidates are added in priority order: the exact step in the editing copy
					// and then in the saved flows, then the first end step, then the last step of
					// each; the first candidate decides the base data.
					if (flowIAmEditing != null && flowIAmEditing.GetStepById(flowIdAndStepId[1]) != null) 
					{
						sourceFlowStepSelections.Add(flowIAmEditing.GetStepById(flowIdAndStepId[1]));
					}
					foreach (TorveNor.Design.Flow.Flow sourceFlow in sourceFlows) 
					{
						var step = sourceFlow.GetStepById(flowIdAndStepId[1]);
						if (step != null) 
						{
							sourceFlowStepSelections.Add(step);
						}
					}
					if (flowIAmEditing != null) 
					{
						sourceFlowStepSelections.Add(flowIAmEditing.GetStepsOfType(typeof(EndStep)).FirstOrDefault());
					}
					foreach (TorveNor.Design.Flow.Flow sourceFlow in sourceFlows) 
					{
						var steps = sourceFlow.GetStepsOfType(typeof(EndStep));
						if (steps.FirstOrDefault() != null) 
						{
							sourceFlowStepSelections.Add(steps.FirstOrDefault());
						}
					}
					if (flowIAmEditing != null) 
					{
						sourceFlowStepSelections.Add(flowIAmEditing.Steps.LastOrDefault());
					}
					foreach (TorveNor.Design.Flow.Flow sourceFlow in sourceFlows) 
					{
						var step = sourceFlow.Steps.LastOrDefault();

						if (step != null) 
						{
							sourceFlowStepSelections.Add(step);
						}
					}
				}
			}
			if (sourceFlowStepSelections.Count == 0)
			{
				new Log("Flow Engine").Warn(string.Format("Could not find any steps in the parent flow"));
				return inputData;
			}
			// The end-step and last-step lookups can add nulls, so those are dropped before the
			// candidates are used.
			sourceFlowStepSelections.RemoveAll(a => (a == null));
			var rei = new List<DataDescription>();
			foreach (var sourceStepNow in sourceFlowStepSelections) 
			{
				rei.AddRange(sourceStepNow.InputData);
			}
			var newDataDescriptions = new List<DataDescription>(inputData);
			string[] allNames = (from i in newDataDescriptions select i.Name).ToArray();
			FlowStep[] dataProducers = null;
			var baseData = TorveNor.Design.Flow.Service.FlowEditService.GetDataDescriptionForFlowAndStep((sourceFlowStepSelections.First().Flow.Id), (sourceFlowStepSelections.First().FlowStepId), out dataProducers, true);

			// Declared inputs win on name clashes; for example, declared "Amount" plus base
			// "Amount" and "Customer" yields the declared Amount and the base Customer.
			newDataDescriptions.AddRange(
				baseData.Where(dd => !allNames.Contains(dd.Name)));
			return newDataDescriptions.ToArray();
		}

		public override bool AllowUserToEditRuleInputData
		{
			get
			{
				return false;
			}
		}

		public override bool CanChangeBehavior
		{
			get
			{
				return false;
			}
		}

		public override bool CanChangeRuleType
		{
			get
			{
				return false;
			}
		}

		public override bool CanChangeOutputData
		{
			get
			{
				return false;
			}
		}

		public override bool AllowDirectServiceCall
		{
			get
			{
				return false;
			}
		}
	}
}
