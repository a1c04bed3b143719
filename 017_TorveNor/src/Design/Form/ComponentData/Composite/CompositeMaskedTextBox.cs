/*
 * Defines a form component that holds one string value and checks it at runtime against a chosen
 * text type or a user-supplied regular expression. Designer-facing properties raise
 * property-change notifications and feed the validation pass. When StaticInput is on, the
 * designer's Text becomes the default value; otherwise Text is forced to empty and the entered
 * value is published under DataName through ControlValues. GetRuntimeValidationIssues first adds
 * the base issues and a required-value issue, then appends one issue per failed format check,
 * chosen by TextType.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using Newtonsoft.Json;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    /// <summary>
    /// String-valued composite control whose value lives in ValueObject, while its configured
    /// fallback lives in DefaultValue.
    /// </summary>
    public class CompositeMaskedTextBox : BaseCompositeDataControl<String>, IRaiseValueChangeEventOnExit
    {
        public const int Minimum_Length = 0;
        /// <summary>
        /// Upper bound that MaximumNumber reports when no length has been set.
        /// </summary>
        public const int Maximum_Length = 65535;
        /// <summary>
        /// Starts empty, so the watermark shows nothing until one is configured.
        /// </summary>
        private string watermarkText = String.Empty;
        private TextType textType;
        private string customRegex;
        private bool staticinput;
        /// <summary>
        /// Zero means unset: the MaximumNumber getter then reports Maximum_Length instead.
        /// </summary>
        private int maximumNumber;


        public CompositeMaskedTextBox() : base()
        {
            this.ComponentName = "Masked TextBox";
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Value Type", new string[] { "Common Properties" })]
        public TextType TextType
        {
            get { return this.textType; }
            set
            {
                this.textType = value;
                this.OnPropertyChanged("TextType");
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Custom Mask (Regex)", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("TextType", TextType.Custom, false)]
        public string CustomRegex
        {
            get { return this.customRegex; }
            set
            {
                this.customRegex = value;
                this.OnPropertyChanged("CustomRegex");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(8, "Static Input", new string[] { "Common Properties" })]
        public override bool StaticInput
        {
            get { return this.staticinput; }
            set
            {
                this.staticinput = value;
                this.OnPropertyChanged("StaticInput");
            }
        }

        [PropertyHiddenByValue("StaticInput", true)]
        [WritableValue]
        [PropertyClassification(9, "Text", new string[] { "Common Properties" })]
        public string Text
        {
            // Falls back to empty, so callers never see null even before a default is assigned.
            get { return DefaultValue ?? string.Empty; }
            set
            {
                // The incoming value is ignored unless StaticInput is on: with StaticInput off,
                // assigning "abc" still stores an empty default.
                if (!StaticInput)
                {
                    DefaultValue = String.Empty;
                }
                else
                {
                    DefaultValue = value;
                }
                this.OnPropertyChanged("Text");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                // Null is coalesced to empty, so the base class always receives a non-null string.
                base.DefaultValue = value ?? string.Empty;
            }
        }

        [ClientOption]
        [PropertyClassification(10, "Maximum Length", new string[]
        {
            "Behavior"
        })]
        [PropertyHiddenByValue("TextType", Welnotec.Components.TextType.PhoneNumber, true)]
        [PropertyHiddenByValue("TextType", Welnotec.Components.TextType.SSN, true)]
        [WritableValue]
        public int MaximumNumber
        {
            get
            {
                // An unset field of 0 reads back as 65535, so a fresh control reports the maximum
                // length.
                if (this.maximumNumber == 0)
                {
                    return CompositeMaskedTextBox.Maximum_Length;
                }
                return this.maximumNumber;
            }
            set
            {
                this.maximumNumber = value;
                this.OnPropertyChanged("MaximumNumber");
            }
        }

        [PropertyClassification(16, "Watermark", new string[]{ "View" })]
        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue("TextType", Welnotec.Components.TextType.PhoneNumber, true)]
        [PropertyHiddenByValue("TextType", Welnotec.Components.TextType.SSN, true)]
        [TranslateValue]
        public string WatermarkText
        {
            get
            {
                return this.watermarkText;

            }
            set
            {
                this.watermarkText = value;
                this.OnPropertyChanged("WatermarkText");
            }

        }

        [ClientOption]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", new string[] { "Behavior" })]
        [WritableValue]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }
        protected override string GetValue()
        {
            // A missing value reads as empty, which the required check and the regex checks below
            // treat as no input.
            if (this.ValueObject == null)
                return string.Empty;
            return this.ValueObject.ToString();
        }

        protected override bool SetValue(string value)
        {
            // Only the converted forms are compared, so a change that converts to the same value
            // is not stored and returns false, which tells the caller nothing changed.
            if (this.GetConvertedValue(this.ValueObject) != this.GetConvertedValue(value))
            {
                // The raw string is stored, not its converted form.
                this.ValueObject = value;
                return true;
            }
            return false;
        }

        [PropertyHidden]
        public override DataPair[] ControlValues => base.ControlValues.Concat(
            (!StaticInput && !string.IsNullOrEmpty(DataName)) ?
            new[] { new DataPair(DataName, ValueObject) } : new DataPair[0])
            .ToArray();

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Turning StaticInput off clears Text, and through it DefaultValue, so a stale static
            // default does not survive; Text's own notification uses a different name and does not
            // re-enter this branch.
            if(propertyName == nameof(StaticInput) && !StaticInput)
            {
                this.Text = string.Empty;
            }
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            Boolean valid = false;
                        
            // Base issues are copied first, and a null result from the base is treated as no
            // issues.
            List<ValidationIssue> list = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);
            if (string.IsNullOrEmpty(this.GetValue()))
            {
                // An empty value is reported only when RequiredOnOutputs has entries; the message
                // and its parameters come from GetRuntimeErrorMessage.
                if (ArrayUtilities.IsEmpty(this.RequiredOnOutputs))
                {
                    //nothing to do
                }
                else
                {
                    String[] paramaters = {};
                    list.Add(new ValidationIssue(this, this.GetRuntimeErrorMessage(out paramaters), paramaters));
                }
            }

            // The switch reads the textType field, which holds the same value as the TextType
            // property used in the checks below.
            switch (textType)
            {
                case TextType.Custom:
                    // A Custom type with no pattern makes the control itself invalid, so the issue
                    // is tied to CustomRegex rather than Text.
                    if (String.IsNullOrEmpty(customRegex))
                    {
                        // Invalid control, missing information
                        list.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Please Provide the valid custom mask"), null, BreakLevel.Fatal, nameof(CustomRegex)));
                    }
                    else
                    {
                        try
                        {
                            // The one-second timeout bounds matching time for a user-supplied
                            // pattern.
                            if (!Regex.IsMatch(this.GetValue(), CustomRegex, RegexOptions.None, TimeSpan.FromSeconds(1)))
                            {
                                list.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText(string.Format("Please enter valid text")), null, BreakLevel.Fatal, nameof(Text)));
                            }
                        }
                        catch (RegexMatchTimeoutException)
                        {
                            // A match that times out is reported the same way as a value that does
                            // not match.
                            list.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText(string.Format("Please enter valid text")), null, BreakLevel.Fatal, nameof(Text)));
                        }
                        catch (ArgumentException)
                        {
                            // Regex throws ArgumentException for a malformed pattern, so the issue
                            // points at CustomRegex instead of the entered text.
                            list.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Please Provide the valid custom mask"), null, BreakLevel.Fatal, nameof(CustomRegex)));
                        }
                    }
                    break;
                default:
                    // Each branch needs both a pattern match and the matching TextType. Under
                    // Number, an empty string or "123" passes, while "12a" fails.
                    if (Regex.IsMatch(this.GetValue(), "^\\d*[0-9]?$") && TextType == TextType.Number)
                    {
                        valid = true;
                    }
                    else if (Regex.IsMatch(this.GetValue(), "^\\w+([-+.']\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*$") && TextType == TextType.EmailAddress)
                    {
                        valid = true;
                    }
                    else if (Regex.IsMatch(this.GetValue(), "^\\d*[0-9](|\\.\\d*[0-9]|,\\d*[0-9])?$") && TextType == TextType.Decimal)
                    {
                        valid = true;
                    }
                    else if (Regex.IsMatch(this.GetValue(), "^\\$?\\d+[.]?(\\d{1,2})?$") && TextType == TextType.Currency)
                    {
                        valid = true;
                    }
                    else if (Regex.IsMatch(this.GetValue(), "^\\d{3}-\\d{2}-\\d{4}$") && TextType == TextType.SSN)
                    {
                        valid = true;
                    }
                    else if (Regex.IsMatch(this.GetValue(), "^\\(\\d{3}\\)\\s\\d{3}-\\d{4}$") && TextType == TextType.PhoneNumber)
                    {
                        valid = true;
                    }
                    else if (TextType == Welnotec.Components.TextType.Any)
                    {
                        valid = true;
                    }
                    // A type with no branch here leaves valid false and always gets an issue.
                    if (!valid)
                    {
                        // The type name is put into the translated message, for example "Please
                        // enter valid Currency".
                        list.Add(new ValidationIssue(this, String.Format(TranslationServiceHelper.GetMyTranslatedText("Please enter valid {0}"), this.TextType.ToString()), null, BreakLevel.Fatal, nameof(Text)));
                    }
                    break;
            }
            return list.ToArray();
        }
    }
}
