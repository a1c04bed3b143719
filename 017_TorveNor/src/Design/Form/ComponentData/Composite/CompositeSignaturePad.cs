/*
 * Defines a signature-capture form control whose value is a SignaturePadInfo object held in
 * ValueObject. The constructor seeds an empty SignaturePadInfo as the default, static input is
 * forced off, and ValueChanged is the only trigger type offered. SetValue refuses null. Runtime
 * validation treats a value with missing or very short DataJSON as empty when the control is
 * required on any output.
 */
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.Utils;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Serilog;
using Welnotec.Components;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData.Composite;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    [AutoRegisterMethodsOnClass(true, "Data", "Editable - Signature Pad")]
    public class CompositeSignaturePad : BaseCompositeDataControl<SignaturePadInfo>
    {
        /// <summary>
        /// Backing fields for the client options that show the Clear and Undo buttons; both start
        /// false.
        /// </summary>
        private bool showClearBtn;
        private bool showUndoBtn;

        /// <summary>
        /// Sets a non-null SignaturePadInfo as the default, so a new pad starts with a value object
        /// rather than null.
        /// </summary>
        public CompositeSignaturePad() : base()
        {
            ComponentName = "Signature Pad";
            defaultComponentName = "Signature Pad";
            DefaultValue = new SignaturePadInfo();
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(22, "Show Clear Button", "Common Properties")]
        public bool ShowClearBtn
        {
            get => this.showClearBtn;
            set
            {
                this.showClearBtn = value;
                OnPropertyChanged(nameof(ShowClearBtn));
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(22, "Show Undo Button", "Common Properties")]
        public bool ShowUndoBtn
        {
            get => this.showUndoBtn;
            set
            {
                this.showUndoBtn = value;
                OnPropertyChanged(nameof(ShowUndoBtn));
            }
        }

        /// <summary>
        /// Always reads false, and any write stores false in the base, so the pad can never be
        /// switched to static input.
        /// </summary>
        [PropertyHidden]
        public override bool StaticInput { get => false; set => base.StaticInput = false; }

        [PropertyHidden]
        public override SignaturePadInfo DefaultValue { get => base.DefaultValue; set => base.DefaultValue = value; }

        /// <summary>
        /// Key triggers are not offered for this control.
        /// </summary>
        public override bool ShowKeyTriggers => false;

        /// <summary>
        /// Built anew on each read, holding just ValueChanged.
        /// </summary>
        public override TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            get
            {
                return new TorveNor.ComponentData.FormTriggerType[]
                {
                    TorveNor.ComponentData.FormTriggerType.ValueChanged,
                };
            }
        }

        /// <summary>
        /// Casts ValueObject directly; a null ValueObject comes back as null.
        /// </summary>
        protected override SignaturePadInfo GetValue()
        {
            return (SignaturePadInfo)ValueObject;
        }

        /// <summary>
        /// Rejects null and returns false without touching ValueObject. Any non-null value is
        /// stored and true is returned.
        /// </summary>
        protected override bool SetValue(SignaturePadInfo value)
        {
            if (value != null)
            {
                ValueObject = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps the base issues, or an empty list when the base returns null. It adds the
        /// required-value issue only when RequiredOnOutputs has entries.
        /// </summary>
        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            var baseIssues = base.GetRuntimeValidationIssues();
            var validationIssues = new List<ValidationIssue>(baseIssues ?? new ValidationIssue[0]);

            var value = GetValue();
            // A value counts as empty when it is null, has null DataJSON, or has DataJSON shorter
            // than 5 characters. For example, a four-character DataJSON fails a required pad while
            // a five-character one passes.
            if (value == null || value.DataJSON == null || value.DataJSON.Length < 5)
            {
                if (!ArrayUtilities.IsEmpty(this.RequiredOnOutputs))
                {
                    string[] ruleOutputs;
                    validationIssues.Add(new ValidationIssue(this, this.GetRuntimeErrorMessage(out ruleOutputs), ruleOutputs));
                }
            }

            return validationIssues.ToArray();
        }
    }
}
