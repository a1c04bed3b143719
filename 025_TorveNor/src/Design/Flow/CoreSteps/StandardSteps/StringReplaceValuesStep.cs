/*
 * A text-templating step. The configured SourceString holds placeholders written as {name}, and
 * each distinct placeholder becomes a string input of the step. Run substitutes the supplied
 * values and returns one "Result" output under the "Done" outcome. GetTokens feeds InputData, and
 * the SourceString setter raises an InputData change so the declared inputs follow edits to the
 * template. StringListResult is a separate serializable wrapper around a list of strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Takes in a string with placeholders in it in between { } and replaces them with their values.
    /// </summary>
    [AutoRegisterStep("Replace Tokens In Text", "Data", "Text")]
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    [Writable]
    public class StringReplaceValuesStep : ISyncStep, IDataConsumer
    {
        [WritableValue]
        private string sourceString;

        /// <summary>
        /// Splits on both brace characters and keeps each piece that occurs wrapped as "{piece}" in
        /// the original, skipping repeats. Example: "Hi {name}, {name} at {time}" splits into "Hi
        /// ", "name", ", ", "name", " at ", "time", "" and yields name, time. The surrounding text
        /// is dropped because "{Hi }" does not occur in the string.
        /// </summary>
        public string[] GetTokens(string s)
        {
            string[] arr = s.Split('{', '}');
            List<string> output = new List<string>();
            foreach (string item in arr)
            {
                if (output.Contains(item))
                    continue;

                if (s.Contains("{" + item + "}"))
                    output.Add(item);

            }
            return output.ToArray();
        }

        /// <summary>
        /// The source string.
        /// </summary>
        [LongTextPropertyEditor]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule]
        [TorveNor.Design.Properties.PropertyClassification("Configuration")]
        public string SourceString
        {
            get
            {
                return sourceString;
            }
            set
            {
                this.sourceString = value;
                OnPropertyChanged("SourceString");
                // The declared inputs are computed from the template, so designers are told to
                // re-read them whenever the text changes.
                OnPropertyChanged("InputData");
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { 
                    new OutcomeScenarioData("Done", new DataDescription(typeof(string), "Result")) 
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            string output = sourceString;
            foreach (string key in data.Keys)
            {
                // Every supplied key is substituted, not only the tokens GetTokens found. A null
                // value becomes empty text, other values use ToString, and a placeholder with no
                // matching key stays in the output as written.
                output = output.Replace("{" + key + "}", (data[key] == null) ? "" : data[key].ToString());
            }
            return new ResultData("Done", new KeyValuePair<string, object>("Result", output));
        }


        public DataDescription[] InputData
        {
            get
            {
                // No template means no inputs. Otherwise there is one string input per distinct
                // token, in order of first appearance.
                if (String.IsNullOrEmpty(sourceString))
                    return new DataDescription[0];

                String[] arr = GetTokens(sourceString);
                List<DataDescription> output = new List<DataDescription>();
                Array.ForEach(arr, s => output.Add(new DataDescription(typeof(string), s)));

                return output.ToArray();
            }
        }
        

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    [DataContract]
    public class StringListResult
    {
        internal List<string> list = new List<string>();

        [DataMember]
        public string[] ResultData
        {
            get
            {
                return list.ToArray();
            }
            set
            {
                // A null assignment resets to an empty list, so the getter never returns null. The
                // getter builds a new array on each call, so changing that array does not change
                // the list.
                if (value == null)
                    list = new List<string>();
                else
                    list = new List<string>(value);
            }
        }
    }

    
}
