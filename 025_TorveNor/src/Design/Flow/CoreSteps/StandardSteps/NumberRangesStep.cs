/*
 * Classifies a number into one of a list of named ranges and returns the matching range's name as
 * the flow outcome. The configured NumberRanges array drives three things that must stay in step:
 * OutcomeScenarios lists the possible outcome names, GetValidationIssues checks the setup, and Run
 * picks the name it returns. NumberRangeQuickAdd is a text view of the same array that turns
 * "low..high:name" strings into NumberRange objects and back. When SpecifyBelowAndAboveRange is
 * on, numbers outside every range go to the below or above outcome instead of "Not in Range".
 */
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [AutoRegisterStep("Number Ranges", "Data", "Numbers")]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable()]
    [CategoryInDialog("Quick Add Ranges", Collapsed = false, InDialog = true)]
    [ShapeImageAndColorProvider(null, "flow step images|math.svg")]
    [EmbeddedElement()]
    [MatrixRuleStep()]
    public class NumberRangesStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDataProducer, IValidationSource
    {
        /// <summary>
        /// Key under which the input number is both declared in InputData and read in Run.
        /// </summary>
        const string IN_NUMBER = "Number to Evaluate";

        [WritableValue()]
        bool specifyBelowAndAboveRange;
        /// <summary>
        /// Ranges in the order they are tested; Run returns the first match, so earlier entries win
        /// where ranges overlap.
        /// </summary>
        [WritableValue()]
        NumberRange[] numberRanges;
        [WritableValue()]
        string belowRangeName = "Below Range";
        [WritableValue()]
        string aboveRangeName = "Above Range";

        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[] { new DataDescription(typeof(double), IN_NUMBER) };
            }
        }

        [PropertyClassification(0, "Specify Below And Above Range", new string[] { "Outcome Setup" })]
        public bool SpecifyBelowAndAboveRange
        {
            get { return specifyBelowAndAboveRange; }
            set
            {
                specifyBelowAndAboveRange = value;
                OnPropertyChanged("SpecifyBelowAndAboveRange");
            }
        }

        [PropertyClassification(1, "Below Range Name", new string[] { "Outcome Setup" })]
        [BooleanPropertyHidden("SpecifyBelowAndAboveRange", false)]
        public string BelowRangeName
        {
            get { return belowRangeName; }
            set
            {
                belowRangeName = value;
                OnPropertyChanged("BelowRangeName");
            }
        }
        [PropertyClassification(2, "Above Range Name", new string[] { "Outcome Setup" })]
        [BooleanPropertyHidden("SpecifyBelowAndAboveRange", false)]
        public string AboveRangeName
        {
            get { return aboveRangeName; }
            set
            {
                aboveRangeName = value;
                OnPropertyChanged("AboveRangeName");
            }
        }


        [PropertyClassification(-1, "Number Ranges", new string[] { "Outcome Setup" })]
        [LinkArrayEditor(ArraySortOrder.None)]
        public NumberRange[] NumberRanges
        {
            get { return numberRanges; }
            set
            {
                numberRanges = value;
                OnPropertyChanged("NumberRanges");
                // Outcome names come from the range names, so the outcome list is announced as
                // changed too.
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(0, "Quick Add", new string[] { "Quick Add Ranges" })]
        public string[] NumberRangeQuickAdd
        {
            get
            {
                // Each range renders as "low..high:name", e.g. a range 1 to 100 named Low Range
                // gives "1..100:Low Range".
                var ranges = NumberRanges?.Select(nr => $"{nr.LowValue}..{nr.HighValue}:{nr.RangeName}").ToArray();
                // With no ranges configured, the editor is shown two sample entries instead of an
                // empty list.
                if (ranges == null)
                    return new String[] { "1..100:Low Range", "101..200" };
                return ranges;
            }
            set
            {
                var nrs = new List<NumberRange>();
                foreach (var val in value)
                {
                    if (String.IsNullOrWhiteSpace(val))
                        continue;
                    // Splitting on both ".." and ":" with empty parts removed gives two parts for
                    // "1..100" and three for "1..100:Low"; a name that itself contains ":" or ".."
                    // yields more parts and is rejected below.
                    var splitted = val.Split(new string[] { "..", ":"}, StringSplitOptions.RemoveEmptyEntries);
                    if (splitted.Length == 2)
                    {
                        // double.Parse throws on text that is not a number, which aborts the whole
                        // assignment before NumberRanges is replaced.
                        var low = double.Parse(splitted[0]);
                        var high = double.Parse(splitted[1]);
                        // Without a name the range is named from its bounds, e.g. "1..100" becomes
                        // "1-100"; IncludeEqual stays true from the NumberRange constructor.
                        nrs.Add(new NumberRange
                        {
                            HighValue = high,
                            LowValue = low,
                            RangeName = $"{low}-{high}"
                        });
                    }
                    else if (splitted.Length == 3)
                    {
                        var low = double.Parse(splitted[0]);
                        var high = double.Parse(splitted[1]);
                        nrs.Add(new NumberRange
                        {
                            HighValue = high,
                            LowValue = low,
                            RangeName = splitted[2]
                        });
                    }
                    else
                    {
                        throw new BusinessRuleException("Values must be in format '1..100' or '1..100:name");
                    }
                }
                // The parsed list replaces all existing ranges and goes through the property
                // setter so the change notifications fire.
                NumberRanges = nrs.ToArray();
            }
        }

        /// <summary>
        /// Lists outcomes in the order below, each range, then above (or "Not in Range"); these
        /// names must match the strings Run returns.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var ret = new List<OutcomeScenarioData>();
                if (specifyBelowAndAboveRange)
                {
                    // A blank below name adds no outcome; GetValidationIssues reports that case as
                    // fatal.
                    if (!string.IsNullOrWhiteSpace(this.BelowRangeName))
                        ret.Add(new OutcomeScenarioData(BelowRangeName));
                }
                if (NumberRanges != null && NumberRanges.Length > 0)
                {                    
                    foreach (var range in NumberRanges)
                    {
                        ret.Add(new OutcomeScenarioData(range.RangeName));
                    }
                }
                if (specifyBelowAndAboveRange)
                {
                    if (!string.IsNullOrWhiteSpace(AboveRangeName))
                        ret.Add(new OutcomeScenarioData(AboveRangeName));
                }
                else
                {
                    // Without below/above handling a single catch-all outcome exists, matching
                    // Run's final return.
                    ret.Add(new OutcomeScenarioData("Not in Range"));
                }

                return ret.ToArray();
            }
        }

        /// <summary>
        /// Reports fatal issues for an empty range list and, when below/above handling is on, for
        /// either blank outcome name.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (NumberRanges == null || NumberRanges.Length == 0)
            {
                issues.Add(new ValidationIssue("NumberRanges", "You must configure at least one range.", null, BreakLevel.Fatal, "NumberRanges"));
            }
            if (specifyBelowAndAboveRange)
            {
                if (string.IsNullOrWhiteSpace(AboveRangeName))
                    issues.Add(new ValidationIssue("AboveRangeName", "Above Range Name Required", null, BreakLevel.Fatal, "AboveRangeName"));
                if (string.IsNullOrWhiteSpace(belowRangeName))
                    issues.Add(new ValidationIssue("BelowRangeName", "Below Range Name Required", null, BreakLevel.Fatal, "BelowRangeName"));
            }
            return issues.ToArray();
        }

        public ResultData Run(StepStartData data)
        {
            var number = Convert.ToDouble(data[IN_NUMBER]);
            if (NumberRanges.IsEmpty())
                throw new BusinessRuleException("No Ranges Specified");
            // Ranges are checked in array order and the first hit wins.
            foreach (var range in NumberRanges)
            {
                // With IncludeEqual, either endpoint matches exactly; e.g. for 1..100, both 1 and
                // 100 return this range.
                if (range.IncludeEqual && (number == range.LowValue || number == range.HighValue))
                {
                    return new ResultData(range.RangeName);
                }
                
                // The interior test is strict, so without IncludeEqual the endpoints themselves
                // fall through to the next range.
                if (range.LowValue < number && range.HighValue > number)
                    return new ResultData(range.RangeName);

            }

            // Example: with ranges 1..100 and 101..200, 0.5 is below 1 and 250 is above 200, but
            // 100.5 lies between them and reaches the gap exception.
            if (specifyBelowAndAboveRange)
            {
                var rangesByLowValue = NumberRanges.ToList();
                // Ascending by LowValue, so the first entry holds the smallest lower bound; the
                // earlier empty check means an entry exists.
                rangesByLowValue.Sort((range, numberRange) => range.LowValue.CompareTo(numberRange.LowValue));
                var lowestValue = rangesByLowValue.FirstOrDefault().LowValue;
                if (number < lowestValue)
                {
                    if (string.IsNullOrWhiteSpace(BelowRangeName))
                        throw new BusinessRuleException("Value below range, but no below range name is specified.");
                    return new ResultData(BelowRangeName);
                }

                var rangesByHighValue = NumberRanges.ToList();
                // The comparer's arguments are swapped, so this sorts descending by HighValue and
                // the first entry holds the largest upper bound.
                rangesByHighValue.Sort((range, numberRange) => numberRange.HighValue.CompareTo(range.HighValue));
                var highestValue = rangesByHighValue.FirstOrDefault().HighValue;
                if (number > highestValue)
                {
                    if (string.IsNullOrWhiteSpace(AboveRangeName))
                        throw new BusinessRuleException("Value above range, but no above range name is specified.");
                    return new ResultData(AboveRangeName);
                }
                // Reached when the number lies between the lowest and highest bounds yet inside no
                // range, i.e. in a gap between ranges.
                throw new BusinessRuleException("Value to test was not in, below or above the ranges.  There is a gap in the ranges.");
            }

            // Without below/above handling, any unmatched value, whether in a gap or outside, gets
            // this outcome.
            return new ResultData("Not in Range");
        }
    }

    /// <summary>
    /// One named interval tested by NumberRangesStep.Run, serialized through DataContract.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class NumberRange
    {
        public NumberRange()
        {
            // New ranges include their endpoints unless the user clears this.
            IncludeEqual = true;
        }
        [System.Runtime.Serialization.DataMember]
        [PropertyClassification("Range Name", 0)]
        public string RangeName { get; set; }
        [System.Runtime.Serialization.DataMember]
        [PropertyClassification("Low Value", 1)]
        public double LowValue { get; set; }
        [System.Runtime.Serialization.DataMember]
        [PropertyClassification("High Value", 2)]
        public double HighValue { get; set; }
        [System.Runtime.Serialization.DataMember]
        [PropertyClassification("Include Equals", 3)]
        public bool IncludeEqual { get; set; }

        public override string ToString()
        {
            // Display text, e.g. "Low: 1 to 100".
            return $"{RangeName}: {LowValue} to {HighValue}";
        }
    }
}
