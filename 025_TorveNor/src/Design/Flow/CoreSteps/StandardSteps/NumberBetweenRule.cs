/*
 * Obsolete rule step that answers whether a decimal anchor lies between a low and a high value,
 * with one boolean deciding whether equal bounds count. The constructor fixes the anchor as a
 * decimal named Anchor, InputData declares the high, low and inclusion inputs, and Run reads those
 * inputs by the same names before handing the comparison to NumberSteps.BetweenNumericRangeRule.
 * GetValueInfo builds the short range text for the step from its input mappings and never throws
 * on null mappings.
 */
using System;
using System.Linq;

using TorveNor;
using TorveNor.Utilities.Rules.Instructions;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// This rule checks to see whether or not the anchor number falls in-between two specified numbers.
    /// </summary>
    [EmbeddedElement]
    [Writable]
    // Disable autoregistration because the new one should be used by users and this one is deprecated
    [Obsolete("Use new NumberBetweenRule2 step")]
    public class NumberBetweenRule : AbstractRuleStep
    {
        /// <summary>
        /// These names are shared by InputData, GetValueInfo and Run; a change to one string breaks
        /// the lookup by name in the others.
        /// </summary>
        public const string ANCHOR_DATA_NAME = "Anchor";
        public const string HIGH_VALUE_NAME = "High Value";
        public const string LOW_VALUE_NAME = "Low Value";
        public const string EQUALS_HIGH_OR_LOW_INCLUDED = "Equals High or Low Included";

        public NumberBetweenRule()
        {
            VerbInfo = "is in between";
            this.AnchorData = new DataDescription(typeof(decimal), ANCHOR_DATA_NAME);
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            // Defensive checks here because exceptions while rendering the 
            // flow are not good times
            
            var lowValueMapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == LOW_VALUE_NAME);            
            // A mapping that is not a constant is shown by its own ToString text.
            string low = lowValueMapping == null ? "" : lowValueMapping.ToString();

            // For a constant mapping the constant itself is shown, so low 1 and high 10 read "1
            // and 10"; a null constant keeps the mapping's ToString text.
            if (lowValueMapping != null)
                if (lowValueMapping is ConstantInputMapping)
                    if (((lowValueMapping as ConstantInputMapping).Value) != null)
                        low = ((lowValueMapping as ConstantInputMapping).Value).ToString();


            var highValueMapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == HIGH_VALUE_NAME);
            string high = highValueMapping == null ? "" : highValueMapping.ToString();
            
            if (highValueMapping != null)
                if (highValueMapping is ConstantInputMapping)
                    if (((highValueMapping as ConstantInputMapping).Value) != null)
                        high = ((highValueMapping as ConstantInputMapping).Value).ToString();

            // The prompt appears only when neither side yields text; with only the low side set to
            // 5 the result is "5 and ".
            if (string.IsNullOrEmpty(low) && string.IsNullOrEmpty(high))
            {
                return "[Click to Set Range]";
            }
            return low + " and " + high;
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
            // A null anchor makes the rule false instead of reaching Convert.ToDecimal.
            if (data.Data[AnchorData.Name] == null) 
                return false;

            decimal anchor = Convert.ToDecimal(data.Data[AnchorData.Name]);

            // A missing bound is treated as open: high falls back to decimal.MaxValue and low to
            // decimal.MinValue, so with only Low Value 5 set any anchor above 5 passes.
            decimal high = data.DataExists(HIGH_VALUE_NAME) ? data.GetData<decimal>(HIGH_VALUE_NAME) : decimal.MaxValue;
            decimal low = data.DataExists(LOW_VALUE_NAME) ? data.GetData<decimal>(LOW_VALUE_NAME) : decimal.MinValue;
            bool includes = data.GetData<bool>(EQUALS_HIGH_OR_LOW_INCLUDED);

            // Example: anchor 10 with low 1 and high 10 is true only when includes is true,
            // because the exclusive branch needs 10 < 10.
            return new NumberSteps().BetweenNumericRangeRule(anchor, high
                                                      , low
                                                      , includes);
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
        /// Raising InputData after the base handler lets listeners reread the input list once the
        /// anchor changes.
        /// </summary>
        protected override void OnAnchorDataChanged(DataDescription oldData, DataDescription newData)
        {
            base.OnAnchorDataChanged(oldData, newData);
            this.OnPropertyChanged("InputData");
        }
    }
}
