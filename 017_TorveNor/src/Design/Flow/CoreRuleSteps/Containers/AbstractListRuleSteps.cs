/*
 * Three list rule steps that give AbstractListRuleStep a verdict per child result plus a fallback.
 * All returns false on the first failing child, Any returns true on the first passing child, and
 * None returns false on the first passing child. Otherwise EvaluateChild returns null and the
 * fallback from EvaluateDefault applies: true, false and true respectively.
 */
using System;

using TorveNor;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using Newtonsoft.Json;

namespace TorveNor.Design.Flow.CoreRuleSteps.Containers
{
	public sealed class AllListRuleStep: AbstractListRuleStep<Boolean>
	{
		/// <summary>
		/// Boolean here is the method's own type parameter, not System.Boolean, so state is of that
		/// generic type and is never read.
		/// </summary>
		protected override bool? EvaluateChild<Boolean>(ref Boolean state, object item, RuleStep child, bool childResult)
		{
			if(childResult == false)
			{
				return false;
			}
			else
			{
				return null;
			}
		}

		protected override bool EvaluateDefault<Boolean>(Boolean state)
		{
			return true;
		}

		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "Contains All";
		}
	}

	public sealed class AnyListRuleStep: AbstractListRuleStep<Boolean>
	{
		protected override bool? EvaluateChild<Boolean>(ref Boolean state, object item, RuleStep child, bool childResult)
		{
			if(childResult == true)
			{
				return true;
			}
			else
			{
				return null;
			}
		}

		protected override bool EvaluateDefault<Boolean>(Boolean state)
		{
			return false;
		}

		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "Contains Any";
		}
	}

	public sealed class NoneListRuleStep: AbstractListRuleStep<Boolean>
	{
		/// <summary>
		/// None alone overrides GetNoSubStepsValue, returning true, and here Boolean is
		/// System.Boolean from the class's type argument.
		/// </summary>
		protected override Boolean GetNoSubStepsValue()
		{
			return true;
		}

		protected override bool? EvaluateChild<Boolean>(ref Boolean state, object item, RuleStep child, bool childResult)
		{
			// A passing child is the item that breaks the "contains none" condition, so it decides
			// false.
			if(childResult == true)
			{
				return false;
			}
			else
			{
				return null;
			}
		}

		protected override bool EvaluateDefault<Boolean>(Boolean state)
		{
			return true;
		}

		public override string GetVerbInfo(IInputMapping[] mappings)
		{
			return "Does Not Contain Any";
		}
	}
}
