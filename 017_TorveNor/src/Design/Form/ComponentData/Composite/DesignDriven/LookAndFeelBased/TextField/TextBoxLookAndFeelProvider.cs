/*
 * Single-line text box for string data. Text reads and writes DefaultValue, and DefaultValue
 * returns the stored base value only while this class's own StaticInput flag is true.
 * MaximumNumber and MinimumNumber are length limits, and a stored maximum of 0 is reported as
 * 65535. Design-time validation requires the minimum to be below the effective maximum. Runtime
 * validation checks for presence when the component is required on an output and checks the
 * value's length against both limits.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components;
using TorveNor.Utilities;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextField
{
    [Writable]
    [ClientOptionProvider]
    public class TextBoxLookAndFeelProvider : BaseTextFieldLookAndFeelProvider<string>, ICopyTextSourceLookAndFeelProvider
    {
        public const string NAME = "Text Box";
        const int Minimum_Length = 0;
        /// <summary>
        /// The effective maximum length whenever no maximum has been set, or 0 was set.
        /// </summary>
        const int Maximum_Length = 65535;

        public override TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            get { return new TorveNor.ComponentData.FormTriggerType[] { TorveNor.ComponentData.FormTriggerType.Enter, TorveNor.ComponentData.FormTriggerType.Exit, TorveNor.ComponentData.FormTriggerType.Clear, TorveNor.ComponentData.FormTriggerType.ValueChanged, TorveNor.ComponentData.FormTriggerType.StoppedTyping }; }
        }

        [ClientOption]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [PropertyClassification(5, "Text", new string[] { "Look And Feel" })]
        public string Text
        {
            get
            {
                return string.IsNullOrEmpty(this.DefaultValue) ? string.Empty : this.DefaultValue;
            }
            set
            {
                this.DefaultValue = value;
                this.OnPropertyChanged("Text");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(5, "Static Input", new string[] { "Look And Feel" })]
        public override bool StaticInput
        {
            get
            {
                // Uses its own backing field, so the base StaticInput value is never consulted for
                // this control.
                return this.staticInput;
            }
            set
            {
                this.staticInput = value;
                this.OnPropertyChanged("StaticInput");
            }
        }
        private bool staticInput;

        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {
            get
            {
                // When StaticInput is false the default is masked as "" but still kept in the base
                // class.
                return this.StaticInput ? base.DefaultValue : string.Empty;
            }
            set
            {
                base.DefaultValue = value;
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Maximum Length", new string[] { "Look And Feel" })]
        public virtual int MaximumNumber
        {
            get
            {
                // Example: a stored 0 reads as 65535, and a stored 100 reads as 100.
                return (this.maximumNumber == 0) ? Maximum_Length : this.maximumNumber;
            }
            set
            {
                this.maximumNumber = value;
                this.OnPropertyChanged("MaximumNumber");
            }
        }
        private int maximumNumber;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Minimum Length", new string[] { "Look And Feel" })]
        public virtual int MinimumNumber
        {
            get
            {
                return this.minimumNumber;
            }
            set
            {
                this.minimumNumber = value;
                this.OnPropertyChanged("MinimumNumber");
            }
        }
        private int minimumNumber;

        public TextBoxLookAndFeelProvider()
        {
        }

        public TextBoxLookAndFeelProvider(string owningComponentId)
            : base(owningComponentId)
        {
        }
        
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>(base.GetValidationIssues());

            // Compares the effective maximum. For example, minimum 10 with a stored maximum of 0
            // compares 10 against 65535 and adds nothing.
            if(this.MinimumNumber >= this.MaximumNumber)
            {
                validationIssues.Add(new ValidationIssue(this.MaximumNumber, "Maximum Length cannot be less than or equal to Minimum Length", null, BreakLevel.Fatal, "MaximumNumber"));
                validationIssues.Add(new ValidationIssue(this.MinimumNumber, "Minimum Length cannot be greater than or equal to Maximum Length", null, BreakLevel.Fatal, "MinimumNumber"));
            }

            return validationIssues.ToArray();
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            // A null value is converted to "", so both length checks below work on an empty
            // string.
            string val = Convert.ToString(this.Value) ?? string.Empty;
            List<ValidationIssue> validationIssues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);

            if (string.IsNullOrEmpty(val) && !this.RequiredOnOutputs.IsEmpty())
            {
                string[] invalidOutcome;
                validationIssues.Add(new ValidationIssue(this, this.GetRuntimeErrorMessage(out invalidOutcome), invalidOutcome));
            }

            // The checks are independent. For example, an empty value with MinimumNumber 1 on a
            // required component gets both the required issue and the minimum-length issue.
            if (val.Length < this.MinimumNumber)
            {
                // The translated template is filled with DataName and the limit, and the issue is
                // raised as Fatal.
                validationIssues.Add(new ValidationIssue(this, string.Format(TranslationServiceHelper.GetMyTranslatedText("'{0}' must have minimum {1} characters.", false), this.DataName, this.MinimumNumber), null, BreakLevel.Fatal));
            }

            if (val.Length > this.MaximumNumber)
            {
                validationIssues.Add(new ValidationIssue(this, string.Format(TranslationServiceHelper.GetMyTranslatedText("'{0}' must have less than or equals to {1} characters.", false), this.DataName, this.MaximumNumber), null, BreakLevel.Fatal));
            }

            return validationIssues.ToArray();
        }
        
        /// <summary>
        /// Hidden from the property grid. It always reports the text as copyable.
        /// </summary>
        [PropertyHidden]
        public bool IsCopyable
        {
            get { return true; }
        }

        /// <summary>
        /// Returns "" instead of null so that callers can read Length directly.
        /// </summary>
        protected override string GetValue()
        {
            return this.Value ?? string.Empty;
        }
    }
}
