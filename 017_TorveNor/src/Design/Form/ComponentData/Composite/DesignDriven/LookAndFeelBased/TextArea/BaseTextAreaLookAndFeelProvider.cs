/*
 * Base look-and-feel for multi-line text inputs that hold string data. Text reads and writes
 * DefaultValue, and DefaultValue only returns the stored value while StaticInput is true,
 * otherwise an empty string. So editing Text has no visible effect until StaticInput is switched
 * on. Subclasses change the default height and the watermark visibility. Runtime validation adds a
 * required-field issue when the value is empty and the component is required on some output.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextArea;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextArea
{
    [Writable]
    [Welnotec.Components.ClientOptionProvider]
    public class BaseTextAreaLookAndFeelProvider : BaseDataLookAndFeelProvider<string>, IWatermarkProvider, ICopyTextSourceLookAndFeelProvider
    {
        /// <summary>
        /// Defaults to 80. Subclasses override it, for example the rich text area uses 350.
        /// </summary>
        [PropertyHidden]
        public virtual double DefaultHeight { get; set; } = 80;
        public BaseTextAreaLookAndFeelProvider()
        {
        }
        public BaseTextAreaLookAndFeelProvider(string owningComponentId)
            : base(owningComponentId)
        {
        }

        public virtual bool IsWatermarkVisible => true;

        public bool IsTranslateVisible => true;

        [PropertyClassification(5, "Static Input", new string[] { "Look And Feel" })]
        public override bool StaticInput
        {
            get
            {
                return this.staticInput;
            }
            set
            {
                // Both StaticInput and InputData are passed as the names tied to this change, so
                // anything watching InputData is told when the static flag flips.
                this.ChangeProperty(ref this.staticInput, value, new string[] { "StaticInput", "InputData" });
            }
        }
        private bool staticInput;

        [PropertyHidden]
        public override string DefaultValue
        {
            get
            {
                // The stored value survives while StaticInput is false; it is only masked. For
                // example, setting "abc" with StaticInput false reads back as "" and reads back as
                // "abc" once StaticInput is set true.
                return this.StaticInput ? base.DefaultValue : string.Empty;
            }
            set
            {
                base.DefaultValue = value;
            }
        }

        [Welnotec.Components.ClientOption]
        [WritableValue]
        [LongTextPropertyEditor(70)]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [PropertyClassification(6, "Text", new string[] { "Look And Feel" })]
        public virtual string Text
        {
            get
            {
                // Normalizes a null DefaultValue to an empty string so that bound editors never
                // receive null.
                return string.IsNullOrEmpty(this.DefaultValue) ? string.Empty : this.DefaultValue;
            }
            set
            {
                this.DefaultValue = value;
                this.OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// A new array is built on every read, so callers may modify the result without affecting
        /// later calls.
        /// </summary>
        public override TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            get { return new TorveNor.ComponentData.FormTriggerType[] { TorveNor.ComponentData.FormTriggerType.Enter, TorveNor.ComponentData.FormTriggerType.Exit, TorveNor.ComponentData.FormTriggerType.Clear, TorveNor.ComponentData.FormTriggerType.ValueChanged, TorveNor.ComponentData.FormTriggerType.StoppedTyping }; }
        }

        public bool IsCopyable
        {
            get { return true; }
        }

        /// <summary>
        /// A null Value becomes "" before the check. A null result from the base is treated as no
        /// issues.
        /// </summary>
        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            string val = Convert.ToString(Value);
            if (val == null)
                val = string.Empty;

            List<ValidationIssue> validationIssues = new List<ValidationIssue>(base.GetRuntimeValidationIssues() ?? Array.Empty<ValidationIssue>());
            // Example: Value is null and the component is required on one output, so one issue is
            // added on top of whatever the base returned.
            if (string.IsNullOrEmpty(val) && !this.RequiredOnOutputs.IsEmpty())
            {
                validationIssues.Add(new ValidationIssue(this, GetRuntimeErrorMessage(out string[] invalidOutcome), invalidOutcome));
            }

            return validationIssues.ToArray();
        }
    }
}
