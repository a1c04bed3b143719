/*
 * A flow step that branches on a text input. It reads the "String to Match" input and returns an
 * outcome named after the first configured possible match equal to it, or the "No Matches" outcome
 * otherwise. PossibleMatches drives both the declared outcomes and the lookup in Run, so changing
 * it also raises a change notice for OutcomeScenarios.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [AutoRegisterStep("String Match Step", "String to Match", typeof(string), false, "Data", "Text")]
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    [Writable]
    [MatrixRuleStep]
    public class StringMatchStep : ISyncStep, IDataConsumer
    {
        private string[] _possibleMatches;

        [WritableValue]
        [PropertyClassification(0, "Possible Matches", new string[] { "Settings" })]
        public string[] PossibleMatches
        {
            get 
            {
                return _possibleMatches;
            }
            set
            {
                _possibleMatches = value;
                if (this.PropertyChanged != null)
                {
                    // OutcomeScenarios is derived from this array, so listeners are told to
                    // re-read both; no notice is raised when no handler is attached.
                    this.PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("PossibleMatches"));
                    this.PropertyChanged.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("OutcomeScenarios"));
                }
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // One outcome per possible match in array order, then a "No Matches" outcome that
                // is always appended. A null or empty list still yields exactly one outcome.
                // Example: {"A","B"} gives A, B, No Matches; duplicate entries give duplicate
                // outcomes.
                List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>();
                if (PossibleMatches != null)
                {
                    foreach (string s in PossibleMatches)
                    {
                        outcomes.Add(new OutcomeScenarioData(s));
                    }
                }
                outcomes.Add(new OutcomeScenarioData("No Matches"));
                return outcomes.ToArray();
            }
        }

        public ResultData Run(StepStartData data)
        {
            string strToMatch = (string)(data.Data["String to Match"]);
            // A null match list, or a null or empty input, skips the lookup and falls through to
            // "No Matches".
            if (this.PossibleMatches != null && !string.IsNullOrEmpty(strToMatch))
            {
                try
                {
                    // string.Equals here is ordinal and case-sensitive. A null entry reached
                    // before a match makes item.Equals throw, and the empty catch turns that into
                    // the "No Matches" result.
                    string existingMatch = this.PossibleMatches.FirstOrDefault(item => item.Equals(strToMatch));

                    if (existingMatch != null)
                    {
                        return new ResultData(existingMatch);
                    }
                }
                catch (System.Exception)
                {
                }
            }

            return new ResultData("No Matches");
        }

        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]{
                    new DataDescription(typeof(string), "String to Match", false, false, false),
                };
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
