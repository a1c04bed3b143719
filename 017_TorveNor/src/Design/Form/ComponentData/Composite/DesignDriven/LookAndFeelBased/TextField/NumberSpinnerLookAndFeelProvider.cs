/*
 * Number spinner that keeps its current value as a nullable double in numberSpinnerValue. Values
 * arrive through ConsumeData, SetServerData and the ClientData setter. They leave through the
 * ClientData getter, ProduceData and GetServerData, always under the key DataName. Every inbound
 * path except the ClientData setter goes through SetControlValue, which clamps the value into
 * [Minimum, Maximum]. Design-time validation checks the range and the decimal places, while
 * runtime validation always reports nothing. InputData and OutcomeScenarios describe the same
 * DataName as a double for the flow mapping.
 */
using Welnotec.Components;
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextField
{
    [Writable]
    [ClientOptionProvider]
    public class NumberSpinnerLookAndFeelProvider : BaseNumberBoxLookAndFeelProvider, ILookFeelFormDataProducer, IDataProducer
    {
        public const string NAME = "Number Spinner";

        /// <summary>
        /// Null means the spinner currently has no value. It starts null until data is consumed.
        /// </summary>
        private double? numberSpinnerValue = null;
        /// <summary>
        /// Backing field for this class's own double DefaultValue. Its setter raises no change
        /// notification.
        /// </summary>
        private double defaultValue = 0;
        private int decimalPlaces;

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public double DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
            set
            {
                this.defaultValue = value;
            }
        }

        [PropertyHidden]
        [ClientOption]
        public bool IsNullable => this.isNullable;

        /// <summary>
        /// Only ever read. With no setter in this class it stays true, so the spinner always
        /// reports itself as nullable.
        /// </summary>
        private bool isNullable = true;

        [ClientOption]
        [PropertyClassification(9, "Decimal Places", new string[] { "Look And Feel" })]
        [WritableValue]
        public int DecimalPlaces
        {
            get
            {
                // Out-of-range values are clamped on read and written back to the field. For
                // example, a stored 25 reads as 20 and stays 20 afterwards. Negative values are
                // not touched here.
                if (this.decimalPlaces > 20)
                {
                    this.decimalPlaces = 20;
                }
                return this.decimalPlaces;
            }
            set
            {
                this.decimalPlaces = value;
                this.OnPropertyChanged("DecimalPlaces");
            }
        }

        [PropertyHidden]
        public override bool OverrideRequiredMessage
        {
            get { return base.OverrideRequiredMessage; }
            set { base.OverrideRequiredMessage = value; }
        }

        public override bool IsWatermarkVisible
        {
            get { return false; }
        }

        public override bool IsTranslateVisible
        {
            get { return false; }
        }

        public NumberSpinnerLookAndFeelProvider()
        {
        }
        public NumberSpinnerLookAndFeelProvider(string owningComponentId)
            : base(owningComponentId)
        {
        }

        /// <summary>
        /// Null is stored as is, without clamping. Example with Minimum 0 and Maximum 10: 15 is
        /// stored as 10, -3 as 0 and 7 as 7.
        /// </summary>
        public void SetControlValue(double? value)
        {
            if(!value.HasValue)
            {
                this.numberSpinnerValue = value;
                return;
            }

            var doubleVal = Convert.ToDouble(value);

            if (doubleVal < this.Minimum)
            {
                doubleVal = this.Minimum;
            }
            else if (doubleVal > this.Maximum)
            {
                doubleVal = this.Maximum;
            }

            this.numberSpinnerValue = doubleVal;
        }

        [PropertyHidden]
        public override DataPair[] ClientData
        {
            get
            {
                // Always returns exactly one pair, even when the value is null.
                return new DataPair[] { new DataPair(this.DataName, this.numberSpinnerValue) };
            }
            set
            {
                if(value == null)
                {
                    return;
                }

                var item = value.FirstOrDefault(s => s.Name == this.DataName);

                if(item != null)
                {
                    this.numberSpinnerValue = (item.OutputValue == null || string.IsNullOrEmpty(item.OutputValue.ToString())) ? (double?)null : Convert.ToDouble(item.OutputValue);
                }
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptions = new List<DataDescription>();

                // No input is declared when the spinner is output-only or static. In those cases
                // the flow cannot feed it.
                if (!this.OutputOnly && !StaticInput)
                {
                    dataDescriptions.Add(new DataDescription(typeof(double), this.DataName, false, false, true));
                }

                return dataDescriptions.ToArray();
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> scenarioCollection = new List<OutcomeScenarioData>();

                // A null RequiredOnOutputs is treated as empty. Each required output gets a
                // scenario whose second flag is false.
                foreach (string outputName in this.RequiredOnOutputs ?? new string[] { })
                {
                    scenarioCollection.Add(new OutcomeScenarioData(outputName, new DataDescription[] { new DataDescription(typeof(double), this.DataName, false, false, false) }));
                }

                // Except is a set difference that also removes duplicates. For example, optional
                // {A, B, B} with required {A} adds a single scenario for B, with the second flag
                // true.
                var extraOutcomes = (this.OptionalOnOutputs ?? new string[] { }).Except(RequiredOnOutputs ?? new string[] { });

                foreach (string outputName in extraOutcomes)
                {
                    scenarioCollection.Add(new OutcomeScenarioData(outputName, new DataDescription[] { new DataDescription(typeof(double), this.DataName, false, true, false) }));
                }

                return scenarioCollection.ToArray();
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[] { });

            // Equal bounds also fail. For example, Minimum 5 and Maximum 5 add both issues, one
            // tagged "Minimum" and one tagged "Maximum".
            if (this.Minimum >= this.Maximum)
            {
                validationIssues.Add(new ValidationIssue(this.Minimum, "Minimum cannot be greater than or equal to Maximum", null, BreakLevel.Fatal, "Minimum"));
                validationIssues.Add(new ValidationIssue(this.Maximum, "Maximum cannot be less than or equal to Minimum", null, BreakLevel.Fatal, "Maximum"));
            }

            if(this.DecimalPlaces > 20 || this.DecimalPlaces < 0)
            {
                validationIssues.Add(new ValidationIssue(this.DecimalPlaces, "Please enter a value between 0 and 20", null, BreakLevel.Fatal, "DecimalPlaces"));
            }

            return validationIssues.ToArray();
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            return new ValidationIssue[] { };
        }

        /// <summary>
        /// Precedence is: the key in the data, then NumberValue when static, otherwise null. Every
        /// branch goes through SetControlValue and is therefore clamped. A null entry under the key
        /// clears the value.
        /// </summary>
        public override void ConsumeData(IDictionary<string, object> data)
        {
            if (!string.IsNullOrEmpty(this.DataName) && data.ContainsKey(this.DataName))
            {
                var newVal = (double?)(data[this.DataName] == null ? (double?)null : Convert.ToDouble(data[this.DataName]));
                this.SetControlValue(newVal);
            }
            else
            {
                if (this.StaticInput)
                    this.SetControlValue(this.NumberValue);
                else
                {
                    this.SetControlValue(null);
                }
            }

        }

        public override Dictionary<string, object> ProduceData()
        {
            // A null DataName gives an empty dictionary instead of an entry with a null key.
            if (this.DataName == null)
                return new Dictionary<string, object>();
            return new Dictionary<string, object> { { this.DataName, this.numberSpinnerValue } };
        }

        public override bool SetServerData(IDictionary<string, object> serverData)
        {
            // Always reports success. The update is skipped inside SetDataValueFromFlow when the
            // spinner is static or the key is missing.
            this.SetDataValueFromFlow(serverData);
            return true;
        }

        public override IDictionary<string, object> GetServerData()
        {
            if (this.DataName == null)
                return new Dictionary<string, object>();
            return new Dictionary<string, object> { { this.DataName, this.numberSpinnerValue } };
        }

        public void SetDataValueFromFlow(IDictionary<string, object> data)
        {
            // Unlike ConsumeData, a static spinner ignores flow data entirely, and a missing key
            // leaves the current value in place instead of resetting it.
            if (!this.StaticInput && !string.IsNullOrEmpty(this.DataName) && data.ContainsKey(this.DataName))
            {
                var newVal = (double?) (data[this.DataName] == null ? (double?)null : Convert.ToDouble(data[this.DataName]));
                this.SetControlValue(newVal);
            }
        }
    }
}
