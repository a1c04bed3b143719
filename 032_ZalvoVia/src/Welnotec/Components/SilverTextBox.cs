/*
 * Single-line text input component whose text is stored as DefaultValue. StaticInput uses its own
 * field here, defaulting to false, and the DefaultValue getter returns an empty string whenever
 * StaticInput is false. As a result, Text reads empty for non-static boxes even though the value
 * set is kept in the base. MaximumNumber treats 0 as unset and reports 65535 in that case.
 * ProvidedEvents lists five triggers, including StoppedTyping.
 */
using System;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design;

namespace Welnotec.Components
{
    public sealed class SilverTextBox : DataContentBase<object, string>, IRaiseValueChangeEventOnExit
    {
        public const int Minimum_Length = 0;
        /// <summary>
        /// (2 &lt;&lt; 15) is 65536, so the limit is 65535.
        /// </summary>
        public const int Maximum_Length = (2 << 15) - 1;

        /// <summary>
        /// StaticInput reads and writes only this field, not the base's value, and starts false.
        /// </summary>
        private bool staticinput = false;
        private string watermarkText = string.Empty;
        private int maximumNumber = 0;
        private string cssClass;
        private bool useFormFont = false;
        private LabelAttributes labelAttributes;

        [WritableValue]
        [PropertyClassification(105, "Static Input", "Common Properties")]
        public override bool StaticInput
        {
            get { return staticinput; }
            set { staticinput = value; OnPropertyChanged("StaticInput"); }
        }
        [PropertyHiddenByValue("StaticInput", true, false)]
        [WritableValue]
        [PropertyClassification(106, "Text", "Common Properties")]
        public string Text
        {
            get
            {
                // Returns string.Empty when DefaultValue is null or empty. Because DefaultValue
                // reads "" whenever static input is off, Text does too.
                return (!string.IsNullOrEmpty(DefaultValue) ? DefaultValue : string.Empty);
            }

            set
            {
                // Text has no field of its own and writes through DefaultValue, so the two are one
                // value. The value is kept in the base even while StaticInput is false.
                DefaultValue = value;
                OnPropertyChanged("Text");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public override string DefaultValue
        {

            get {
                // For example, StaticInput false with a base value of "abc" returns "". Switching
                // StaticInput to true returns "abc" again.
                if (!StaticInput)
                {
                    return string.Empty;
                }
                return base.DefaultValue;}
            set { base.DefaultValue = value; }
        }

        [WritableValue()]
        [PropertyClassification(7, "Maximum Length", "Behavior")]
        public int MaximumNumber
        {
            // A stored 0 means unset and reads as 65535, so setting 0 resets the limit. Any other
            // value, including a negative one, is returned as stored.
            get { if (maximumNumber == 0) return Maximum_Length; else return maximumNumber; }
            set { maximumNumber = value; OnPropertyChanged("MaximumNumber"); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Auto Select on Focus", "Behavior")]
        public bool AutoSelectOnFocus
        {
            get { return this.autoSelectOnFocus; }
            set
            {
                // An equality guard, so an unchanged value raises no notification.
                if (this.autoSelectOnFocus == value)
                    return;
                this.autoSelectOnFocus = value;
                this.OnPropertyChanged("AutoSelectOnFocus");
            }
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

        [WritableValue]
        [PropertyClassification(20, "Watermark", "View")]
        public string WatermarkText
        {
            get { return this.watermarkText; }
            set { this.ChangeProperty(ref this.watermarkText, value, "WatermarkText"); }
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
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        public override TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            get
            {
                // A new array is built on each get, so changing a returned array does not affect
                // later callers.
                return
                    new TorveNor.ComponentData.FormTriggerType[]
                    {
                        TorveNor.ComponentData.FormTriggerType.Enter,
                        TorveNor.ComponentData.FormTriggerType.Exit,
                        TorveNor.ComponentData.FormTriggerType.Clear,
                        TorveNor.ComponentData.FormTriggerType.ValueChanged,
                        TorveNor.ComponentData.FormTriggerType.StoppedTyping
                    };
            }
        }

        /// <summary>
        /// Auto-select on focus is on by default.
        /// </summary>
        private bool autoSelectOnFocus = true;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", "Behavior")]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }
    }
}
