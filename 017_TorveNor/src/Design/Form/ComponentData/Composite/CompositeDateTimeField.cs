/*
 * A form-designer date/time control that hands nearly all of its behaviour to a look-and-feel
 * provider, which is chosen by the option string SelectedLookAndFeelOption. Once isReadComplete is
 * true, changing the option builds a new provider through GetLookAndFeelByOption.
 * SelectedLookAndFeel creates a date picker when no provider exists yet. Most members test whether
 * the provider implements a given interface and forward the call to it; otherwise they fall back
 * to null, empty or false. Several members first take the base class results and then append the
 * provider's. The output path lists are pushed into the provider only when OutcomeScenarios is
 * read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.DateTimeControl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using ValidationIssue = TorveNor.ValidationIssue;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    public class CompositeDateTimeField : BaseCompositeDataControl<object>, ILookAndFeelBasedControl, IRaiseValueChangeEventOnExit, IControlDataToClientDataConverter
    {
        public CompositeDateTimeField()
        {
            this.defaultComponentName = "DateTimeField";
            this.ComponentName = "DateTimeField";
            // Each provider constructor receives ComponentId, and providers are only created
            // lazily after this point, so every provider built later gets this GUID.
            this.ComponentId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// These strings must match the cases in GetLookAndFeelByOption exactly, because any other
        /// value throws there. A new array is returned on each read.
        /// </summary>
        public string[] LookAndFeelOptions
        {
            get
            {
                return new string[]
                {
                    "Date",
                    "DateTime",
                    "Calendar",
                    "Time"
                };
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Display As", new string[]
        {
            "Look And Feel"
        })]
        [SelectStringEditor("LookAndFeelOptions", SelectStringEditorType.DropdownList, true)]
        public string SelectedLookAndFeelOption
        {
            get
            {
                // A null field falls back to "Date", the same value as the field initializer.
                return selectedLookAndFeelOption ?? "Date";
            }
            set
            {
                // An unchanged value returns here, so it neither raises notifications nor clears
                // DataName.
                if (selectedLookAndFeelOption == value)
                {
                    return;
                }

                // Null goes through the setter again with "Date". If the option was "Calendar",
                // that inner call does the full update, and this outer call then notifies and
                // clears DataName a second time. If the option was already "Date", the inner call
                // returns early, and only the notifications and the DataName reset here take
                // effect.
                if (value == null)
                {
                    SelectedLookAndFeelOption = "Date";
                    OnPropertyChanged("SelectedLookAndFeelOption");
                }
                else
                {
                    selectedLookAndFeelOption = value;
                    OnPropertyChanged("SelectedLookAndFeelOption");

                    // While isReadComplete is false, only the option string changes and the
                    // current provider is kept. After that, every change builds a fresh provider,
                    // and the old provider's settings are discarded.
                    if (isReadComplete)
                        SelectedLookAndFeel = GetLookAndFeelByOption(value);
                }
                // ShowKeyTriggers is computed from the option, so it is notified here. Setting
                // DataName to null clears the data name on the current provider, which is the new
                // one if it was just replaced.
                OnPropertyChanged("ShowKeyTriggers");
                DataName = null;
            }
        }

        [EmbeddedEditor(HideTopCategory = true)]
        [WritableValue]
        [PropertyClassification(1, "Selected", new string[]
        {
            "Look And Feel"
        })]
        [ClientOption]
        public BaseLookAndFeelProvider SelectedLookAndFeel
        {
            get
            {
                // The default is a date picker even if the option field holds another value, so
                // the option and the provider can disagree until reading is complete.
                return selectedLookAndFeel ??
                       (selectedLookAndFeel = new DatePickerLookAndFeelProvider(ComponentId));
            }
            set
            {
                // There is no equality check and the option string is not updated, so a provider
                // assigned directly can differ from SelectedLookAndFeelOption.
                selectedLookAndFeel = value;
                OnPropertyChanged("SelectedLookAndFeel");
            }
        }

        private BaseLookAndFeelProvider GetLookAndFeelByOption(string option)
        {
            BaseLookAndFeelProvider provider;

            // Matching is case-sensitive. For example, "date" reaches the default branch and
            // throws SwitchExpressionException carrying that value.
            switch (option)
            {
                case "Date":
                    provider = new DatePickerLookAndFeelProvider(ComponentId);
                    break;
                case "DateTime":
                    provider = new DateTimePickerLookAndFeelProvider(ComponentId);
                    break;
                case "Calendar":
                    provider = new CalendarLookAndFeelProvider(ComponentId);
                    break;
                case "Time":
                    provider = new TimePickerLookAndFeelProvider(ComponentId);
                    break;
                default:
                    throw new SwitchExpressionException(option);
            }

            return provider;
        }

        public String[] GetMergeProperties()
        {
            return new String[]
            {
            };
        }

        public override bool CanGenerateLabel
        {
            get
            {
                // The result is false unless the provider supports quick edit, in which case its
                // own answer is used.
                bool canGenerateLabel = false;

                if (SelectedLookAndFeel is IComponentQuickEdit)
                {
                    var comp = SelectedLookAndFeel as IComponentQuickEdit;
                    canGenerateLabel = comp.CanGenerateLabel;
                }

                return canGenerateLabel;
            }
        }

        public override void SetQuickEditValue(string value)
        {
            // The helper runs first. The entered text then becomes the provider's data name
            // through the DataName setter.
            CompositeControlHelper.SetQuickEditValue(this, value);
            DataName = value;
        }

        public override string EditorWatermark
        {
            get
            {
                // An empty string, not null, is returned when the provider does not support quick
                // edit.
                string quickEditWatermark = "";

                if (SelectedLookAndFeel is IComponentQuickEdit)
                {
                    var comp = SelectedLookAndFeel as IComponentQuickEdit;
                    quickEditWatermark = comp.EditorWatermark;
                }

                return quickEditWatermark;
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                var data = new List<DataDescription>();
                // The base entries come first and the provider's entries are appended.
                data.AddRange(base.InputData);

                if (SelectedLookAndFeel is IDataConsumer)
                {
                    IDataConsumer consumer = (IDataConsumer)SelectedLookAndFeel;
                    data.AddRange(consumer.InputData);
                }
                return data.ToArray();
            }
        }

        public override void ConsumeData(IDictionary<string, object> data)
        {
            // The base consumes first. The provider is checked for ISilverFormDataConsumer, which
            // is not the interface InputData checks, so a provider may declare inputs without
            // consuming them, or the reverse.
            base.ConsumeData(data);
            if (SelectedLookAndFeel is ISilverFormDataConsumer)
            {
                var consumer = (ISilverFormDataConsumer)SelectedLookAndFeel;
                consumer.ConsumeData(data);
            }
        }

        [PropertyHidden]
        public DataPair[] ClientData
        {
            get
            {
                List<DataPair> data = new List<DataPair>();

                // The label pair is added first, under LabelDataName, and only when a label value
                // came from data.
                if (!string.IsNullOrEmpty(labelFromData))
                {
                    data.Add(new DataPair(LabelDataName, labelFromData));
                }

                if (SelectedLookAndFeel is IControlDataToClientDataConverter)
                {
                    var d = SelectedLookAndFeel as IControlDataToClientDataConverter;
                    data.AddRange(d.ClientData);
                }
                return data.ToArray();
            }
            // Only the provider receives the value, so the label pair produced by the getter is
            // not read back here.
            set
            {
                if (SelectedLookAndFeel is IControlDataToClientDataConverter)
                {
                    var d = SelectedLookAndFeel as IControlDataToClientDataConverter;
                    d.ClientData = value;
                }
            }
        }

        public DataPair[] GetServerStateData()
        {
            var data = new List<DataPair>();

            if (SelectedLookAndFeel is IControlDataToClientDataConverter)
            {
                var d = SelectedLookAndFeel as IControlDataToClientDataConverter;
                var dataPairArray = d.GetServerStateData();
                // A null result from the provider is skipped, so callers get an empty array, never
                // null.
                if (dataPairArray != null)
                {
                    data.AddRange(dataPairArray);
                }
            }
            return data.ToArray();
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            if (SelectedLookAndFeel is IControlDataToClientDataConverter)
            {
                var d = SelectedLookAndFeel as IControlDataToClientDataConverter;
                d.SetServerStateData(serverStateData);
            }
        }

        public bool SetServerData(IDictionary<string, object> serverData)
        {
            // The label is taken from the flow data before the provider sees it. The provider is
            // checked for the events interface, which is not IControlDataToClientDataConverter.
            // Events are raised only when the provider returned some, and the method returns true
            // on every path.
            SetLabelValueFromFlow(serverData);
            if (SelectedLookAndFeel is IControlDataToClientDataEventsProvider e)
            {
                var events = e.SetServerDataAndGetEvents(serverData);
                if (events.IsNotEmpty())
                {
                    RaiseControlEvents(events);
                }
            }
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            // Null is returned when the provider does not convert server data.
            if (SelectedLookAndFeel is IControlDataToClientDataConverter)
            {
                return ((IControlDataToClientDataConverter)SelectedLookAndFeel).GetServerData();
            }
            return null;
        }

        public override FormTriggerType[] ProvidedEvents
        {
            get
            {
                // This reads the field, not the property, so it gives null when no provider has
                // been created yet, without creating the default one.
                return (selectedLookAndFeel as IControlEventsProvider)?.ProvidedEvents;
            }
        }

        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            var list = new Dictionary<string, object>();

            // Data is produced only for a path listed in RequiredOnOutputs or OptionalOnOutputs.
            // For example, with Required {"Submit"} and Optional null, "Cancel" yields an empty
            // dictionary. A duplicate key from the provider makes Add throw.
            if ((RequiredOnOutputs != null && Array.IndexOf(RequiredOnOutputs, outcomePath) != -1) ||
                (OptionalOnOutputs != null && Array.IndexOf(OptionalOnOutputs, outcomePath) != -1))
            {
                if (SelectedLookAndFeel is ILookFeelFormDataProducer)
                {
                    var d = SelectedLookAndFeel as ILookFeelFormDataProducer;
                    foreach (var item in d.ProduceData())
                    {
                        list.Add(item.Key, item.Value);
                    }
                }
            }

            return list;
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var list = new List<OutcomeScenarioData>();

                if (SelectedLookAndFeel is ILookFeelFormDataProducer)
                {
                    // This control's output lists are copied into the provider before its
                    // scenarios are read, so the scenarios reflect the current settings.
                    RequiredOutputPath(RequiredOnOutputs);
                    OptionalOutputPath(OptionalOnOutputs);
                    var d = SelectedLookAndFeel as ILookFeelFormDataProducer;
                    list.AddRange(d.OutcomeScenarios);
                }
                return list.ToArray();
            }
        }

        [WritableValue]
        [PropertyHidden]
        public override bool StaticInput
        {
            get
            {
                // This override passes straight through to the base and only adds attributes.
                return base.StaticInput;
            }
            set
            {
                base.StaticInput = value;
            }
        }

        [WritableValue]
        [PropertyHidden]
        public override object DefaultValue
        {
            get
            {
                return base.DefaultValue;
            }
            set
            {
                base.DefaultValue = value;
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Data Name", new string[] { "Look And Feel" })]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            get
            {
                // The data name lives in the provider. Null is returned when the provider has no
                // data name.
                string name = null;
                if (SelectedLookAndFeel is ISilverFormDataName)
                {
                    ISilverFormDataName d = SelectedLookAndFeel as ISilverFormDataName;
                    name = d.DataName;
                }
                return name;
            }

            set
            {
                // The setter uses the field, so a value set before any provider exists is dropped,
                // yet the change is still raised.
                if (selectedLookAndFeel is ISilverFormDataName)
                {
                    ISilverFormDataName d = (ISilverFormDataName)selectedLookAndFeel;
                    d.DataName = value;
                }

                OnPropertyChanged("DataName");
            }
        }

        private void RequiredOutputPath(string[] value)
        {
            // RequiredOutputPath and OptionalOutputPath copy the lists into the provider only when
            // it produces form data.
            if (SelectedLookAndFeel is ILookFeelFormDataProducer)
            {
                ILookFeelFormDataProducer d = (ILookFeelFormDataProducer)SelectedLookAndFeel;
                d.RequiredOnOutputs = value;
            }
        }

        private void OptionalOutputPath(string[] value)
        {
            if (SelectedLookAndFeel is ILookFeelFormDataProducer)
            {
                ILookFeelFormDataProducer d = (ILookFeelFormDataProducer)SelectedLookAndFeel;
                d.OptionalOnOutputs = value;
            }
        }

        public override bool ShowKeyTriggers
        {
            get
            {
                // The result is false only for "Calendar", which is why the option setter raises
                // this property's change.
                return SelectedLookAndFeelOption != "Calendar";
            }

        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            // The base issues come first, followed by any runtime issues from the provider.
            var result = new List<ValidationIssue>(base.GetRuntimeValidationIssues());
            if (SelectedLookAndFeel is IRuntimeValidationProvider)
            {
                IRuntimeValidationProvider provider = (IRuntimeValidationProvider)SelectedLookAndFeel;
                result.AddRange(provider.GetRuntimeValidationIssues());
            }

            return result.ToArray();
        }

        [PropertyHidden]
        [ClientOption]
        [TranslateValue]
        public virtual string InvalidDateFormatValidationMessage
        {
            get
            {
                //We will leave this as a Date format string so we can just use a date format
                if (SelectedLookAndFeel is BaseDateTimeFieldLookAndFeelProvider provider)
                {
                    // The provider's own format is used when it overrides, otherwise the culture
                    // format. For example, with OverrideDateFormat true and DateFormat
                    // "dd/MM/yyyy", the message ends with 'dd/MM/yyyy'. Providers not derived from
                    // BaseDateTimeFieldLookAndFeelProvider yield an empty string.
                    var dateFormat = provider.OverrideDateFormat ? provider.DateFormat : CultureHelper.GetDateFormat();
                    return $"Invalid Date Format, Specified format is '{dateFormat}'";
                }
                else
                    return string.Empty;
            }
            // The setter ignores its value, so the message is always recomputed from the provider.
            set
            {

            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            var list = new List<ValidationIssue>(base.GetValidationIssues());
            // The base issues come first, and the provider's are appended only when it is a
            // validation source.
            var validationSource = SelectedLookAndFeel as IValidationSource;
            if (validationSource != null)
            {
                list.AddRange(validationSource.GetValidationIssues());
            }

            return list.ToArray();
        }

        [PropertyHidden]
        public bool RaiseValueChangeEventOnlyOnExit { get; set; }

        public override string ToFormRuleDataName(string dataName)
        {
            // When the label is not static, LabelDataName and "Composite Label" are swapped here
            // and in FromFormRuleDataName, which must stay inverse to each other. When the label
            // is static, the label name goes to the provider like any other name.
            if (!StaticLabel && dataName == LabelDataName)
            {
                return "Composite Label";
            }

            // Names are returned unchanged when the provider has no converter.
            string val = dataName;

            if (SelectedLookAndFeel is IFormRuleDataNameConverter)
            {
                IFormRuleDataNameConverter converter = (IFormRuleDataNameConverter)SelectedLookAndFeel;
                val = converter.ToFormRuleDataName(dataName);
            }

            return val;
        }

        public override string FromFormRuleDataName(string dataName)
        {
            if (!StaticLabel && dataName == "Composite Label")
            {
                return LabelDataName;
            }

            string val = dataName;

            if (SelectedLookAndFeel is IFormRuleDataNameConverter)
            {
                IFormRuleDataNameConverter converter = (IFormRuleDataNameConverter)SelectedLookAndFeel;
                val = converter.FromFormRuleDataName(dataName);
            }

            return val;
        }

        public override DataPair[] ControlValues
        {
            get
            {
                List<DataPair> pairs = new List<DataPair>();
                // The base values come first, then the provider's values.
                pairs.AddRange(base.ControlValues);

                if (SelectedLookAndFeel is IControlValueProvider)
                {
                    IControlValueProvider provider = (IControlValueProvider)SelectedLookAndFeel;
                    pairs.AddRange(provider.ControlValues);
                }

                return pairs.ToArray();
            }
        }

        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            // The base applies the dictionary before the provider does.
            base.SetControlValue(dataDictionary);

            if (SelectedLookAndFeel is IControlValueProvider)
            {
                IControlValueProvider provider = (IControlValueProvider)SelectedLookAndFeel;
                provider.SetControlValue(dataDictionary);
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Button Css Class", new string[] { "View" })]
        [PropertyHiddenByValue("SelectedLookAndFeelOption", "Calendar", true)]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ButtonCssClass
        {
            // Both CSS class properties are stored on this control and are not forwarded to the
            // provider.
            get { return buttonCssClass; }
            set
            {
                buttonCssClass = value;
                OnPropertyChanged("ButtonCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Arrow Button Css Class", new string[] { "View" })]
        [PropertyHiddenByValue("SelectedLookAndFeelOption", "Calendar", false)]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ArrowButtonCssClass
        {
            get { return arrowButtonCssClass; }
            set
            {
                arrowButtonCssClass = value;
                OnPropertyChanged("ArrowButtonCssClass");
            }
        }

        private BaseLookAndFeelProvider selectedLookAndFeel;
        private string buttonCssClass;
        private string arrowButtonCssClass;
        /// <summary>
        /// This starts as "Date", so the getter's null fallback only applies after an explicit null
        /// assignment.
        /// </summary>
        private string selectedLookAndFeelOption = "Date";

        [WritableValue]
        [PropertyHidden]
        public override bool OutputOnly { get; set; }

        [WritableValue]
        [PropertyHidden]
        public override string RequiredMessage
        {
            get
            {
                // The message is read from the provider. The setter discards its value, so it
                // cannot be changed through this control.
                string reqMessage = null;
                if (SelectedLookAndFeel is ISilverFormDataName)
                {
                    ISilverFormDataName d = (ISilverFormDataName)SelectedLookAndFeel;
                    reqMessage = d.RequiredMessage;
                }
                return reqMessage;
            }
            set { }
        }

        [PropertyHidden]
        [WritableValue]
        public override bool OverrideRequiredMessage
        {
            get
            {
                // This is false unless the provider reports it, and the setter ignores its value.
                bool overrideReq = false;
                if (SelectedLookAndFeel is ISilverFormDataName)
                {
                    ISilverFormDataName d = (ISilverFormDataName)SelectedLookAndFeel;
                    overrideReq = d.OverrideRequiredMessage;
                }
                return overrideReq;
            }
            set { }
        }

        public override string[] GetDataNames()
        {
            // Null, not an empty array, is returned when the provider has no data names.
            string[] result = null;

            if (SelectedLookAndFeel is ISilverFormDataName)
            {
                var dataName = SelectedLookAndFeel as ISilverFormDataName;
                result = dataName.GetDataNames();
            }

            return result;
        }
    }
}
