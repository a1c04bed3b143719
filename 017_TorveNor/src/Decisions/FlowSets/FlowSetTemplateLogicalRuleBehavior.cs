/*
 * Base behavior for flow-set template rules, tying each rule to the data of its flow-set folder.
 * SyncRuleOutputs is the core. It migrates legacy behavior types, copies the folder's output type
 * onto the rule, and picks the rule type from the behavior and the output type. Load, validation
 * and save each run the sync and ignore its failures, while input declaration appends the folder's
 * flow inputs. Flags lock the rule type, behavior, output data and actions against user change.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer;
using System.Security.Cryptography.X509Certificates;
using TorveNor.Design.Flow.Service.Debugging;

namespace Decisions.FlowSets
{
	/// <summary>
	/// This Behavior is a generic wrapper to ground control for the various FlowSet behaviors
	/// </summary>
	public class FlowSetTemplateLogicalRuleBehavior : DefaultRuleBehavior, ISaveAwareRuleBehavior, IContextProviderRuleBehavior,
                                                    IUnitTestsProvider
	{

		#region Spark Basic Behavior

		public override string GetUnitTestFolderId(Rule f)
		{
			return RuleSetUtility.GetUnitTestFolderForRule(f);
		}

		public UnitTest[] GetUnitTests(ElementRegistration reg)
		{
			// Only unit tests whose extension type is RuleUnitTestData are kept.
			return RuleSetUtility.GetUnitTests(reg).Where(s => s.GetExtensionType() == typeof(RuleUnitTestData)).ToArray();
		}

		/// <summary>
		/// Blends reflection over the rule with reflection over outcome path data. The truth-table
		/// subclasses swap in first-match data instead.
		/// </summary>
		public virtual IContextProvider GetContextProvider(Rule rule)
		{
			ReflectionContextProvider typeInfo = new ReflectionContextProvider(rule);
			BlenderContextProvider blend = new BlenderContextProvider();
			blend.AddProvider(typeInfo);
			blend.AddProvider(new ReflectionContextProvider(new OutcomePathData(rule)));
			return blend;
		}

		public override bool AllowUserToEditRuleInputs(Rule r)
		{
			FlowSetTemplateFolderData info = RuleSetUtility.GetDataForRule(r);
			// Inputs are editable only for rules whose folder data exists and is of the
			// parameterized type.
			return info != null && info.FlowSetType == FlowSetTemplateType.Parameterized;
		}

		public override bool CanChangeOutputData => false;



		public override bool CanChangeRuleType => false;
		public override bool IsUserSettable => false;
		public override bool CanChangeBehavior => false;
		public override bool ShowOrder => true;
		public override bool CanAllowActions => false;

		public override void OnBehaviorAssigned(Rule r)
		{

			r.AllowActions = false;
			base.OnBehaviorAssigned(r);
		}

		public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
		{
			// The given inputs come first, then the folder inputs. A null list yields only the
			// folder inputs, missing folder data yields only the given ones, and duplicates are
			// kept.
			List<DataDescription> myReturnData = new List<DataDescription>();
			if(inputData != null) { myReturnData.AddRange(inputData); }
			FlowSetTemplateFolderData myASV = RuleSetUtility.GetDataForRule(r);
			if (ArrayUtilities.IsNotEmpty(myASV?.FlowInputs))
			{
				myReturnData.AddRange(myASV.FlowInputs.Select(d => d.ToDataDescription()));
			}

			return myReturnData.ToArray();
		}


		/// <summary>
		/// Call this to get the rule to conform to the data that is expected 
		/// </summary>
		/// <param name="rule"></param>
		/// <returns>Returns true if the outcomes changed</returns>
		public static bool SyncRuleOutputs(Rule rule)
		{
			// These are exact type checks. A plain flow-set behavior or logical template behavior
			// is switched to its data-return counterpart, while subclasses are left as they are.
			if (rule.GetRuleBehavior().GetType() == typeof(FlowSetRuleBehavior))
			{
				rule.SetRuleBehaviorType(typeof(FlowSetDataReturnRuleBehavior));
			}
			if (rule.GetRuleBehavior().GetType() == typeof(FlowSetTemplateLogicalRuleBehavior))
			{
				rule.SetRuleBehaviorType(typeof(FlowSetTemplateDataReturnRuleBehavior));
			}


			FlowSetTemplateFolderData myASV = RuleSetUtility.GetDataForRule(rule);
			// Without folder data nothing is synced and false is returned.
			if (myASV == null) return false;
			// Only an output type change sets this flag; rule type changes below are not reported.
			var rChanged = false;

			// Hierarchy rules are always logical, whatever the folder's output type.
			if (rule.GetRuleBehavior() is FlowSetHierarchyRule)
			{
				if (rule.RuleType != RuleType.LogicalRule)
				{
					rule.RuleType = RuleType.LogicalRule;
				}
			}
			else if (myASV.RuleOutputType != null)
			{
				if (rule.OverrideOutputType.GetTypeName() != myASV.RuleOutputType.GetTypeName())
				{
					rChanged = true;
					rule.OverrideOutputType = myASV.RuleOutputType;
				}

				if ((rule.GetRuleBehavior() is FlowSetInterceptorRule) || (rule.GetRuleBehavior() is FlowSetTemplateInterceptRule))
				{
					if (rule.RuleType != RuleType.LogicalRule)
					{
						rule.RuleType = RuleType.LogicalRule;
					}
				}
				else if ((rule.GetRuleBehavior() is FlowSetActionRuleBehavior) || (rule.GetRuleBehavior() is FlowSetTemplateActionRuleBehavior))
				{
					if (rule.RuleType != RuleType.ActionRule)
					{
						rule.RuleType = RuleType.ActionRule;
					}
				}
				else if (myASV.RuleOutputType is QuameVex && (myASV.RuleOutputType as QuameVex).ToNativeType() == typeof(bool))
				{
					if (rule.RuleType != RuleType.LogicalRule && !rule.IsTruthTable)
					{
						rule.RuleType = RuleType.LogicalRule;
					}
				}
				else
				{
					if (rule.RuleType != RuleType.DataReturnRule)
					{
						rule.RuleType = RuleType.DataReturnRule;
					}
				}
			}
			return rChanged;
		}


		/// <summary>
		/// Call this to get the rule to conform to the data that is expected 
		/// </summary>
		/// <param name="rule"></param>
		public static bool SyncRuleOutputs(MatrixRule rule)
		{
			FlowSetTemplateFolderData myASV = RuleSetUtility.GetDataForRule(rule);
			if (myASV == null) return false;
			// True when either type is missing; otherwise true only if the names differ, so two
			// types with the same name give false. The output type is overwritten and made single
			// either way.
			bool rChanged = rule.OutputType != null && myASV.RuleOutputType != null ? rule.OutputType.GetTypeName() != myASV.RuleOutputType?.GetTypeName() : true;
			rule.OutputType = myASV.RuleOutputType;
			rule.OutputArray = false;
			return rChanged;
		}


		public override void OnLoaded(Rule rule)
		{
			try
			{
				SyncRuleOutputs(rule);
			}
			catch
			{
			}
			base.OnLoaded(rule);
		}

		public override ValidationIssue[] RunRuleValidation(Rule rule)
		{
			try
			{
				SyncRuleOutputs(rule);
			}
			catch
			{
			}
			return base.RunRuleValidation(rule);
		}

		#endregion


		#region Spark Edit

		//  Apply Data from Business Rule
		public virtual void OnSave(ElementRegistration elementRegistration, Rule rule)
		{

			try
			{
				SyncRuleOutputs(rule);
			}
			catch { }


		}

		public virtual BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Rule rule)
		{
			return new BaseActionType[0];
		}

		#endregion

		#region FlowSet Edit

		public void ProcessAfterImport(ElementRegistration reg)
		{
			// Fills unit-test data for the imported element's component registration.
			TorveNor.Design.Flow.RuleSet.BootInitializers.PopulateForElementRegistrationIdForUnitTests.FillForElementRegistrationId(reg.ComponentRegistrationId);
		}

		#endregion

	}
}
