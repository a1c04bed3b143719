/*
 * Rule step that tests whether a decimal anchor lies between a low and a high value, where a
 * BoundaryIncluding value chooses which bounds count: both, none, only the low one or only the
 * high one. InputData declares the high, low and boundary inputs, and Run reads them by the same
 * names. The both and none cases reuse NumberSteps.BetweenNumericRangeRule, while the one-sided
 * cases are compared inline. GetValueInfo renders the range text from constant or other mappings
 * and never throws on null mappings.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreRuleSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// This rule checks to see whether or not the anchor number falls in-between two specified numbers.
    /// </summary>
    [EmbeddedElement]
    [Writable]
    [AutoRegisterRuleStep("Between", typeof(decimal), "Number Rules")]
    public class NumberBetweenRule2 : AbstractRuleStep
    {
        /// <summary>
        /// InputData, GetValueInfo and Run all look inputs up by these strings, so they must stay
        /// identical across those members.
        /// </summary>
        public const string ANCHOR_DATA_NAME = "Anchor";
        public const string HIGH_VALUE_NAME = "High Value";
        public const string LOW_VALUE_NAME = "Low Value";
        public const string EQUALS_HIGH_OR_LOW_INCLUDED = "Equals High or Low Included";

        public NumberBetweenRule2()
        {
            VerbInfo = "is in between";
            this.AnchorData = new DataDescription(typeof(decimal), ANCHOR_DATA_NAME);
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            // Defensive checks here because exceptions while rendering the 
            // flow are not good times
            
            var lowValueMapping = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && m.InputDataName == LOW_VALUE_NAME); 
            // A mapping that is not a constant is shown by its own ToString text; a constant shows
            // its value.
            string low = lowValueMapping == null ? "" : lowValueMapping.ToString();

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

            // The prompt appears only when both sides are empty; low 1 and high 10 as constants
            // give "1 and 10".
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
                // The inclusion input is typed BoundaryIncluding rather than bool, which is what
                // lets Run offer the one-sided bound choices.
                return new DataDescription[]
                {
                    new DataDescription(typeof(decimal), HIGH_VALUE_NAME),
                    new DataDescription(typeof(decimal), LOW_VALUE_NAME),
                    new DataDescription(typeof(BoundaryIncluding), EQUALS_HIGH_OR_LOW_INCLUDED),
                };
            }
        }

        public override bool Run(RuleStepExecutionData data)
        {
            if (data.Data[AnchorData.Name] == null)
                return false;

            decimal anchor = Convert.ToDecimal(data.Data[AnchorData.Name]);

            // A missing bound is open: high falls back to decimal.MaxValue and low to
            // decimal.MinValue.
            decimal high = data.DataExists(HIGH_VALUE_NAME) ? data.GetData<decimal>(HIGH_VALUE_NAME) : decimal.MaxValue;
            decimal low = data.DataExists(LOW_VALUE_NAME) ? data.GetData<decimal>(LOW_VALUE_NAME) : decimal.MinValue;
            var includingType = data.GetData<BoundaryIncluding>(EQUALS_HIGH_OR_LOW_INCLUDED);

            // With low 1 and high 10, Both accepts 1 and 10, while None rejects both and accepts
            // only values strictly between them.
            if (includingType == BoundaryIncluding.Both)
            {
                return new NumberSteps().BetweenNumericRangeRule(anchor, high
                                                                       , low
                                                                       , true);
            }
            else if (includingType == BoundaryIncluding.None)
            {
                return new NumberSteps().BetweenNumericRangeRule(anchor, high
                                                                       , low
                                                                       , false);
            }
            else if (BoundaryIncluding.Low == includingType)
            {
                // Low bound counts, high does not: with low 1 and high 10, anchor 1 is true and
                // anchor 10 is false.
                return anchor < high && low <= anchor;
            }
            else if (BoundaryIncluding.High == includingType)
            {
                // High bound counts, low does not: with low 1 and high 10, anchor 1 is false and
                // anchor 10 is true.
                return anchor <= high && low < anchor;
            }

            // Any other BoundaryIncluding value, such as one cast from an unlisted integer, ends
            // here with NotSupportedException.
            throw new NotSupportedException("Not supported enum value: " + includingType.ToString());
        }


        public override string ToString()
        {
            return "Between Rule";
        }

        protected virtual bool DoComparison(DateTime relativeDateTime, DateTime anchor)
        {
            return relativeDateTime <= anchor;
        }

        protected override void OnAnchorDataChanged(DataDescription oldData, DataDescription newData)
        {
            base.OnAnchorDataChanged(oldData, newData);
            // Listeners are told to reread InputData after the anchor changes.
            this.OnPropertyChanged("InputData");
        }
    }
}
