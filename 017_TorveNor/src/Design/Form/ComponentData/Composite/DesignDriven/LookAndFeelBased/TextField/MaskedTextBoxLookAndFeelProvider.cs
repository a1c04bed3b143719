/*
 * Configures a text box whose value is checked at runtime by TextType. Number, Decimal, Currency,
 * EmailAddress, SSN and PhoneNumber use built-in patterns, Custom uses the CustomRegex pattern,
 * and Any skips the check. The design-time Text property is a view over DefaultValue, which is
 * forced to an empty string unless StaticInput is on. The OnPropertyChanged override also clears
 * Text when StaticInput is switched off. GetRuntimeValidationIssues joins base issues, a required
 * check on GetValue and the pattern check.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System;
using TorveNor.Utilities;
using Welnotec.Components;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextField
{
    [Writable]
    [ClientOptionProvider]
    public class MaskedTextBoxLookAndFeelProvider : BaseTextFieldLookAndFeelProvider<string>
    {
        public const string NAME = "Masked Text Box";

        private const int MINIMUM_LENGTH = 0;
        private const int MAXIMUM_LENGTH = 65535;

        #region Constructors
        public MaskedTextBoxLookAndFeelProvider() { }
        public MaskedTextBoxLookAndFeelProvider(string owningComponentId) : base(owningComponentId) { }
        #endregion
        #region TextType

        private TextType textType = TextType.Any;

        /// <summary>
        /// The Mask type is used to determine how validations work.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Value Type", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        public TextType TextType
        {
            get { return textType; }
            // IsWatermarkVisible is notified because it depends on the type: PhoneNumber and SSN
            // hide the watermark.
            set { textType = value; OnPropertyChanged("TextType"); OnPropertyChanged("IsWatermarkVisible"); }
        }
        #endregion
        #region CustomRegex

        private string customRegex;

        /// <summary>
        /// Defines the Mask value to validate against
        /// </summary>
        [WritableValue]
        [PropertyHiddenByValue("TextType", TextType.Custom, false)]
        [PropertyClassification(5, "Custom Mask (Regex)", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        public string CustomRegex
        {
            get { return customRegex; }
            set { customRegex = value; OnPropertyChanged("CustomRegex"); }
        }
        #endregion

        #region Overrides BaseInputLookAndFeelProvider

        #region StaticInput
        private bool staticinput;
        [WritableValue]
        [ClientOption]
        [PropertyClassification(8, "Static Input", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        public override bool StaticInput
        {
            get { return staticinput; }
            set { staticinput = value; OnPropertyChanged("StaticInput"); }
        }
        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [PropertyClassification(9, "Text", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        public string Text
        {
            // DefaultValue stores null as an empty string, and this getter adds a second guard, so
            // Text never returns null.
            get { return DefaultValue ?? string.Empty; }
            set
            {
                // While StaticInput is off, any assignment stores an empty string, so StaticInput
                // must be turned on before Text is set if the value is to be kept.
                if (!StaticInput)
                {
                    DefaultValue = string.Empty;
                }
                else
                {
                    DefaultValue = value;
                }
                OnPropertyChanged(nameof(Text));
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {
            get { return base.DefaultValue; }
            // Null is stored as an empty string.
            set { base.DefaultValue = value ?? string.Empty; }
        }

        #region MaximumNumber
        private int maximumNumber;
        /// <summary>
        /// The number should be the maximum length of the text entered in the text box.
        /// </summary>
        [ClientOption]
        [PropertyClassification(10, "Maximum Length", categoryNames: new string[] { PROPERTY_CATEGORY_LOOK_AND_FEEL })]
        [WritableValue]
        [PropertyHiddenByValue("TextType", TextType.PhoneNumber, true)]
        [PropertyHiddenByValue("TextType", TextType.SSN, true)]
        public int MaximumNumber
        {
            get
            {
                // Zero, the unset value, maps to MAXIMUM_LENGTH (65535); other values, including
                // negative ones, are returned unchanged.
                if (maximumNumber == 0)
                    return MAXIMUM_LENGTH;

                return maximumNumber;
            }

            set
            {
                maximumNumber = value;
                OnPropertyChanged(nameof(MaximumNumber));
            }
        }
        #endregion
        /// <summary>
        /// Override as watermark.Text is not editable for some masks
        /// </summary>
        public override bool IsWatermarkVisible
        {
            get
            {
                if (TextType == TextType.PhoneNumber || TextType == TextType.SSN)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Translation is offered on the same condition as the watermark.
        /// </summary>
        public override bool IsTranslateVisible => IsWatermarkVisible;

        #endregion
        #endregion

        #region BaseLookAndFeelProvider<string> Overrides

        protected override string GetValue()
        {
            // A null Value becomes an empty string, so the regex checks below never receive null.
            return Value ?? string.Empty;
        }

        #endregion
        #region Implementation

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            bool isValid = false;
            List<ValidationIssue> result = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);
            // The required issue depends only on an empty value and a required output. The pattern
            // checks still run afterward, so an empty Number value passes its pattern while an
            // empty Decimal value fails its own.
            if (string.IsNullOrEmpty(GetValue()) && !ArrayUtilities.IsEmpty(RequiredOnOutputs))
            {
                string[] reasonParams = new string[0];
                result.Add(new ValidationIssue(this, this.GetRuntimeErrorMessage(out reasonParams), reasonParams));
            }

            // Custom returns early after its own check, so the built-in patterns below are never
            // consulted for it.
            if (textType == TextType.Custom)
            {
                if (string.IsNullOrEmpty(CustomRegex))
                {
                    result.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Please Provide the valid custom mask"), null, BreakLevel.Fatal, "CustomRegex"));
                }
                else
                {
                    try
                    {
                        // The one-second timeout limits matching time. A timeout is reported
                        // against Text as invalid input. An ArgumentException, which Regex throws
                        // for a malformed pattern, is reported against CustomRegex instead.
                        if (!Regex.IsMatch(GetValue(), CustomRegex, RegexOptions.None, TimeSpan.FromSeconds(1)))
                        {
                            result.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText(string.Format("Please enter valid text")), null, BreakLevel.Fatal, nameof(Text)));
                        }
                    }
                    catch (RegexMatchTimeoutException)
                    {
                        result.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText(string.Format("Please enter valid text")), null, BreakLevel.Fatal, nameof(Text)));
                    }
                    catch (ArgumentException)
                    {
                        result.Add(new ValidationIssue(this, TranslationServiceHelper.GetMyTranslatedText("Please Provide the valid custom mask"), null, BreakLevel.Fatal, "CustomRegex"));
                    }
                }

                return result.ToArray();
            }

            // Each type is tested only against its own pattern, and a type not matched here leaves
            // isValid false. Examples: Number accepts "" and "42". Decimal accepts "3.14" and
            // "3,14" but not ".5". Currency accepts "$12.5" but not "$12.345". SSN needs
            // "123-45-6789". PhoneNumber needs "(123) 456-7890".
            if (textType == TextType.Number && Regex.IsMatch(GetValue(), @"^\d*[0-9]?$"))
            {
                isValid = true;
            }
            else if (textType == TextType.EmailAddress && Regex.IsMatch(GetValue(), @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$"))
            {
                isValid = true;
            }
            else if (textType == TextType.Decimal && Regex.IsMatch(GetValue(), @"^\d*[0-9](|\.\d*[0-9]|,\d*[0-9])?$"))
            {
                isValid = true;
            }
            else if (textType == TextType.Currency && Regex.IsMatch(GetValue(), @"^\$?\d+[.]?(\d{1,2})?$"))
            {
                isValid = true;
            }
            else if (textType == TextType.SSN && Regex.IsMatch(GetValue(), @"^\d{3}-\d{2}-\d{4}$"))
            {
                isValid = true;
            }
            else if (textType == TextType.PhoneNumber && Regex.IsMatch(GetValue(), @"^\(\d{3}\)\s\d{3}-\d{4}$"))
            {
                isValid = true;
            }
            else if (textType == TextType.Any)
            {
                //This condition is to validate if specified 'textType' is 'Any'. By default the isValid flag is false, so if we don't set this flag to true for
                //for 'textType' 'Text' validation issues for any input text would get pushed in the list.
                isValid = true;
            }

            if (!isValid)
            {
                // The translated template is filled with the enum member's name, for example
                // "Please enter valid EmailAddress".
                result.Add(new ValidationIssue(this, string.Format(TranslationServiceHelper.GetMyTranslatedText("Please enter valid {0}"), TextType.ToString()), null, BreakLevel.Fatal, nameof(Text)));
            }

            return result.ToArray();
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // Clearing Text goes through its setter, which stores an empty DefaultValue, while
            // turning StaticInput on leaves Text as is. The setter then raises a Text notice,
            // which does not match StaticInput, so the call does not recurse.
            if (propertyName == nameof(StaticInput) && !StaticInput)
            {
                Text = string.Empty;
            }
        }

        #endregion
    }
}
