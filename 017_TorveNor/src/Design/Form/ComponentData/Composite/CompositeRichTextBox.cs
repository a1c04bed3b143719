/*
 * Specialises the text area as a rich-text editor with a larger default size, a rich-text editor
 * for its Text property, and copying turned off. The inherited length, row and watermark settings
 * are overridden as hidden auto-properties. Runtime validation is replaced so that it reports only
 * a missing required value.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Form.Utils;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using Welnotec.Components;
using TorveNor.Utilities.Data;
using TorveNor.Design.Form.ComponentData.Composite;
using NorbeTix.UI.Forms;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    [PersistChildren(false)]
    [AutoRegisterMethodsOnClass(true, "Data", "Editable - Rich TextBox")]
    [ProvidesTriggerAction(typeof(ValueChangedAction), FormTriggerType.ValueChanged)]
    [ProvidesTriggerAction(typeof(ClearControlAction), FormTriggerType.Clear)]
    [ProvidesTriggerAction(typeof(FocusFormAction), FormTriggerType.Exit)]
    public class CompositeRichTextBox : CompositeTextArea
    {
        /// <summary>
        /// Requests a 200 by 350 size with SetMinSize on, and sets defaultComponentName alongside
        /// ComponentName.
        /// </summary>
        public CompositeRichTextBox()
        {
            ComponentName = "Rich TextBox";
            RequestedWidth = 200;
            RequestedHeight = 350;
            SetMinSize = true;
            defaultComponentName = "Rich TextBox";
        }

        [PropertyClassification(5, "Text", "Common Properties")]
        [PropertyHiddenByValue(nameof(StaticInput), true, false)]
        [RichTextInputEditor(true)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }
        /// <summary>
        /// These auto-properties replace the inherited accessors with plain storage, so
        /// MaximumNumber here reads 0 by default instead of the text box's 65535 fallback. The
        /// validation below never reads any of them.
        /// </summary>
        [PropertyHidden]
        public override int MaximumNumber { get; set; }
        [PropertyHidden]
        public override int MinimumNumber { get; set; }
        [PropertyHidden]
        public override bool SpecifyMaxRows { get; set; }
        [PropertyHidden]
        public override int MaxRows { get; set; }
        [PropertyHidden]
        public override string WatermarkText { get; set; }

        /// <summary>
        /// Builds its list without calling the base, so the text box's minimum and maximum length
        /// checks do not apply. The single issue arises only when the text is null or empty and
        /// RequiredOnOutputs has entries.
        /// </summary>
        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            //ignore base control required validation
            var richText = GetValue();
            if (richText == null)
                richText = string.Empty;
            var validationIssues = new List<ValidationIssue>(new ValidationIssue[0]);

            if (string.IsNullOrEmpty(richText) && !ArrayUtilities.IsEmpty(this.RequiredOnOutputs))
            {
                string[] ruleOutputs;
                validationIssues.Add(new ValidationIssue(this, this.GetRuntimeErrorMessage(out ruleOutputs), ruleOutputs));
            }

            return validationIssues.ToArray();
        }

        /// <summary>
        /// Always false, overriding the text box's true.
        /// </summary>
        [PropertyHidden]
        public override bool IsCopyable => false;
    }
}
