/*
 * Password input for string data. DefaultValue returns the stored base value only while
 * StaticInput is true, and both Text and DefaultPassword read and write that same DefaultValue.
 * MinimumLength and MaximumLength bound the password. Their setters skip unchanged values and
 * notify both names. GetValidationIssues checks the bounds at design time, and
 * GetRuntimeValidationIssues checks the entered value's length and presence when the component is
 * required on an output. Watermark and translation options are switched off.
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
    public class PasswordTextBoxLookAndFeelProvider : BaseTextFieldLookAndFeelProvider<string>
    {
        public const string NAME = "Password";

        [WritableValue]
        [PropertyClassification(5, "Static Input", new string[] { "Look And Feel" })]
        public override bool StaticInput
        {
            get
            {
                return base.StaticInput;
            }
            set
            {
                base.StaticInput = value;
                // The base value is set first, so listeners reacting to the notification read the
                // new flag.
                this.OnPropertyChanged("StaticInput");
            }
        }

        /// <summary>
        /// Hidden from the property grid but still sent to the client. It shares storage with
        /// DefaultPassword, so the two always agree.
        /// </summary>
        [PropertyHidden]
        [ClientOption]
        [WritableValue]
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

        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [PropertyClassification(6, "Default Password", new string[] { "Look And Feel" })]
        public string DefaultPassword
        {
            get
            {
                return string.IsNullOrEmpty(this.DefaultValue) ? string.Empty : this.DefaultValue;
            }
            set
            {
                this.DefaultValue = value;
                this.OnPropertyChanged("DefaultPassword");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {
            get
            {
                // Only static inputs expose a default password. Otherwise the getter returns ""
                // while the stored value is kept in the base class.
                return this.StaticInput ? base.DefaultValue : string.Empty;
            }
            set
            {
                base.DefaultValue = value;
            }
        }

        [WritableValue]
        [PropertyHidden]
        [PropertyClassification(7, "Password Char", new string[] { "Look And Feel" })]
        public SilverPasswordChar PasswordChar
        {
            get { return this.passwordChar; }
            set
            {
                this.passwordChar = value;
                this.OnPropertyChanged("PasswordChar");
            }
        }
        /// <summary>
        /// Starts as Star. The property is hidden from the grid but still writable.
        /// </summary>
        private SilverPasswordChar passwordChar = SilverPasswordChar.Star;

        [ClientOption]
        [PropertyClassification(8, "Password Minimum Length", new string[] { "Look And Feel" })]
        [WritableValue]
        public int MinimumLength
        {
            get { return this.minimumLength; }
            set
            {
                // Assigning the current value again raises no notifications. Both names are raised
                // because the design validation compares the two.
                if (this.minimumLength == value)
                    return;

                this.minimumLength = value;
                this.OnPropertyChanged("MinimumLength");
                this.OnPropertyChanged("MaximumLength");
            }
        }
        private int minimumLength;

        [ClientOption]
        [PropertyClassification(9, "Password Maximum Length", new string[] { "Look And Feel" })]
        [WritableValue]
        public int MaximumLength
        {
            get { return this.maximumLength; }
            set
            {
                if (this.maximumLength == value)
                    return;

                this.maximumLength = value;
                this.OnPropertyChanged("MinimumLength");
                this.OnPropertyChanged("MaximumLength");
            }
        }
        /// <summary>
        /// With minimumLength at 0 and maximumLength at 8, a new instance passes the design-time
        /// checks.
        /// </summary>
        private int maximumLength = 8;

        public PasswordTextBoxLookAndFeelProvider()
        {
        }

        public PasswordTextBoxLookAndFeelProvider(string owningComponentId)
            : base(owningComponentId)
        {
        }

        protected override string GetValue()
        {
            // A null value is normalized to "" so that the length checks below never dereference
            // null.
            return this.Value ?? string.Empty;
        }
        
        public override bool IsWatermarkVisible
        {
            get { return false; }
        }

        public override bool IsTranslateVisible
        {
            get { return false; }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>(base.GetValidationIssues());

            // Only negative values fail. For example, -1 is reported and 0 is accepted.
            if(this.MinimumLength <= -1)
            {
                validationIssues.Add(new ValidationIssue(this.MinimumLength, "Value must be greater than -1", null, BreakLevel.Fatal, "MinimumLength"));
            }

            if (this.MaximumLength <= -1)
            {
                validationIssues.Add(new ValidationIssue(this.MaximumLength, "Value must be greater than -1", null, BreakLevel.Fatal, "MaximumLength"));
            }

            // Equal bounds also fail. For example, 8 and 8 add one issue tagged MaximumLength and
            // one tagged MinimumLength.
            if (this.MinimumLength >= this.MaximumLength)
            {
                validationIssues.Add(new ValidationIssue(this.MaximumLength, "Password Maximum Length cannot be less than or equal to Password Minimum Length", null, BreakLevel.Fatal, "MaximumLength"));
                validationIssues.Add(new ValidationIssue(this.MinimumLength, "Password Minimum Length cannot be greater than or equal to Password Maximum Length", null, BreakLevel.Fatal, "MinimumLength"));
            }

            return validationIssues.ToArray();
        }


        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>(base.GetRuntimeValidationIssues());

            // Example: MinimumLength 6 and the value "abc" (length 3) adds the "less than 6"
            // issue.
            if ((this.GetValue() ?? string.Empty).Length < this.MinimumLength)
            {
                validationIssues.Add(new ValidationIssue(this, string.Format(Translation.TranslateText("Password length cannot be less than {0}"), this.MinimumLength)));
            }

            // A MaximumLength of 0 skips the upper bound at runtime, so any length is accepted.
            if(this.MaximumLength != 0)
            {
                if ((this.GetValue() ?? string.Empty).Length > this.MaximumLength)
                {
                    validationIssues.Add(new ValidationIssue(this, string.Format(Translation.TranslateText("Password length cannot be greater than {0}"), this.MaximumLength)));
                }
            }

            // Whitespace counts as empty here. For example, "   " passes a minimum length of 3 but
            // still fails the required check.
            if(string.IsNullOrWhiteSpace(this.GetValue()) && !this.RequiredOnOutputs.IsEmpty())
            {
                string[] invalidOutcome;
                validationIssues.Add(new ValidationIssue(this, this.GetRuntimeErrorMessage(out invalidOutcome), invalidOutcome));
            }

            return validationIssues.ToArray();
        }
    }
}
