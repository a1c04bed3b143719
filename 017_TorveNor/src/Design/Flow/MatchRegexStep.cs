/*
 * Passes a string through when it matches a configured regular expression, and otherwise emits an
 * empty string. InputData declares the single InputString input, and Run reads it by that name.
 * The result goes out under the Matching Result outcome as MatchingString, which is the name
 * OutcomeScenarios declares.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    [Writable]
    [AutoRegisterStep("MatchRegex Step", "Data", "Text")]
    internal class MatchRegexStep : BaseFlowAwareStep, ISyncStep, IDataConsumer
    {
        public const String OUTPUT_PATH = "Matching Result";

        [WritableValue]
        private string regexString = String.Empty;

        [PropertyClassification(new string[]{"Inputs"},"Regex Pattern",0)]
        public string RegexString
        {
            get { return this.regexString; }
            set 
            { 
                this.regexString = value;
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(OUTPUT_PATH, 
                        new DataDescription[]{
                            new DataDescription(typeof(string),"MatchingString",false,false,false)})
                };
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]{
                            new DataDescription(typeof(string),"InputString",false,false,false)};
            }
        }

        public ResultData Run(StepStartData data)
        {
            // The as cast turns a non-string value into null, which is then treated like an empty
            // input.
            string InputString = data.Data["InputString"] as string;
            // Output is never null: it stays empty for null, empty or non-matching input.
            string output = String.Empty;
            if (!String.IsNullOrEmpty(InputString))
            {
                // The whole input is returned, not just the part that matched. An empty pattern
                // matches every non-empty input.
                if (Regex.IsMatch(InputString, this.regexString))
                    output = InputString;
            }

            Dictionary<string, object> outputData = new Dictionary<string, object>();
            outputData.Add("MatchingString", output);
            return new ResultData(OUTPUT_PATH, outputData);
        }
    }
}
