/*
 * Defines a hidden rule behavior whose rule id is another element's id plus ".enabledRule" and
 * whose job is to report whether that element is enabled. It strips the suffix, looks up the
 * target's registration and, depending on whether the target is registered as a rule, a flow or
 * neither (treated as matrix rules), takes its inputs from the target and forwards input
 * processing to the target's own behavior. The behavior locks the rule down: it is not
 * user-settable, its type and behavior cannot change, and it cannot have actions.
 * EnsureEnabledRule creates and saves this rule's hidden registration once per target.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow;
[Writable]
public class EnabledRuleBehavior : DefaultRuleBehavior
{
	public override string Name
	{
		get
		{
			return "Enabled Rule";
		}
	}

	public override string GetUserMessage(Rule r)
	{
		return "Return true if the flow/rule is enabled";
	}

	public override bool IsUserSettable
    {
		get
        {
			return false;
        }
    }

	/// <summary>
	/// Builds inputs from the target element. Stripping ".enabledRule" from "abc.enabledRule" gives
	/// "abc"; when a name repeats, the first occurrence wins. If there is no registration, the
	/// result is an empty array.
	/// </summary>
	public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
	{
		var entityId = r.Id.Replace(".enabledRule", "");
		var registration = orm.Fetch(entityId);
		var input = new List<DataDescription>();
		if (registration != null)
        {
			if (registration.ElementAttribute.Contains(ElementType.Rule))
            {
				foreach (var data in RuleEngine.LoadRuleByID(entityId, false, true).GetFlowInputs())
				{
					if (input.FirstOrDefault(dd => dd.Name == data.Name) == null)
					{
						input.Add(data);
					}
				}
			}
			else if (registration.ElementAttribute.Contains(ElementType.Flow))
            {
				// Gathers inputs from every flow returned for the id, so the combined inputs cover
				// all of them.
				foreach (var flow in FlowEditService.GetAllFlows(entityId, true))
                {
					foreach (var data in flow.GetFlowInputs())
                    {
						if (data.Name != "System Constants" && data.Name != "System Constants" && input.FirstOrDefault(dd => dd.Name == data.Name) == null)
                        {
							input.Add(data);
                        }
                    }
                }
            }
			else
            {
				// Registrations that are neither rule nor flow are treated as matrix rules.
				foreach (var rule in MatrixRuleEditService.GetAllMatrixRules(entityId))
				{
					var ivdList = rule.GetAllInputData().ToList();
					foreach (var data in ivdList)
					{
						if (data.Name != "System Constants" && data.Name != "System Constants" && input.FirstOrDefault(dd => dd.Name == data.Name) == null)
						{
							input.Add(data);
						}
					}
				}
            }
		}
		return input.ToArray();
	}

	/// <summary>
	/// Lets the target's own behavior prepare the incoming values first, so they match what the
	/// target expects, then runs the base processing.
	/// </summary>
	public override void ProcessInputValues(Rule r, FlowStateData data)
	{
		var entityId = r.Id.Replace(".enabledRule", "");
		var registration = orm.Fetch(entityId);
		if (registration != null)
		{
			if (registration.ElementAttribute.Contains(ElementType.Rule))
			{
				var rule = RuleEngine.LoadRuleByID(entityId, false, true);
				rule.GetRuleBehavior().ProcessInputValues(rule, data);
			}
			else if (registration.ElementAttribute.Contains(ElementType.Flow))
			{
				var flow = FlowEngine.LoadFlowByID(entityId, false, true);
				flow.GetFlowBehavior().ProcessInputValues(flow, data);
			}
			else
			{
				var rule = MatrixRuleEngine.GetMatrixRuleById(entityId);
				rule.GetBehavior().ProcessInputValues(rule, data);
			}
		}
		base.ProcessInputValues(r, data);
	}

	/// <summary>
	/// Forces the rule to be a logical rule with actions disabled whenever this behavior is
	/// assigned.
	/// </summary>
	public override void OnBehaviorAssigned(Rule r)
	{
		r.RuleType = RuleType.LogicalRule;
		r.AllowActions = false;
		base.OnBehaviorAssigned(r);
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
	public override bool ShowEnabledCapabilities
	{
		get
		{
			return false;
		}
	}
	public override bool CanAllowActions
	{
		get
		{
			return false;
		}
	}
	public override bool CanLoadSampleSet
	{
		get
		{
			return false;
		}
	}

	public override bool AllowUserToEditRuleInputData
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Static and shared by all instances; used to fetch the target's registration by id.
	/// </summary>
	private static ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
	/// <summary>
	/// Idempotent: returns the existing registration for forEntityId + ".enabledRule" if there is
	/// one. Otherwise it builds a rule using this behavior and a hidden registration in the given
	/// folder, then saves both under the current user's context, with the rule serialized as the
	/// configuration data.
	/// </summary>
	internal static ElementRegistration EnsureEnabledRule(string forEntityName, string forEntityId, string folderId)
	{
		var id = forEntityId + ".enabledRule";
		var registration = ElementRegistrationUtils.Fetch(id);
		if (registration != null)
        {
			return registration;
		}
		var name = forEntityName + " Enabled Rule";
		var enabled = new Rule();
		enabled.Name = name;
		enabled.SetRuleBehaviorType(typeof(EnabledRuleBehavior));
		registration =  new ElementRegistration
		{
			EntityFolderID = folderId,
			Name = name,
			ComponentRegistrationId = id,
			ElementAttribute = new[] { ElementType.Rule },
			Hidden = true
		};
		TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), registration, TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Write(enabled));
		return registration;
	}
}
