/*
 * Label provider that shows either fixed text or a value read from form data under DataName.
 * StaticInput picks the mode. In static mode ConsumeData does nothing and Text returns the stored
 * text. In data mode Text shows a bracketed placeholder, and incoming values pass through the
 * virtual SaveLabelValue into LabelValue, which ControlValues then publishes under the owning
 * component id. Subclasses override SaveLabelValue to reshape a value before it is stored.
 */
using System.Collections.Generic;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.LabelField
{
    [Writable]
    [ClientOptionProvider]
    public class BaseLabelLookAndFeelProvider : BaseLookAndFeelProvider, ISilverFormDataConsumer, IControlValueProvider, IComponentQuickEdit, IComponentReplacement
    {
        /// <summary>
        /// Labels start in static mode.
        /// </summary>
        private bool staticInput = true;
        private string text;
        private string dataName;

        public BaseLabelLookAndFeelProvider()
            : base()
        {
        }

        public BaseLabelLookAndFeelProvider(string owningComponentId) : base(owningComponentId)
        {
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Static Input", new string[] { "Look And Feel" })]
        public bool StaticInput
        {
            get { return staticInput; }
            set
            {
                staticInput = value;
                base.OnPropertyChanged(nameof(StaticInput));
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Text", new string[] { "Look And Feel" })]
        [PropertyHiddenByValue(nameof(StaticInput), true)]
        [ClientOption]
        public virtual string Text
        {
            get
            {
                // In data mode the text is a placeholder: a DataName of "Total" shows "[Total]".
                return StaticInput ? text : string.Format("[{0}]", DataName);
            }
            set
            {
                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        [ClientOption]
        [PropertyClassification(2, "Data Name", new string[] { "Look And Feel" })]
        [PropertyHiddenByValue(nameof(StaticInput), true, true)]
        [WritableValue]
        [FormDataPickerEditor(true)]
        public string DataName
        {
            get { return dataName ?? string.Empty; }
            set
            {
                // Null is stored as empty, so the getter never returns null. Text is also notified
                // because its placeholder depends on this name.
                dataName = value ?? string.Empty;
                base.OnPropertyChanged(nameof(DataName));
                base.OnPropertyChanged(nameof(Text));
            }
        }

        [PropertyHidden]
        public string LabelValue { get; set; }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);

            // A data-bound label with no data name has nowhere to read from, so it is reported as
            // a fatal issue on DataName.
            if (!this.StaticInput && string.IsNullOrEmpty(this.DataName))
            {
                result.Add(new ValidationIssue(this, "DataName is required", null, BreakLevel.Fatal, "DataName"));
            }

            return result.ToArray();
        }

        public object ConsumeDataReturnValue { get; set; }

        public virtual void ConsumeData(IDictionary<string, object> data)
        {
            // Checks the backing field, which stays null until a DataName is assigned.
            if (this.StaticInput || string.IsNullOrEmpty(this.dataName))
            {
                return;
            }

            if (data.ContainsKey(this.DataName))
            {
                var value = data[DataName];

                // A null entry is passed on as null rather than as an empty string.
                this.SaveLabelValue(value != null ? value.ToString() : null);
            }
        }

        public virtual DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>();

                if (this.DataNameIsSet)
                {
                    // Declares one string input named after the data name, only for data-bound
                    // labels.
                    inputs.Add(new DataDescription((QuameVex)typeof(string), this.dataName, false, false, true));
                }

                return inputs.ToArray();
            }
        }

        protected virtual void SaveLabelValue(string value)
        {
            LabelValue = value;
        }

        [PropertyHidden]
        public DataPair[] ControlValues
        {
            get
            {
                if (this.DataNameIsSet)
                {
                    // The pair is keyed by the owning component id, not by DataName.
                    return new DataPair[] { new DataPair(this.OwningComponentId, this.LabelValue) };
                }
                else
                {
                    return new DataPair[0];
                }
            }
        }

        public void SetControlValue(FormDataDictionary dataDictionary)
        {
            // Unlike ConsumeData, this does not check StaticInput, so a static label that still
            // holds a DataName updates LabelValue here.
            if (!string.IsNullOrEmpty(this.DataName) && dataDictionary.ContainsKey(this.DataName))
            {
                var value = dataDictionary[this.DataName];

                this.SaveLabelValue(value != null ? value.ToString() : null);
            }
        }

        [PropertyHidden]
        public bool DataNameIsSet => !this.StaticInput && !string.IsNullOrEmpty(this.DataName);

        public bool CanGenerateLabel => false;

        public string EditorWatermark => "Set Text";

        public void SetQuickEditValue(string value)
        {
            this.Text = value;
        }

        public string[] GetMergeProperties()
        {
            return new string[0];
        }
    }
}
