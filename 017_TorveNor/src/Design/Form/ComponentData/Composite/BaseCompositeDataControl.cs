/*
 * Provides the shared base for single-value composite form controls whose caption is either a
 * fixed Label or a string read from flow data under LabelDataName. When StaticLabel is false,
 * ConsumeData and SetControlValue first let the base class process the incoming data and then copy
 * the caption into labelFromData. ControlValues, InputData and the form-rule name mapping then
 * expose that caption under LabelDataName. The control's own value lives in the Value property
 * through the GetValue and SetValue overrides. While IsVerticalStack is true, the width getters
 * report fixed numbers instead of the stored sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    /// <summary>
    /// T is the type of the control's value; implementing ICompositeControl lets
    /// CompositeControlHelper set Label on any instance without knowing T.
    /// </summary>
    public abstract class BaseCompositeDataControl<T> : DataContentBase<object, T>, ICompositeControl
    {
        /// <summary>
        /// Defaults to true, so a new control expects a fixed Label, and validation asks for one
        /// until StaticLabel is switched off.
        /// </summary>
        bool staticLabel = true;
        string label;
        string labelDataName;
        bool translate;
        /// <summary>
        /// Last caption read from data. It stays null until a dictionary with a string under
        /// LabelDataName arrives, and a non-string value at that key sets it back to null.
        /// </summary>
        protected string labelFromData;
        string labelCssClass;
        string controlCssClass;

        public BaseCompositeDataControl()
            : base()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            // The initial size goes through the overridden setters into the base; with
            // IsVerticalStack true, the RequestedWidth getter still reports 1 rather than the
            // stored 200.
            this.RequestedWidth = 200;
            this.RequestedHeight = 80;
        }

        [WritableValue]
        [PropertyClassification(0, "Static Input", "Label Properties")]
        [ClientOption]
        public bool StaticLabel
        {
            get { return staticLabel; }
            set { ChangeProperty(ref staticLabel, value); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Label", "Label Properties")]
        [PropertyHiddenByValue("StaticLabel", true, false)]
        [TranslateValue]
        public virtual string Label
        {
            get { return label; }
            set
            {
                // Plain field assignment followed by OnPropertyChanged, so every assignment raises
                // the notification, even when the text is unchanged.
                label = value;
                OnPropertyChanged("Label");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Label DataName", "Label Properties")]
        [PropertyHiddenByValue("StaticLabel", false, false)]
        [FormDataPickerEditor(false)]
        public virtual string LabelDataName
        {
            get { return labelDataName; }
            set
            {
                labelDataName = value;
                OnPropertyChanged("LabelDataName");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Translate Text", "View")]
        [PropertyHiddenByValue("StaticLabel", false, true)]
        public virtual bool Translate
        {
            get
            {
                return translate;
            }
            set
            {
                ChangeProperty(ref translate, value);
            }
        }

        /// <summary>
        /// Pass-through override that only attaches the designer attributes shown here.
        /// </summary>
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        [ClientOption]
        [PropertyClassification(20, "Height", "Size and Tabs")]
        [WritableValue]
        public override double RequestedHeight
        {
            get => base.RequestedHeight;
            set => base.RequestedHeight = value;
        }

        [ClientOption]
        [PropertyClassification(10, "Width", "Size and Tabs")]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedWidth
        {
            // While IsVerticalStack is true the getter reports 1 whatever was set. The setter
            // still stores the value, so it reappears once IsVerticalStack is false.
            get => IsVerticalStack ? 1 : base.RequestedWidth;
            set => base.RequestedWidth = value;
        }

        [ClientOption]
        [PropertyHiddenByValue("SetMaxSize", true, false)]
        [PropertyClassification(10, "Maximum Width", "Size and Tabs", "Maximum")]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedMaxWidth
        {
            // Vertical stacks report positive infinity as the maximum width and, below, 0 as the
            // minimum, again leaving the stored values untouched.
            get => IsVerticalStack ? Double.PositiveInfinity : base.RequestedMaxWidth;
            set => base.RequestedMaxWidth = value;
        }

        [ClientOption]
        [PropertyHiddenByValue("SetMinSize", true, false)]
        [PropertyClassification(10, "Minimum Width", "Size and Tabs", "Minimum")]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true, true)]
        public override double RequestedMinWidth
        {
            get => IsVerticalStack ? 0 : base.RequestedMinWidth;
            set => base.RequestedMinWidth = value;
        }

        [ClientOption]
        [PropertyHiddenByValue("SetMaxSize", true, false)]
        [PropertyClassification(20, "Maximum Height", "Size and Tabs", "Maximum")]
        [WritableValue]
        public override double RequestedMaxHeight
        {
            get => base.RequestedMaxHeight;
            set
            {
                // The base stores the new maximum before the same number is forwarded. Unlike the
                // width limits, the height limits are not replaced for vertical stacks.
                base.RequestedMaxHeight = value;
                SetControlRequestedHeight(value);
            }
        }

        public override void ConsumeData(IDictionary<string, object> data)
        {
            // The base runs first, so the control's own value is consumed before the caption; both
            // steps read the same dictionary.
            base.ConsumeData(data);
            SetLabelValueFromFlow(data);
        }

        protected void SetLabelValueFromFlow(IDictionary<string, object> data)
        {
            // The caption is read only for a data-driven label with a non-empty LabelDataName that
            // is present as a key; otherwise labelFromData keeps its earlier value. data is
            // dereferenced only after the first two checks pass, so it must be non-null whenever
            // the label is data-driven.
            if (!this.StaticLabel && !string.IsNullOrEmpty(this.LabelDataName) && data.ContainsKey(this.LabelDataName))
            {
                this.labelFromData = data[this.labelDataName] as string;
            }
        }

        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            // Same caption update as in ConsumeData, applied after the base has set the value from
            // the form's data dictionary.
            base.SetControlValue(dataDictionary);
            SetLabelValueFromFlow(dataDictionary);
        }

        public override DataPair[] ControlValues
        {
            get
            {
                // Base pairs come first, then one caption pair for a data-driven label. For
                // example, LabelDataName "Title" with labelFromData "Hello" appends ("Title",
                // "Hello"). The pair is added with a null value if no caption has arrived yet.
                var controlValues = new List<DataPair>();
                controlValues.AddRange(base.ControlValues);

                if (!this.StaticLabel && !string.IsNullOrEmpty(this.LabelDataName))
                {
                    controlValues.Add(new DataPair(this.labelDataName, this.labelFromData));
                }
                return controlValues.ToArray();
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // Declares the caption as a string input under LabelDataName so the flow can
                // supply it; a static label declares nothing extra.
                var inputData = new List<DataDescription>();
                inputData.AddRange(base.InputData);

                if (!StaticLabel && !String.IsNullOrEmpty(LabelDataName))
                {
                    inputData.Add(new DataDescription(typeof(string), LabelDataName));
                }
                return inputData.ToArray();
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());

            // At most one label issue is added, and it is Fatal. A static label needs Label text
            // and a data-driven one needs LabelDataName; the other property is not checked.
            if (StaticLabel)
            {
                if (String.IsNullOrEmpty(Label))
                {
                    issues.Add(new ValidationIssue(Label, "Please Provide Label", null, BreakLevel.Fatal, "Label"));
                }
            }
            else
            {
                if (String.IsNullOrEmpty(LabelDataName))
                {
                    issues.Add(new ValidationIssue(LabelDataName, "Please Provide Label Data Name", null, BreakLevel.Fatal, "LabelDataName"));
                }
            }
            return issues.ToArray();
        }

        /// <summary>
        /// Backing store for the control's value; SetValue accepts any value and always reports
        /// success.
        /// </summary>
        internal T Value { get; set; }

        protected override bool SetValue(T value)
        {
            Value = value;
            return true;
        }
        protected override T GetValue()
        {
            return Value;
        }

        public override string FromFormRuleDataName(string dataName)
        {
            // Form rules refer to the caption by the fixed name "Composite Label". For a
            // data-driven label that name is translated to LabelDataName here and back in
            // ToFormRuleDataName, and every other name goes to the base.
            if (!StaticLabel && dataName == "Composite Label")
            {
                return LabelDataName;
            }
            return base.FromFormRuleDataName(dataName);
        }

        public override string ToFormRuleDataName(string dataName)
        {
            if (!StaticLabel && dataName == LabelDataName)
            {
                return "Composite Label";
            }
            return base.ToFormRuleDataName(dataName);
        }

        public override void SetQuickEditValue(string value)
        {
            // The base runs first; the helper then overwrites Label and ComponentName with the
            // quick-edit text.
            base.SetQuickEditValue(value);
            CompositeControlHelper.SetQuickEditValue(this, value);
        }

        public override bool CanGenerateLabel => false;
        public override string EditorWatermark => "Set Data Name And Label";

        /// <summary>
        /// Override only to attach PropertyHidden; get and set go straight to the base.
        /// </summary>
        [PropertyHidden]
        public override ControlValidationSetting FormValidationSetting
        {
            get => base.FormValidationSetting;
            set => base.FormValidationSetting = value;
        }

        /// <summary>
        /// Style classes for the caption and the input part are stored separately, and each setter
        /// raises OnPropertyChanged on every assignment.
        /// </summary>
        [Welnotec.Components.ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Label Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string LabelCssClass
        {
            get { return labelCssClass; }
            set
            {
                labelCssClass = value;
                OnPropertyChanged("LabelCssClass");
            }
        }

        [Welnotec.Components.ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Control Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual string ControlCssClass
        {
            get { return controlCssClass; }
            set
            {
                controlCssClass = value;
                OnPropertyChanged("ControlCssClass");
            }
        }
    }
}
