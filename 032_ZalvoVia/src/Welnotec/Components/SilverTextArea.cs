/*
 * Multi-line text input component whose value is a string on DataContentBase. Text returns a
 * locally set value and otherwise falls back to DefaultValue, which returns an empty string in
 * place of null. Turning StaticInput off clears DefaultValue, so a non-static area has no preset
 * text unless Text was set directly. Label attributes follow the UseFormFont pattern used by the
 * other components, with null replaced by a fresh LabelAttributes.
 */
using System;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;

using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design;

namespace Welnotec.Components
{
    public class SilverTextArea : DataContentBase<object, string>, IRaiseValueChangeEventOnExit
    {
        private bool useFormFont = false;
        private LabelAttributes labelAttributes;
        private string text;
        private string watermarkText = string.Empty;
        private string cssClass;

        [PropertyClassification(5, "Text", "Common Properties")]
        [PropertyHiddenByValue("StaticInput", true, false)]
        [LongTextPropertyEditor(70)]
        public string Text
        {
            get
            {
                // For example, text null and DefaultValue "Hi" give "Hi", while text "Bye" gives
                // "Bye". The setter only writes the field and raises no notification.
                return string.IsNullOrEmpty(text) ? DefaultValue : text;
            }
            set
            {
                text = value;
            }
        }

        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {

            // Normalises a null or empty base value to string.Empty, so the Text fallback never
            // yields null.
            get { return string.IsNullOrEmpty(base.DefaultValue) ? string.Empty : base.DefaultValue; }
            set
            {
                base.DefaultValue = value;
                // Text is notified because its getter falls back to this value.
                OnPropertyChanged("Text");
            }
        }
        [WritableValue]
        [PropertyClassification(0, "Static Input", "Common Properties")]
        public override bool StaticInput
        {
            get
            {
                return base.StaticInput;
            }
            set
            {
                // The base is set first, then the value is cleared only when static input is
                // turned off. The null goes through the override setter, so Text is notified and
                // reads "" afterwards. Turning it on leaves DefaultValue as it was.
                base.StaticInput = value;
                if (!value)
                {
                    DefaultValue = null;
                }
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                return this.GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                // Null is swapped for a new instance, so this setter never leaves the field null.
                if (value == null)
                    labelAttributes = new LabelAttributes();
                else
                    labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }

            set
            {
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Watermark", "View")]
        public string WatermarkText
        {
            get { return this.watermarkText; }
            set { this.ChangeProperty(ref this.watermarkText, value, "WatermarkText"); }
        }
        
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String CssClass
        {
            get => cssClass;
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", "Behavior")]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }
    }
}
