/*
 * Gives list-style composite controls built on ListBase<T> the same caption handling as the
 * single-value base: the caption is a fixed Label or a string taken from data under LabelDataName.
 * Incoming data reaches SetLabelValueFromFlow through ConsumeData, SetControlValue and the
 * ServerData setter. The stored caption leaves again through ControlValues, ClientData and
 * InputData. The list items themselves stay with the base class. The overrides here mostly
 * reattach designer attributes, replace width limits for vertical stacks and map the "Composite
 * Label" rule name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ComponentData;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    /// <summary>
    /// Unlike the single-value base, the caption field is private and the constructor sets no
    /// starting size.
    /// </summary>
    public abstract class BaseCompositeListControl<T> : ListBase<T>, ICompositeControl
    {
        bool staticLabel = true;
        string label;
        string labelDataName;
        bool translate;
        /// <summary>
        /// Caption last read from data. It is null until a string arrives under LabelDataName, and
        /// a non-string value at that key resets it to null.
        /// </summary>
        string labelFromData;
        string labelCssClass;
        string controlCssClass;
        protected BaseCompositeListControl()
            : base()
        {
        }

        [WritableValue]
        [PropertyClassification(0, "Static Input", "Label Properties")]
        [ClientOption]
        public bool StaticLabel
        {
            get { return staticLabel; }
            set { ChangeProperty(ref staticLabel, value); }
        }

        /// <summary>
        /// Pass-through override; the attribute ties its designer visibility to
        /// HideStaticListItems.
        /// </summary>
        [PropertyClassification(2, "Static List Items", "Input Data")]
        [PropertyHiddenByValue("HideStaticListItems", true, true)]
        [WritableValue]
        [ClientOption]
        public override bool StaticListItems
        {
            get
            {
                return base.StaticListItems;
            }
            set
            {
                base.StaticListItems = value;
            }
        }

        /// <summary>
        /// Values are stored by the base; the attribute ties visibility to StaticListItems.
        /// </summary>
        [WritableValue]
        [PropertyClassification(3, "List Items", "Input Data")]
        [PropertyHiddenByValue("StaticListItems", true, false)]
        [ClientOption]
        public override string[] Items
        {
            get
            {
                return base.Items;
            }
            set
            {
                base.Items = value;
            }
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
                // Every assignment raises OnPropertyChanged, even when the text is unchanged.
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
        [PropertyClassification(20, "Translate Text", "Label Properties")]
        [PropertyHiddenByValue("StaticLabel", false, true)]
        public bool Translate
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
            // With IsVerticalStack true, width, maximum width and minimum width read as 1,
            // positive infinity and 0. The setters still store into the base, so the stored values
            // return when the stack setting changes.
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
                // The maximum height is stored before it is forwarded, and height is not replaced
                // for vertical stacks.
                base.RequestedMaxHeight = value;
                SetControlRequestedHeight(value);
            }
        }

        public object ConsumeDataReturnValue { get; set; }

        public override void ConsumeData(IDictionary<string, object> data)
        {
            // The base consumes the data before the caption is taken from the same dictionary.
            base.ConsumeData(data);
            SetLabelValueFromFlow(data);
        }

        void SetLabelValueFromFlow(IDictionary<string, object> data)
        {
            // Only a data-driven label whose non-empty LabelDataName is present as a key updates
            // the caption; other calls leave it unchanged. The dictionary is dereferenced only
            // when both earlier checks pass, so it must be non-null for data-driven labels.
            if (!this.StaticLabel && !string.IsNullOrEmpty(this.LabelDataName) && data.ContainsKey(this.LabelDataName))
            {
                this.labelFromData = data[this.labelDataName] as string;
            }
        }

        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            base.SetControlValue(dataDictionary);
            SetLabelValueFromFlow(dataDictionary);
        }

        public override DataPair[] ControlValues
        {
            get
            {
                // Base pairs come first, then one caption pair for a data-driven label. That pair
                // is added even while labelFromData is still null.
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
                var inputData = new List<DataDescription>();
                inputData.AddRange(base.InputData);

                // The caption is declared as a string input under LabelDataName only for
                // data-driven labels.
                if (!StaticLabel && !String.IsNullOrEmpty(LabelDataName))
                {
                    inputData.Add(new DataDescription(typeof(string), LabelDataName));
                }
                return inputData.ToArray();
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());

            // Depending on StaticLabel, either Label or LabelDataName is required; a missing one
            // yields a single Fatal issue.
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

        public override string FromFormRuleDataName(string dataName)
        {
            // This check ignores StaticLabel, so "Composite Label" maps to LabelDataName whichever
            // label mode is set, including an empty LabelDataName.
            if (dataName == "Composite Label")
            {
                return LabelDataName;
            }
            return base.FromFormRuleDataName(dataName);
        }

        public override string ToFormRuleDataName(string dataName)
        {
            // Checked before the base mapping, so a name equal to LabelDataName never reaches the
            // base.
            if (dataName == LabelDataName)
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
        /// Override only to attach PropertyHidden; get and set pass straight through.
        /// </summary>
        [PropertyHidden]
        public override ControlValidationSetting FormValidationSetting
        {
            get => base.FormValidationSetting;
            set => base.FormValidationSetting = value;
        }

        /// <summary>
        /// For a data-driven label the caption pair is appended to the base's client data, so [A]
        /// becomes [A, ("Title", caption)]. If the base ClientData is null, the null-conditional
        /// chain yields null and no pair is added. The setter passes straight through.
        /// </summary>
        [PropertyHidden]
        public override DataPair[] ClientData { get => (!this.StaticLabel && !string.IsNullOrEmpty(this.LabelDataName)) ? base.ClientData?.Concat(new DataPair[] { new DataPair(this.labelDataName, this.labelFromData) }).ToArray() : base.ClientData; set => base.ClientData = value; }

        [PropertyHidden]
        public override IDictionary<string, object> ServerData { get => base.ServerData; set
            {
                // The caption is taken from the incoming dictionary before the base stores it.
                SetLabelValueFromFlow(value);
                base.ServerData = value;
            }
        }

        /// <summary>
        /// Auto-property override with its own storage, so it neither reads nor writes the base
        /// class's CssClass value.
        /// </summary>
        [PropertyHidden]
        public override string CssClass { get; set; }

        /// <summary>
        /// Caption and input style classes are kept apart; each setter raises OnPropertyChanged on
        /// every assignment.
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
