/*
 * Rule steps that inspect one anchor string at a given position, one comparing a single character
 * and one comparing a run of text, each delegating to a method on the inherited steps helper along
 * with its CaseInsensitive flag. Both add an Int32 "position" input and a constant default mapping
 * for it to the AbstractStringStep inputs. Both build designer text as "<value> at position
 * <position>", prefixed with "[Ignore Case] " when the step is case-insensitive and the designer
 * setting is on. ServiceLayer is written out in full because this file does not import
 * TorveNor.ServiceLayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
	[AutoRegisterRuleStep("Character Equals Character", typeof(String), false, new string[] { "Text Rules", "Character Rules" }, OldCategory = new string[] { "Text Rules" })]
	public class CharacterEqualsCharacterRuleStep: AbstractStringStep
	{
		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "Character equals";
		}

		public override string GetValueInfo(IInputMapping[] mappings)
		{
			// A null mappings array counts as empty. A part whose mapping is absent stays null and
			// renders as empty text, so value c at position 0 shows "c at position 0".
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
			if(CaseInsensitive && ServiceLayer.ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText)
				primary = "[Ignore Case] " + primary;

			return $"{primary} at position {position}";
		}

		public override bool Run(RuleStepExecutionData data)
		{
			// Position, value and anchor are passed to the helper in the order anchor, position,
			// value. The "position" key must match the name declared in InputData.
			String value = data.GetData<String>("value");
			Int32 position = data.GetData<Int32>("position");
			String anchor = data.GetData<String>(ANCHOR_DATA_NAME);
			return steps.IsCharacterEqualCaseSensitive(anchor, position, value, CaseInsensitive);
		}

		public override DataDescription[] InputData
		{
			get
			{
				// Builds a new list from the base descriptions and appends "position", so the base
				// array is not changed.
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
				// Adds a constant mapping for "position" beside the base defaults, so the new
				// input starts out mapped.
				return new List<IInputMapping>(base.DefaultInputs)
				{
					new ConstantInputMapping("position", typeof(Int32).FullName, false, null, true, false)
				}.ToArray();
			}
		}
	}

	[AutoRegisterRuleStep("Text Contained At Position", typeof(String), false, new string[] { "Text Rules", "Character Rules" }, OldCategory = new string[] { "Text Rules" })]
	public class TextContainedAtPositionRuleStep: AbstractStringStep
	{
		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "Text Contains";
		}

		// Builds the same "<value> at position <position>" text as the character step, under the
		// verb "Text Contains".
		public override string GetValueInfo(IInputMapping[] mappings)
		{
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
			if (CaseInsensitive && ServiceLayer.ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText)
				primary = "[Ignore Case] " + primary;

			return $"{primary} at position {position}";
		}

		public override bool Run(RuleStepExecutionData data)
		{
			String value = data.GetData<String>("value");
			Int32 position = data.GetData<Int32>("position");
			String anchor = data.GetData<String>(ANCHOR_DATA_NAME);
			// The text variant calls TextEqualsAtPositionCaseSensitive where the character step
			// calls IsCharacterEqualCaseSensitive. The inputs are the same.
			return steps.TextEqualsAtPositionCaseSensitive(anchor, position, value, CaseInsensitive);
		}

		public override DataDescription[] InputData
		{
            get
			{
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
				return new List<IInputMapping>(base.DefaultInputs)
				{
					new ConstantInputMapping("position", typeof(Int32).FullName, false, null, true, false)
				}.ToArray();
			}
		}
	}
}
