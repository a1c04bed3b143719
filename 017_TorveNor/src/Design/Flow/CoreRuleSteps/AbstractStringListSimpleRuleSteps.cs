/*
 * Rule steps that test a string list (the anchor) against a single string or a second string list,
 * each delegating the test to a matching method on the inherited steps helper and passing its
 * CaseInsensitive flag. Every step builds its designer text from a verb (GetVerbInfo) and a value
 * part (GetValueInfo). The value part gets an "[Ignore Case] " prefix only when the step is
 * case-insensitive and the DesignerSettings module setting ShowCaseIndicatorsInRuleText is on. The
 * at-position step adds an Int32 "position" input. The count steps keep a stored Number;
 * fixed-count subclasses preset it and hide it from the property grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
	[AutoRegisterRuleStep("List Contains At Position", typeof(String), true, "List", OldCategory = new string[] { "Text Rules" })]
	public class StringListContainsAtPositionRuleStep: AbstractStringStep
	{
		// The at-position step derives from AbstractStringStep rather than AbstractStringListStep,
		// so its "value" input is one string while Run still reads the anchor as a string array.
		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "List Contains";
		}

		public override string GetValueInfo(IInputMapping[] mappings)
		{
			// Each part is looked up by its input name, and a null mappings array is treated as
			// empty. A missing mapping leaves its part null, which interpolates as empty, so only
			// "value" mapped as x gives "x at position ".
			string primary = null;
			IInputMapping primaryMapping =
				(mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && "value" == m.InputDataName);
			if (primaryMapping != null)
			{
				primary = this.GetValueInfo(primaryMapping);
			}
			string position = null;
			IInputMapping positionMapping =
				(mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && "position" == m.InputDataName);
			if (positionMapping != null)
			{
				position = this.GetValueInfo(positionMapping);
			}
			// The indicator needs both the step flag and the designer setting. With value x,
			// position 2 and both on, the text is "[Ignore Case] x at position 2".
			if (CaseInsensitive && ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText)
				primary = "[Ignore Case] " + primary;

			return $"{primary} at position {position}";
		}

		public override bool Run(RuleStepExecutionData data)
		{
			// The "position" key read here must stay the same as the name declared in InputData
			// and DefaultInputs below, and as the one searched for in GetValueInfo.
			String value = data.GetData<String>("value");
			string[] anchor = data.GetData<string[]>(ANCHOR_DATA_NAME);
            Int32 position = data.GetData<Int32>("position");
			return steps.StringListContainsAtPositionCaseSensitive(anchor, value, position, CaseInsensitive);
		}

		public override DataDescription[] InputData
		{
			get
			{
				// Copies the base descriptions into a new list before adding "position", so the
				// array returned by base.InputData is not changed.
				return new List<DataDescription>(base.InputData)
				{
					new DataDescription(new QuameVex(typeof(Int32)), "position", false, false, false)
				}.ToArray();
			}
		}

		public override IInputMapping[] DefaultInputs
		{
			get
			{
				// Adds a constant mapping for "position" next to the base defaults, so a newly
				// placed step has one mapping for every declared input.
				return new List<IInputMapping>(base.DefaultInputs)
				{
					new ConstantInputMapping("position", typeof(Int32).FullName, false, null, true, false)
				}.ToArray();
			}
		}
	}

	[AutoRegisterRuleStep("List Contains All", typeof(String), true, "List", OldCategory = new string[] { "Text Rules" })]
	public class StringListContainsAllRuleStep: AbstractStringListStep
	{
		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "List Contains All";
		}

		public override string GetValueInfo(IInputMapping[] mappings)
		{
			// Shares the prefix rule with the other list steps: the "[Ignore Case] " prefix
			// appears only when the setting is on and the step is case-insensitive. Otherwise the
			// base value text is returned unchanged.
			if (ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText)
				return (this.CaseInsensitive ? "[Ignore Case] " : "") + base.GetValueInfo(mappings);

			return base.GetValueInfo(mappings);
		}

		public override bool Run(RuleStepExecutionData data)
		{
			String[] value = data.GetData<String[]>("value");
			String[] anchor = data.GetData<String[]>(ANCHOR_DATA_NAME);
			return steps.StringListContainsAllCaseSensitive(anchor, value, CaseInsensitive);
		}
	}

    [AutoRegisterRuleStep("List Contains More Than One", typeof(String), true, new string[] { "List", "Multiple Item Rules" }, OldCategory = new string[] { "Text Rules" })]
	public class StringListContainsMoreThanOneRuleStep: AbstractStringListStep
	{
		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "List Contains More Than One";
		}

		public override string GetValueInfo(IInputMapping[] mappings)
		{
			if (ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText)
				return (this.CaseInsensitive ? "[Ignore Case] " : "") + base.GetValueInfo(mappings);

			return base.GetValueInfo(mappings);
		}

		public override bool Run(RuleStepExecutionData data)
		{
			String[] value = data.GetData<String[]>("value");
			String[] anchor = data.GetData<String[]>(ANCHOR_DATA_NAME);
			return steps.StringListContainsMoreThanOneCaseSensitive(anchor, value, CaseInsensitive);
		}
	}

    /// <summary>
    /// Tests whether the anchor contains a given number of the items in the value list. The count
    /// comes from the stored Number property, not from a flow input.
    /// </summary>
    [AutoRegisterRuleStep("List Contains Number Of Other List", typeof(String), true, new string[] { "List", "Multiple Item Rules" }, OldCategory = new string[] { "Text Rules" })]
	[Writable]
	public class StringListContainsCountRuleStep: AbstractStringListStep, IValidationSource
	{
		// Backing field for Number. WritableValue marks it for the Writable configuration storage,
		// and GetValueInfo and Run read the field directly.
		[WritableValue]
		private Int32 number;
		[PropertyClassification(0, "Number", new string[] { "Settings" })]
		public virtual Int32 Number
		{
			get
			{
				return this.number;
			}
			// After storing the value, the setter raises a change notification and invalidates the
			// verb info so the "N Of ..." designer text is rebuilt.
			set
			{
				this.number = value;
				this.OnPropertyChanged("Number");
                this.InvalidateVerbInfo();
            }
		}

		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "List Contains";
		}

		public override string GetValueInfo(IInputMapping[] mappings)
		{
            // With Number 3 and a base value text of "tags", the result is "3 Of tags", or
            // "[Ignore Case] 3 Of tags" when the indicator applies.
            return (this.CaseInsensitive && ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText ? "[Ignore Case] " : string.Empty)
				+ this.number.ToString() + " Of " + base.GetValueInfo(mappings);

        }

		public override bool Run(RuleStepExecutionData data)
		{
			String[] value = data.GetData<String[]>("value");
			String[] anchor = data.GetData<String[]>(ANCHOR_DATA_NAME);
			// Passes the stored count with the two lists. Both arrays come straight from the
			// execution data.
			return steps.StringListContainsCountCaseSensitive(anchor, value, this.number, CaseInsensitive);
		}

		// Reports issues to the designer validation through IValidationSource. Only a negative
		// number produces an issue, and it is fatal and attached to the Number property; zero
		// passes.
		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			if (this.number < 0)
			{
				issues.Add(new ValidationIssue(this, "Number must be greater than 0", null, BreakLevel.Fatal, "Number"));
			}
			return issues.ToArray();
		}
	}

	[AutoRegisterRuleStep("List Contains Two Of", typeof(String), true, new string[] {"List", "Multiple Item Rules"}, OldCategory = new string[] { "Text Rules" })]
	public class StringListContainsTwoRuleStep: StringListContainsCountRuleStep
	{
		// Sets the count through the virtual property, so the change notification and verb
		// invalidation run just as they do for a user edit. The Three, Four and Five variants
		// follow the same pattern with their own counts.
		public StringListContainsTwoRuleStep()
		{
			this.Number = 2;
		}

		// Hides Number from the property grid, so the preset count is not shown there for editing.
		// Reads and writes still go to the base property.
		[PropertyHidden]
		public override Int32 Number
		{
			get
			{
				return base.Number;
			}
			set
			{
				base.Number = value;
			}
		}
	}

	[AutoRegisterRuleStep("List Contains Three Of", typeof(String), true, new string[] {"List", "Multiple Item Rules"}, OldCategory = new string[] { "Text Rules" })]
	public class StringListContainsThreeRuleStep: StringListContainsCountRuleStep
	{
		public StringListContainsThreeRuleStep()
		{
			this.Number = 3;
		}

		[PropertyHidden]
		public override Int32 Number
		{
			get
			{
				return base.Number;
			}
			set
			{
				base.Number = value;
			}
		}
	}

	[AutoRegisterRuleStep("List Contains Four Of", typeof(String), true, new string[] {"List", "Multiple Item Rules"}, OldCategory = new string[] { "Text Rules" })]
	public class StringListContainsFourRuleStep: StringListContainsCountRuleStep
	{
		public StringListContainsFourRuleStep()
		{
			this.Number = 4;
		}

		[PropertyHidden]
		public override Int32 Number
		{
			get
			{
				return base.Number;
			}
			set
			{
				base.Number = value;
			}
		}
	}

	[AutoRegisterRuleStep("List Contains Five Of", typeof(String), true, new string[] { "List", "Multiple Item Rules" }, OldCategory = new string[] { "Text Rules" })]
	public class StringListContainsFiveRuleStep: StringListContainsCountRuleStep
	{
		public StringListContainsFiveRuleStep()
		{
			this.Number = 5;
		}

		[PropertyHidden]
		public override Int32 Number
		{
			get
			{
				return base.Number;
			}
			set
			{
				base.Number = value;
			}
		}
	}

	[AutoRegisterRuleStep("List Contains Any", typeof(String), true, "List", OldCategory = new string[] { "Text Rules" })]
	public class StringListContainsAnyRuleStep: AbstractStringListStep
	{
		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "List Contains Any";
		}

		public override string GetValueInfo(IInputMapping[] mappings)
		{
			if (ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText)
				return (CaseInsensitive ? "[Ignore Case] " : "") + base.GetValueInfo(mappings);

			return base.GetValueInfo(mappings);
		}

		public override bool Run(RuleStepExecutionData data)
		{
			String[] value = data.GetData<String[]>("value");
			String[] anchor = data.GetData<String[]>(ANCHOR_DATA_NAME);
			return steps.StringListContainsAnyCaseSensitive(anchor, value, CaseInsensitive);
		}
	}

	/// <summary>
	/// Compares one string against the anchor list, like the at-position step. Unlike the other
	/// steps in this file it has no AutoRegisterRuleStep attribute.
	/// </summary>
	public class StringListDoesNotContainRuleStep: AbstractStringStep
	{
		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "List Does Not Contain";
		}

		public override string GetValueInfo(IInputMapping[] mappings)
		{
			if (ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText)
				return (CaseInsensitive ? "[Ignore Case] " : "") + base.GetValueInfo(mappings);

			return base.GetValueInfo(mappings);
		}

		public override bool Run(RuleStepExecutionData data)
		{
			String value = data.GetData<String>("value");
			String[] anchor = data.GetData<String[]>(ANCHOR_DATA_NAME);
			// The value is one string here, while the anchor is read as a string array.
			return steps.StringListDoesNotContainCaseSensitive(anchor, value, CaseInsensitive);
		}
	}

	[AutoRegisterRuleStep("List Does Not Contain All", typeof(String), true, "List", OldCategory = new string[] { "Text Rules" })]
	public class StringListDoesNotContainAllRuleStep: AbstractStringListStep
	{
		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "List Does Not Contain All";
		}

		public override string GetValueInfo(IInputMapping[] mappings)
		{
			if (ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText)
				return (CaseInsensitive ? "[Ignore Case] " : "") + base.GetValueInfo(mappings);

			return base.GetValueInfo(mappings);
		}

		// Both inputs are string lists. The All and Any variants differ only in which helper
		// method receives them.
		public override bool Run(RuleStepExecutionData data)
		{
			String[] value = data.GetData<String[]>("value");
			String[] anchor = data.GetData<String[]>(ANCHOR_DATA_NAME);
			return steps.StringListDoesNotContainAllCaseSensitive(anchor, value, CaseInsensitive);
		}
	}

	[AutoRegisterRuleStep("List Does Not Contain Any", typeof(String), true, "List", OldCategory = new string[] { "Text Rules" })]
	public class StringListDoesNotContainAnyRuleStep: AbstractStringListStep
	{
		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "List Does Not Contain Any";
		}

		public override string GetValueInfo(IInputMapping[] mappings)
		{
			if (ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText)
				return (CaseInsensitive ? "[Ignore Case] " : "") + base.GetValueInfo(mappings);

			return base.GetValueInfo(mappings);
		}

		public override bool Run(RuleStepExecutionData data)
		{
			String[] value = data.GetData<String[]>("value");
			String[] anchor = data.GetData<String[]>(ANCHOR_DATA_NAME);
			return steps.StringListDoesNotContainAnyCaseSensitive(anchor, value, CaseInsensitive);
		}
	}
}
