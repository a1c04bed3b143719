/*
 * Defines the single-line text form control; its designer text is kept as the inherited
 * DefaultValue. Text and DefaultValue are linked: the default is exposed only when StaticInput is
 * on and reads as empty otherwise. Maximum and minimum length settings feed runtime validation,
 * with an unset maximum reading as 65535, and the control advertises five trigger types. The text
 * area and rich-text box subclasses override Text, the limits and IsCopyable.
 */
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Form.ComponentData.Composite;
using TorveNor.Design.Form.Utils;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.Flow;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    [PersistChildren(false)]
    [ValidationReference(typeof(CheckMinLengthRule), FieldName = "MinimumNumber", MinValue = "0", MaxValue = "65535", Inclusive = true)]
    [ValidationReference(typeof(CheckMaxLengthRule), FieldName = "MaximumNumber", MinValue = "0", MaxValue = "65535", Inclusive = true)]
    [AutoRegisterMethodsOnClass(true, "Data", "Editable - TextBox")]
    [ProvidesTriggerAction(typeof(SetFocusAction), FormTriggerType.Enter)]
    [ProvidesTriggerAction(typeof(FocusFormAction), FormTriggerType.Exit)]
    [ProvidesTriggerAction(typeof(ClearControlAction), FormTriggerType.Clear)]
    [ProvidesTriggerAction(typeof(ValueChangedAction), FormTriggerType.ValueChanged)]
    [ProvidesTriggerAction(typeof(ValueChangedAction), FormTriggerType.StoppedTyping)]
    [DescribesComponentData(typeof(StringDescriptor), ValueFromProperty = nameof(DefaultValue))]
    public class CompositeTextBox : BaseCompositeDataControl<string>, IRaiseValueChangeEventOnExit, ICopyTextSourceControl, IFormComponent
    {
        /// <summary>
        /// Maximum_Length works out to 32767 * 2 + 1 = 65535, matching the MaxValue in the length
        /// ValidationReference attributes.
        /// </summary>
        public const int Minimum_Length = 0;
        public const int Maximum_Length = Int16.MaxValue * 2 + 1;

        public CompositeTextBox()
            : base()
        {
            ComponentName = "TextBox";
        }

        /// <summary>
        /// Plain field; toggling it changes what DefaultValue and Text return.
        /// </summary>
        bool staticinput;

        [WritableValue]
        [PropertyClassification(105, "Static Input", "Common Properties")]
        public override bool StaticInput
        {
            get { return staticinput; }
            set { staticinput = value; OnPropertyChanged(nameof(StaticInput)); }
        }

        [ClientOption]
        [PropertyHiddenByValue(nameof(StaticInput), true, false)]
        [WritableValue]
        [PropertyClassification(105, "Text", "Common Properties")]
        public virtual string Text
        {
            // Reads through DefaultValue, so with StaticInput off it returns empty even after a
            // value was set. A null default also reads as empty.
            get
            {
                if (string.IsNullOrEmpty(this.DefaultValue))
                {
                    return string.Empty;
                }
                else
                {
                    return this.DefaultValue;
                }
            }
            // Writes to DefaultValue, which stores the text even when StaticInput is off; it stays
            // hidden until StaticInput is turned on.
            set
            {
                this.DefaultValue = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        int maximumNumber;
        int minimumNumber;

        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {
            // Reads as empty whenever StaticInput is false, whatever is stored in the base.
            get
            {
                if (!this.StaticInput)
                {
                    return string.Empty;
                }

                return base.DefaultValue;
            }
            set { base.DefaultValue = value; }
        }

        [ClientOption]
        [PropertyClassification(7, "Maximum Length", "Behavior")]
        [WritableValue]
        public virtual int MaximumNumber
        {
            // A stored 0 means unset and reads as Maximum_Length, so an unset limit acts as 65535
            // in validation. Any other stored value is returned as is.
            get
            {
                if (this.maximumNumber == 0)
                    return CompositeTextBox.Maximum_Length;

                return this.maximumNumber;
            }
            set
            {
                this.maximumNumber = value;
                OnPropertyChanged(nameof(MaximumNumber));
            }
        }

        [ClientOption]
        [PropertyClassification(8, "Minimum Length", "Behavior")]
        [WritableValue]
        public virtual int MinimumNumber
        {
            // 0 by default, so no minimum length applies unless one is set.
            get { return minimumNumber; }
            set
            {
                minimumNumber = value;
                OnPropertyChanged(nameof(MinimumNumber));
            }
        }

        string watermarkText = string.Empty;
        [TranslateValue]
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Watermark", "View")]
        public virtual string WatermarkText
        {
            // Starts empty and is marked for translation.
            get { return this.watermarkText; }
            set { this.ChangeProperty(ref this.watermarkText, value); }
        }

        [WritableValue]
        [PropertyClassification(20, "Translate Text", "View")]
        public override bool Translate { get => base.Translate; set => base.Translate = value; }

        public override FormTriggerType[] ProvidedEvents
        {
            get
            {
                return new FormTriggerType[]
                {
                    FormTriggerType.Enter,
                    FormTriggerType.Exit,
                    FormTriggerType.Clear,
                    FormTriggerType.ValueChanged,
                    FormTriggerType.StoppedTyping
                };
            }
        }

        /// <summary>
        /// Appends to the base issues. It adds a required-value issue when the text is null or
        /// empty and RequiredOnOutputs has entries, then fatal length issues. With MinimumNumber 3,
        /// the value "ab" (length 2) fails; with MaximumNumber left at 0, only text longer than
        /// 65535 characters fails.
        /// </summary>
        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            // Null becomes empty so the Length checks below cannot throw.
            var text = GetValue() ?? string.Empty;

            var validationIssues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? new ValidationIssue[0]);

            if (string.IsNullOrEmpty(text) && !ArrayUtilities.IsEmpty(this.RequiredOnOutputs))
            {
                string[] ruleOutputs;
                validationIssues.Add(new ValidationIssue(this, this.GetRuntimeErrorMessage(out ruleOutputs), ruleOutputs));
            }

            // Runs even on empty text, so an empty value with MinimumNumber 3 gets a length issue
            // in addition to any required issue.
            if (text.Length < MinimumNumber)
            {
                validationIssues.Add(new ValidationIssue(this,
                    string.Format(TranslationServiceHelper.GetMyTranslatedText("'{0}' must have minimum {1} characters."), this.DataName, this.MinimumNumber), null, BreakLevel.Fatal));
            }

            if (text.Length > MaximumNumber)
            {
                validationIssues.Add(new ValidationIssue(this,
                    string.Format(TranslationServiceHelper.GetMyTranslatedText("'{0}' must have less than or equals to {1} characters."), this.DataName, this.MaximumNumber), null, BreakLevel.Fatal));
            }

            return validationIssues.ToArray();
        }

        /// <summary>
        /// Client option whose setter raises no change notification.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", "Behavior")]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; } = false;

        /// <summary>
        /// Virtual so subclasses can opt out; the rich-text box returns false.
        /// </summary>
        [PropertyHidden]
        public virtual bool IsCopyable => true;
    }
}
