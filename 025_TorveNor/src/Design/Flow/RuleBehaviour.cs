/*
 * DefaultRuleBehavior is the base IRuleBehavior: it supplies permissive defaults that control how
 * a rule is shown, edited and tested in the designer, and hooks that subclasses may override to
 * adjust inputs, steps and validation. Its display name comes from the runtime type name. The
 * three Rewrite methods strip the rule's configured prefixes from sentence parts. Input
 * declarations are returned sorted by name. DefaultRuleWithFixedInputDataBehavior turns off
 * editing of rule input data and reports itself as not user settable.
 */
using System;
using System.Linq;

using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.Form;
using TorveNor.Design.Form.Validation;
using TorveNor.Design.ConfigurationStorage.Attributes;

using TorveNor.Utilities;
using TorveNor.Utilities.Collections;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Diagnostics;
using TorveNor.Utilities.Extensions;

namespace TorveNor.Design.Flow
{
    public class DefaultRuleBehavior : IRuleBehavior
	{
		public virtual string Name
		{
			// The name is derived from the runtime type, so each subclass gets its own name
			// without overriding this property.
			get { return StringUtils.SplitCamelCaseString(this.GetType().Name, false); }
		}

		public virtual string GetUserMessage(Rule r)
		{
			return null;
		}

		public virtual bool IsUserSettable
		{
			get 
			{ 
				return true;
			}
		}

		public virtual bool ShowOrder
		{
			get 
			{ 
				return false;
			}
		}

		public virtual bool ShowTestingOptions
		{
			get 
			{ 
				return true;
			}
		}

		public virtual RuleDesignerFeature[] VisibleDesignerFeatures
		{
			get 
			{
				
				// Starts from every RuleDesignerFeature value, so new enum members are visible by
				// default. Unittests and Integration are removed only when ShowTestingOptions is
				// false.
				RuleDesignerFeature[] all_options = Enum.GetValues(typeof(RuleDesignerFeature)).Cast<RuleDesignerFeature>().ToArray();

				if (!this.ShowTestingOptions)
				{
					all_options = all_options.Where((v) => 
						v != RuleDesignerFeature.Unittests &&
						v != RuleDesignerFeature.Integration).ToArray();
				}

				return all_options;
			}
		}

		public virtual bool ShowEnabledCapabilities
		{
			get 
			{ 
				return true;
			}
		}

		/// <summary>
		/// This property and OverrideRunUIClassName are not virtual, so a subclass cannot override
		/// them.
		/// </summary>
		public string OverrideDebugUIClassName
		{
			get 
			{ 
				return null;
			}
		}

		public string OverrideRunUIClassName
		{
			get
			{ 
				return null;
			}
		}

		/// <summary>
		/// Each prefix is removed wherever it occurs, not only at the start, one prefix after
		/// another in array order. For example, prefixes {"Is"} turn "IsThisIs" into "This". A null
		/// subject is returned as null.
		/// </summary>
		public string RewriteSubject(Rule r, string subject)
		{
			if (!ArrayUtilities.IsEmpty(r.PrefixesToRemove)) 
			{
				foreach (string pref in r.PrefixesToRemove) 
				{
					if (subject != null)
					{
						subject = subject.Replace(pref, "");
					}
				}
			}

			return subject;
		}

		public string RewriteVerb(Rule r, string verb)
		{

			if (!ArrayUtilities.IsEmpty(r.PrefixesToRemove)) 
			{
				foreach (string pref in r.PrefixesToRemove) 
				{
					if (verb != null)
					{
						verb = verb.Replace(pref, "");
					}
				}
			}
			return verb;
		}

		/// <summary>
		/// Strips prefixes exactly as RewriteSubject does. The step, anchorData and mappings
		/// arguments are not used.
		/// </summary>
		public string RewritePredicate(Rule r, IRuleStep step,DataDescription anchorData, IInputMapping[] mappings, string predicate)
		{
			if (!ArrayUtilities.IsEmpty(r.PrefixesToRemove)) 
			{
				foreach (string pref in r.PrefixesToRemove) 
				{
					if (predicate != null)
					{
						predicate = predicate.Replace(pref, "");
					}
				}
			}
			return predicate;
		}

		public virtual DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
		{
			// A null array becomes empty. Descriptions with a null Name sort as if their name were
			// empty, so they come first.
			return (inputData??new DataDescription[]{}).OrderBy((d) => d.Name ?? "").ToArray();
		}

		public virtual void ProcessInputValues(Rule r, FlowStateData data)
		{
		}

		public virtual DataDescription[] ProcessStepInputDeclaration(RuleStep step, DataDescription[] inputs)
		{
			return inputs;
		}

		public virtual DataDescription[] ProcessTreeInputDeclaration(Rule r, string path, DataDescription[] inputs)
		{
			return inputs;
		}

		public virtual bool AllowUserToEditRuleInputData 
		{
			get	
			{ 
				return true;
			}
		}

		/// <summary>
		/// Delegates to the property, so overriding AllowUserToEditRuleInputData also changes this
		/// per-rule answer.
		/// </summary>
		public virtual bool AllowUserToEditRuleInputs(Rule r)
		{
			return this.AllowUserToEditRuleInputData;
		}

		public virtual void OnBehaviorAssigned(Rule r)
		{
		}

		public virtual bool CanChangeBehavior
		{
			get { return true; }
		}

		public virtual bool CanChangeRuleType
		{
			get { return true; }
		}


		public virtual bool CanChangeOutputData
		{
			get { return true; }
		}

		public virtual bool CanChangeOutputVisibility
		{
			get { return true; }
		}

		public virtual bool AllowDirectServiceCall
		{
			get { return true; }
		}

		public virtual RuleOutputVisibility OutputVisibility
		{
			get { return RuleOutputVisibility.TrueAndFalse; }
		}

		public virtual string GetUnitTestFolderId(Rule r)
		{
			return null;
		}
		
		public virtual FlowStepToolboxInformation[] ProcessSteps(Rule r, DataDescription anchorData, string[] nodes, FlowStepToolboxInformation[] steps)
		{
			return steps;
		}

		public virtual ValidationIssue[] RunRuleValidation(Rule rule)
		{
			// Returns an empty array, never null, so callers can enumerate the result directly.
			return new ValidationIssue[] { };
		}

        public virtual string CreateGalleryImage => "behavior icons|rule-statement-if.svg";
        public virtual string CreateGalleryColor => "#25B825";
	}

	public class DefaultRuleWithFixedInputDataBehavior : DefaultRuleBehavior
	{
		/// <summary>
		/// Through the base AllowUserToEditRuleInputs, this also makes the per-rule check return
		/// false.
		/// </summary>
		public override bool AllowUserToEditRuleInputData
		{
			get
			{
				return false;
			}
		}

		public override bool IsUserSettable
		{
			get
			{
				return false;
			}
		}
	}
}
