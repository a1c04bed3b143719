/*
 * A form text box whose entered value is checked against a format: one built in per TextType
 * (number, decimal, currency, email, SSN, phone, or anything) or a designer-supplied regular
 * expression. Setters raise change notifications for dependent properties too, such as
 * ShowCustomDisplayMask, so visibility rules keyed on them are re-evaluated. In static-input mode
 * the value comes from Text, which is stored in DefaultValue, and ControlValues outputs nothing.
 * Otherwise the user-entered ValueObject is output under DataName. GetRuntimeValidationIssues
 * merges the base issues, the required check and the format check into one array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using NorbeTix.UI.Utilities;
using System.Runtime.CompilerServices;

namespace Welnotec.Components
{
    public class SilverAdvancedMaskedTextBox : DataContentBase<object, string>, IRaiseValueChangeEventOnExit, ITranslate
    {
        public const int Minimum_Length = 0;
        /// <summary>
        /// 65535, returned by MaximumNumber while the stored value is 0, meaning unset.
        /// </summary>
        public const int Maximum_Length = UInt16.MaxValue;

        private string watermarkText = String.Empty;
        private bool useFormFont = false;
        private LabelAttributes labelAttributes;
        private bool staticinput = false;
        private bool translate = false;
        private string cssClass;
        private TextType textType;
        private string customRegex;
        private string customDisplayMask;
        private int maximumNumber = 0;
        private bool overrideDisplayMask = false;

        public SilverAdvancedMaskedTextBox() : base()
        {
            Initialize();
        }

        public void Initialize()
        {
            defaultComponentName = "AdvancedMaskedTextBox";
            // Each instance gets a fresh GUID, so two new text boxes never share a component id.
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = defaultComponentName;
            this.RequestedWidth = 200;
            this.RequestedHeight = 25;
        }

        [WritableValue]
        [ClientOption]
        [PropertyClassification(4, "Value Type", new string[] { "Common Properties" })]
        public TextType TextType
        {
            get { return textType; }
            set
            {
                // Three notifications are raised because ShowCustomDisplayMask reads TextType, and
                // the visibility of CustomDisplayMask is keyed on ShowCustomDisplayMask.
                textType = value;
                OnPropertyChanged("TextType");
                OnPropertyChanged("CustomDisplayMask");
                OnPropertyChanged("ShowCustomDisplayMask");
            }
        }

        /// <summary>
        /// Visible only when TextType is Custom. At runtime the entered value must match this
        /// pattern within a one-second timeout.
        /// </summary>
        [WritableValue]
        [PropertyClassification(5, "Custom Mask (Regex)", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("TextType", TextType.Custom, false)]
        public string CustomRegex
        {
            get { return customRegex; }
            set
            {
                customRegex = value;
                OnPropertyChanged("CustomRegex");
            }
        }

        [WritableValue]
        [ClientOption]
        [PropertyClassification(6, "Override Display Mask", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("TextType",TextType.Custom, false)]
        public bool OverrideDisplayMask
        {
            get { return overrideDisplayMask; }
            set
            {
                overrideDisplayMask = value;
                OnPropertyChanged("OverrideDisplayMask");
                // Notifies ShowCustomDisplayMask too, since that value depends on this flag.
                OnPropertyChanged("ShowCustomDisplayMask");
            }
        }

        [WritableValue]	
        [ClientOption]
        [PropertyClassification(7, "Custom Display Mask", new string[] { "Common Properties" })]
        [PropertyHiddenByValue("ShowCustomDisplayMask", true, false)]
        public string CustomDisplayMask
        {
            get { return customDisplayMask; }
            set
            {
                customDisplayMask = value;
                OnPropertyChanged("CustomDisplayMask");
            }
        }

        [WritableValue]
        [PropertyClassification(8, "Static Input", new string[] { "Common Properties" })]
        public override bool StaticInput
        {
            get { return staticinput; }
            set
            {
                staticinput = value;
                OnPropertyChanged("StaticInput");
            }
        }

        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [PropertyClassification(9, "Text", new string[] { "Common Properties" })]
        public string Text
        {
            get { return this.DefaultValue ?? String.Empty; }
            set
            {
                // With StaticInput off, the assigned text is discarded and DefaultValue is
                // cleared. Text is kept only in static mode.
                if (StaticInput == false)
                    this.DefaultValue = String.Empty;
                else this.DefaultValue = value;
                OnPropertyChanged("Text");
            }
        }
        /// <summary>
        /// The actual stored static value is stored in the Text property.  This is simply a front end to that Text property
        /// to make it inherited from the DataContentBase appropriately.
        /// </summary>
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
                // A null is stored as an empty string, so Text never returns null.
                base.DefaultValue = value ?? String.Empty;
            }
        }

        [ClientOption]
        [PropertyClassification(10, "Maximum Length", new string[] { "Behavior" })]
        [PropertyHiddenByValue("TextType", TextType.PhoneNumber, true)]
        [PropertyHiddenByValue("TextType", TextType.SSN, true)]
        [WritableValue]
        public int MaximumNumber
        {
            get
            {
                // A stored 0 means unset. A box never given a limit reports 65535, while one set
                // to 50 reports 50. Setting 0 again restores 65535.
                if (maximumNumber == 0)
                    return Maximum_Length;
                else return maximumNumber;
            }
            set
            {
                maximumNumber = value;
                OnPropertyChanged("MaximumNumber");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // The value is resolved through GetLabelAttributes using the current UseFormFont flag
            // and the stored field, which is passed by reference.
            get { return GetLabelAttributes(useFormFont, ref labelAttributes); }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                // Also names LabelAttributes, whose getter depends on this flag, so its value is
                // re-read.
                this.ChangeProperty(ref useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(16, "Watermark", new string[] { "View" })]
        [ClientOption]
        [TranslateValue]
        public string WatermarkText
        {
            get { return watermarkText; }
            set
            {
                watermarkText = value;
                OnPropertyChanged("WatermarkText");
            }
        }

        [WritableValue]
        [PropertyClassification(17, "Translate Watermark Text", new string[] { "View" })]
        public bool Translate
        {
            get { return translate; }
            set
            {
                this.ChangeProperty(ref translate, value, nameof(Translate));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [PropertyHidden]
        public bool ShowCustomDisplayMask
        {
            // True only for a Custom type with the override turned on. CustomDisplayMask is shown
            // only while this is true.
            get { return TextType == TextType.Custom && OverrideDisplayMask == true; }           
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", new string[] { "Behavior" })]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }

        protected override string GetValue()
        {           
            // A null value becomes an empty string, so the regex checks in validation never
            // receive null.
            if (this.ValueObject == null)
                    return String.Empty;
                return this.ValueObject.ToString();
        }
        protected override bool SetValue(string value)
        {
            // Assigns the value and returns true only when the converted old and new values
            // differ. A change that makes no difference returns false and leaves ValueObject
            // untouched.
            if (GetConvertedValue(this.ValueObject) != GetConvertedValue(value))
            {
                this.ValueObject = value;
                return true;
            }
            return false;
        }

        [PropertyHidden]
        public override DataPair[] ControlValues
        {
            get
            {
                List<DataPair> pairs = new List<DataPair>();
                // Outputs nothing in static mode or without a DataName. Otherwise it outputs one
                // pair carrying the raw ValueObject, which may be null.
                if (!StaticInput && !String.IsNullOrEmpty(DataName))
                    pairs.Add(new DataPair(DataName, this.ValueObject));

                return pairs.ToArray();
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Switching StaticInput off clears Text, and with it DefaultValue. The Text setter
            // notifies with the name "Text", so this branch is not entered again.
            if (String.Equals("StaticInput", propertyName, StringComparison.Ordinal))
                if (!StaticInput)
                    this.Text = String.Empty;
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            bool Flag = false;
            // The base class may return null, which is treated as no issues.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);
            // The required issue is added only when the value is empty and at least one output is
            // marked required.
            if (String.IsNullOrEmpty(GetValue()) && !ArrayUtilities.IsEmpty(RequiredOnOutputs))
            {
                string[] arguments;
                issues.Add(new ValidationIssue(this, GetRuntimeErrorMessage(out arguments), arguments));
            }
            if (this.textType == TextType.Custom)
            {
                if (string.IsNullOrEmpty(this.CustomRegex))
                {
                    // With a Custom type and no pattern, the entered text is not checked at all,
                    // only this configuration issue is raised.
                    issues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Please Provide the valid custom mask", false), null, BreakLevel.Fatal, nameof(CustomRegex)));
                }
                else
                {
                    try
                    {
                        // The one-second timeout bounds costly patterns. A timeout is reported as
                        // invalid text, the same as a mismatch.
                        if (!Regex.IsMatch(GetValue(), this.CustomRegex, RegexOptions.None, TimeSpan.FromSeconds(1)))
                        {
                            issues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText(string.Format("Please enter valid text"), false), null, BreakLevel.Fatal, "Text"));
                        }
                    }
                    catch (RegexMatchTimeoutException)
                    {
                        issues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText(string.Format("Please enter valid text"), false), null, BreakLevel.Fatal, "Text"));
                    }
                    catch (ArgumentException)
                    {
                        // Regex.IsMatch throws ArgumentException when the pattern cannot be
                        // parsed, so the issue is attached to CustomRegex rather than to Text.
                        issues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Please Provide the valid custom mask", false), null, BreakLevel.Fatal, nameof(CustomRegex)));
                    }
                }

                if (this.OverrideDisplayMask)
                {
                    // The display mask is checked only when the override is on. An empty mask and
                    // a mask with disallowed characters each get their own issue.
                    if (string.IsNullOrEmpty(this.CustomDisplayMask))
                    {
                        issues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Please Provide the valid custom display mask", false), null, BreakLevel.Fatal, nameof(CustomDisplayMask)));
                    }
                    else if (!Regex.IsMatch(this.CustomDisplayMask, "^[^b-zA-Z0-8]*$"))
                    {
                        // Reached when the mask contains any of b–z, A–Z or 0–8, so only 'a', '9'
                        // and non-alphanumeric characters such as '*', '-' or '(' pass. For
                        // example, "999-aa" passes and "99x" fails.
                        issues.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Only 'a * 9' and special characters allowed in Display Mask", false), null, BreakLevel.Fatal, nameof(CustomDisplayMask)));
                    }
                }

            }
            else
            {
                //Validate Number
                if (TextType == TextType.Number && Regex.IsMatch(GetValue(), @"^\d*[0-9]?$"))
                    Flag = true;

                //Validate Email Address
                else
                if (TextType == TextType.EmailAddress && Regex.IsMatch(GetValue(), @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$"))
                    Flag = true;

                //Validate Decimal
                else
                if (TextType == TextType.Decimal && Regex.IsMatch(GetValue(), @"^\d*[0-9](|\.\d*[0-9]|,\d*[0-9])?$"))
                    Flag = true;

                //Validate Currency
                else
                if (TextType == TextType.Currency && Regex.IsMatch(GetValue(), @"^\$?\d+[.]?(\d{1,2})?$"))
                    Flag = true;

                //Validate SSN
                else if (TextType == TextType.SSN && Regex.IsMatch(GetValue(), @"^\d{3}-\d{2}-\d{4}$"))
                    Flag = true;

                //Validate Phone
                else
                if (TextType == TextType.PhoneNumber && Regex.IsMatch(GetValue(), @"^\(\d{3}\)\s\d{3}-\d{4}$"))
                    Flag = true;
                else
                if (TextType == TextType.Any)
                    Flag = true;

                // Flag is set only when the value matches the pattern for its TextType, and Any
                // always passes. A Number allows digits only, and an empty value matches too,
                // while "12a" fails. A Decimal accepts "12.5" or "12,5" but rejects "12." and an
                // empty value. A Currency accepts "$10.99" or "10" but rejects "10.999". An SSN
                // must look like "123-45-6789", and a phone number like "(123) 456-7890".
                if (Flag == false)
                {
                    // The TextType name is inserted into the message, for example "Please enter
                    // valid Decimal", and the issue is attached to Text.
                    issues.Add(new ValidationIssue(this, string.Format(TranslationServiceHelper.GetMyTranslatedText("Please enter valid {0}", false), TextType.ToString()), null, BreakLevel.Fatal, "Text"));
                }
            }

            return issues.ToArray();
        }

    }
}
