/*
 * Rule step, marked obsolete in favour of NumberBetweenRule2, that tests whether a decimal anchor
 * lies between a low and a high bound. The bounds and an inclusive flag are inputs named by the
 * constants below. GetValueInfo builds the designer text from the low and high mappings. Run reads
 * the runtime values, fills in missing bounds and passes the comparison to
 * NumberSteps.BetweenNumericRangeRule. A change to the anchor also raises a change notice for
 * InputData.
 */
using System;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Dynamic;
using TorveNor.Design.Flow.Mapping.InputImpl;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	[EmbeddedElement]
	[Writable]
	[Obsolete("Use new NumberBetweenRule2 step")]
	public class NumberBetweenRule : AbstractRuleStep
	{
		/// <summary>
		/// These names are lookup keys in GetValueInfo, InputData and Run, so the three must stay
		/// in step.
		/// </summary>
		public const string ANCHOR_DATA_NAME = "Anchor";
		public const string HIGH_VALUE_NAME = "High Value";
		public const string LOW_VALUE_NAME = "Low Value";
		public const string EQUALS_HIGH_OR_LOW_INCLUDED = "Equals High or Low Included";

		public NumberBetweenRule()
		{
			this.VerbInfo = "is in between";
			this.AnchorData = new DataDescription(typeof(decimal), ANCHOR_DATA_NAME);
		}

		public override string GetValueInfo(IInputMapping[] mappings)
		{
			// A null mappings array counts as empty, null entries are skipped, and only the first
			// mapping named Low Value is used.
			var lowerMapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == LOW_VALUE_NAME);
			string lowerData = string.Empty;
			if (lowerMapping != null)
			{
				lowerData = lowerMapping.ToString();
				var cMapping = lowerMapping as ConstantInputMapping;
				if (cMapping != null)
					if (cMapping != null)
						lowerData = cMapping.ToString();
			}

			// Same lookup as for the low bound, keyed by High Value.
			var upperMapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == HIGH_VALUE_NAME);
			string upperData = string.Empty;
			if (upperMapping != null)
			{
				upperData = upperMapping.ToString();
				var cMapping = upperMapping as ConstantInputMapping;
				if (cMapping != null)
					if (cMapping != null)
						upperData = cMapping.ToString();
			}


			// The placeholder appears only when both texts are empty. If only the high mapping has
			// text X, the result is " and X".
			if (string.IsNullOrEmpty(lowerData) && string.IsNullOrEmpty(upperData))
				return "[Click to Set Range]";
			else
				return lowerData + " and " + upperData;
		}

		public override DataDescription[] InputData
		{
			get
			{
				return new DataDescription[]
				{
					new DataDescription(typeof(decimal), HIGH_VALUE_NAME),
					new DataDescription(typeof(decimal), LOW_VALUE_NAME),
					new DataDescription(typeof(bool), EQUALS_HIGH_OR_LOW_INCLUDED),
				};
			}
		}
		public override bool Run(RuleStepExecutionData data)
		{
			// A null anchor makes the rule false before any bound is read. A non-null anchor that
			// Convert.ToDecimal cannot convert throws.
			if (data.Data[AnchorData.Name] == null)
				return false;

			decimal anchor = Convert.ToDecimal(data.Data[AnchorData.Name]);

			// A missing high bound becomes decimal.MaxValue and a missing low bound becomes
			// decimal.MinValue, the widest range a decimal allows.
			decimal high = data.DataExists(HIGH_VALUE_NAME) ?
				data.GetData<decimal>(HIGH_VALUE_NAME) :
				decimal.MaxValue;

			decimal low = data.DataExists(LOW_VALUE_NAME) ?
				data.GetData<decimal>(LOW_VALUE_NAME) :
				decimal.MinValue;

			// Unlike the bounds, the inclusive flag is read without a DataExists check.
			bool include = data.GetData<bool>(EQUALS_HIGH_OR_LOW_INCLUDED);

			var steps = new NumberSteps();
			return steps.BetweenNumericRangeRule(anchor, high, low, include);
		}

		public override string ToString()
		{
			return "Between Rule";
		}

		protected virtual bool DoComparison(DateTime relativeDateTime, DateTime anchor)
		{
			return relativeDateTime <= anchor;
		}

		/// <summary>
		/// The base handling runs first. Listeners are then told that InputData changed so they
		/// read it again.
		/// </summary>
		protected override void OnAnchorDataChanged(DataDescription oldData, DataDescription newData)
		{
			base.OnAnchorDataChanged(oldData, newData);
			this.OnPropertyChanged("InputData");
		}
	}
}
