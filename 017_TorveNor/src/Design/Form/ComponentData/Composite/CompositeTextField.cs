/*
 * Implements a form-designer text field whose behaviour comes from a swappable look-and-feel
 * provider chosen by a display option string. Picking an option in SelectedLookAndFeelOption
 * builds a matching provider through GetLookAndFeelByOption and resets DataName. Nearly every
 * data, validation, server, client and form-rule member asks that provider whether it implements a
 * given interface. When it does, the call is delegated to it, often after or merged with the base
 * class result. Otherwise a neutral default is returned. The component also listens to the
 * provider's PropertyChanged events so that the watermark and translate visibility flags are
 * re-raised as its own changes.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.TextField;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    [Writable]
    [PropertyClassification(0, "Look And Feel", new string[] { "Display As" })]
    [PropertyHiddenByValue("IsWatermarkVisible", false, false)]
    [ServerData("Composite Label", PropertyValueType.Normal)]
    [Category("Input")]
    public class CompositeTextField : BaseCompositeDataControl<object>, ILookAndFeelBasedControl, IRaiseValueChangeEventOnExit, IDisposable, IControlDataToClientDataConverter, ICopyTextSourceControl, IFormComponent
    {
        // Each new instance gets a fresh GUID as ComponentId, which is later handed to every
        // provider this component creates.
        public CompositeTextField()
        {
            this.defaultComponentName = "TextField";
            this.ComponentName = "TextField";
            this.ComponentId = Guid.NewGuid().ToString();
            this.RequestedWidth = 200;
            this.RequestedHeight = 40;
        }

        public string[] LookAndFeelOptions
        {
            get
            {
                // A new array is built on each read. Each entry other than "Text Box" must match a
                // case in GetLookAndFeelByOption, or it silently falls through to the plain text
                // box provider.
                return new[]
                {
                    "Text Box",
                    "Number Box",
                    "Currency Box",
                    "Masked Text Box",
                    "Number Spinner",
                    "Password",
                    "Auto Complete",
                };
            }
        }

        private string selectedLookAndFeelOption = "Text Box";
        [WritableValue]
        [PropertyClassification(0, "Display As", new string[] { "Look And Feel" })]
        [SelectStringEditor("LookAndFeelOptions", SelectStringEditorType.DropdownList, true)]
        public string SelectedLookAndFeelOption
        {
            get
            {
                // A null backing field reads as "Text Box", so the getter never returns null.
                return this.selectedLookAndFeelOption ?? "Text Box";
            }
            set
            {
                // Assigning the current option again returns early, so no change event fires and
                // DataName is not cleared.
                if (this.selectedLookAndFeelOption == value)
                {
                    return;
                }

                if (value == null)
                {
                    // Null is replaced by a recursive assignment of "Text Box", which runs through
                    // the non-null branch below. The outer call then raises the change event a
                    // second time.
                    SelectedLookAndFeelOption = "Text Box";
                    OnPropertyChanged(nameof(SelectedLookAndFeelOption));
                }
                else
                {
                    this.selectedLookAndFeelOption = value;
                    OnPropertyChanged(nameof(SelectedLookAndFeelOption));

                    // The provider is replaced only once isReadComplete is true. Before that, the
                    // option string is stored and the existing SelectedLookAndFeel is left
                    // untouched.
                    if (isReadComplete)
                    {
                        this.SelectedLookAndFeel = this.GetLookAndFeelByOption(value);
                    }
                }
                // Runs for every real change. Because DataName writes through to the current
                // provider, a data name set on the previous display type does not carry over.
                this.DataName = null;
            }
        }

        // This property is a critical part of Formbuilder, it controls the behavior of the component
        private BaseLookAndFeelProvider selectedLookAndFeel;

        [WritableValue]
        [PropertyClassification(1, "Selected", new string[] { "Look And Feel" })]
        [EmbeddedEditor(HideTopCategory = true)]
        [ClientOption]
        public BaseLookAndFeelProvider SelectedLookAndFeel
        {
            get
            {
                // Lazily creates a text box provider bound to ComponentId, so reading this
                // property never yields null.
                return this.selectedLookAndFeel ?? (this.selectedLookAndFeel = new TextBoxLookAndFeelProvider(this.ComponentId));
            }
            set
            {
                this.selectedLookAndFeel = value;
                OnPropertyChanged(nameof(SelectedLookAndFeel));
                // Both flags are derived from the provider, so the designer is told to re-evaluate
                // the PropertyHiddenByValue rules on WatermarkText and Translate.
                OnPropertyChanged(nameof(IsWatermarkVisible));
                OnPropertyChanged(nameof(IsTranslateVisible));
                // Uses the getter, so a null assignment ends up subscribing to a freshly created
                // text box provider.
                if (this.SelectedLookAndFeel is INotifyPropertyChanged notificationProvider)
                {
                    // Removing the handler before adding it keeps a provider that is assigned
                    // twice from being subscribed twice.
                    notificationProvider.PropertyChanged -= OnWatermarkVisibilityChanged;
                    notificationProvider.PropertyChanged += OnWatermarkVisibilityChanged;
                }
            }
        }

        private BaseLookAndFeelProvider GetLookAndFeelByOption(string option)
        {
            switch (option)
            {
                case "Number Box": return new NumberBoxLookAndFeelProvider(ComponentId);
                case "Currency Box": return new CurrencyBoxLookAndFeelProvider(ComponentId);
                case "Masked Text Box": return new MaskedTextBoxLookAndFeelProvider(ComponentId);
                case "Number Spinner": return new NumberSpinnerLookAndFeelProvider(ComponentId);
                case "Password": return new PasswordTextBoxLookAndFeelProvider(ComponentId);
                case "Auto Complete": return new AutoCompleteLookAndFeelProvider(ComponentId);
                // Covers "Text Box" as well as any string not listed above.
                default: return new TextBoxLookAndFeelProvider(ComponentId);
            }
        }
        
        public override void ResetComponentId()
        {
            base.ResetComponentId();
            if (SelectedLookAndFeel != null)
            {
                // The provider keeps its own owning id. After the base reset, the current
                // ComponentId is copied to it so that both stay in step.
                SelectedLookAndFeel.OwningComponentId = ComponentId;
            }
        }

        public void OnWatermarkVisibilityChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two provider properties are forwarded. Other provider changes are not
            // re-raised on this component.
            if (e.PropertyName == nameof(IsWatermarkVisible) || e.PropertyName == nameof(IsTranslateVisible))
            {
                OnPropertyChanged(e.PropertyName);
            }
        }

        public void Dispose()
        {
            if (SelectedLookAndFeel is INotifyPropertyChanged notificationProvider)
            {
                notificationProvider.PropertyChanged -= OnWatermarkVisibilityChanged;
            }
        }

        /* 
         * These two properties delegate the look and feel whether the asterisk to "place holder field" (i.e. watermark) setting should be visible and 
         * whether to translate the watermark text.  The options provider must have this exist as a way to determine what the default should be in the 
         * case of a cast failure.
         */
        [PropertyHidden]
        public bool IsWatermarkVisible
        {
            // True when the provider does not implement IWatermarkProvider, so the watermark stays
            // editable by default. The setter discards assignments because the value is always
            // derived.
            get => !(this.SelectedLookAndFeel is IWatermarkProvider provider) || provider.IsWatermarkVisible;
            set { }
        }

        private string watermarkText = string.Empty;
        [ClientOption]
        [TranslateValue]
        [WritableValue]
        [PropertyClassification(20, "Watermark", new[] { "View" })]
        [PropertyHiddenByValue(nameof(IsWatermarkVisible), true, false)]
        public virtual string WatermarkText
        {
            get => this.watermarkText;
            set => this.ChangeProperty(ref this.watermarkText, value, nameof(WatermarkText));
        }

        [PropertyHidden]
        public bool IsTranslateVisible
        {
            // Same rule as IsWatermarkVisible: true unless a watermark provider reports otherwise.
            get => !(this.SelectedLookAndFeel is IWatermarkProvider provider) || provider.IsTranslateVisible;
        }

        private bool translate;
        [WritableValue]
        [PropertyClassification(20, "Translate Watermark Text", new[] { "View" })]
        [PropertyHiddenByValue(nameof(IsTranslateVisible), true, false)]
        public override bool Translate
        {
            get => this.translate;
            set => this.ChangeProperty(ref this.translate, value, nameof(Translate));
        }

        public override global::TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            // Reads the field rather than the property, so the result is null until a provider
            // exists, and also when the provider supplies no events.
            get { return (this.selectedLookAndFeel as IControlEventsProvider)?.ProvidedEvents; }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            // Issues from the base class come first, followed by those from the provider.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());
            
            IValidationSource lookAndFeelValidationProvider = (IValidationSource) this.SelectedLookAndFeel;
            if (lookAndFeelValidationProvider != null)
            {
                issues.AddRange(lookAndFeelValidationProvider.GetValidationIssues());
            }
            
            return issues.ToArray();
        }

        public override ValidationIssue[] GetRuntimeValidationIssues()
        {
            // Runtime issues are merged the same way, but only when the provider implements
            // IRuntimeValidationProvider.
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetRuntimeValidationIssues());

            IRuntimeValidationProvider runtimeValidationProvider = this.SelectedLookAndFeel as IRuntimeValidationProvider;
            if (runtimeValidationProvider != null)
            {
                issues.AddRange(runtimeValidationProvider.GetRuntimeValidationIssues());
            }

            return issues.ToArray();
        }

        public override DataDescription[] InputData
        {
            get
            {
                List<DataDescription> ret = new List<DataDescription>();
                // Base inputs are listed first, then any inputs the provider adds.
                ret.AddRange(base.InputData);

                var dataConsumer = this.SelectedLookAndFeel as IDataConsumer;
                if (dataConsumer != null)
                {
                    ret.AddRange(dataConsumer.InputData);
                }

                return ret.ToArray();
            }
        }

        public override void ConsumeData(IDictionary<string, object> data)
        {
            // The base class consumes the data first. The provider then receives the same
            // dictionary.
            base.ConsumeData(data);
            var silverFormDataConsumer = this.SelectedLookAndFeel as ISilverFormDataConsumer;

            if (silverFormDataConsumer != null)
            {
                silverFormDataConsumer.ConsumeData(data);
            }
        }

        public DataPair[] GetServerStateData()
        {
            List<DataPair> ret = new List<DataPair>();

            IControlDataToClientDataConverter converter = this.SelectedLookAndFeel as IControlDataToClientDataConverter;
            if (converter != null)
            {
                // A null array from the provider is tolerated, and the result is then empty.
                DataPair[] data = converter.GetServerStateData();
                if (data != null)
                {
                    ret.AddRange(data);
                }
            }

            return ret.ToArray();
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            IControlDataToClientDataConverter converter = this.SelectedLookAndFeel as IControlDataToClientDataConverter;
            if (converter != null)
            {
                converter.SetServerStateData(serverStateData);
            }
        }

        public bool SetServerData(IDictionary<string, object> serverData)
        {
            // The label value is applied from the flow data before the provider sees the data. The
            // method returns true whether or not the provider handled anything.
            base.SetLabelValueFromFlow(serverData);
            var silverFormDataConsumer = this.SelectedLookAndFeel as IControlDataToClientDataEventsProvider;
            if (silverFormDataConsumer != null)
            {
                Welnotec.Components.IDecisionsControlServerEvent[] events = silverFormDataConsumer.SetServerDataAndGetEvents(serverData);
                // Control events are raised only when the provider returned at least one.
                if (ArrayUtilities.IsNotEmpty(events))
                {
                    this.RaiseControlEvents(events);
                }
            }
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            var control = this.SelectedLookAndFeel as IControlDataToClientDataConverter;
            if (control != null)
            {
                return control.GetServerData();
            }
            // Null, rather than an empty dictionary, when the provider cannot convert data.
            return null;
        }

        [PropertyHidden]
        public DataPair[] ClientData
        {
            get
            {
                List<DataPair> clientData = new List<DataPair>();

                // The label pair is included only when a label value came from data. It always
                // precedes the provider's pairs.
                if (!string.IsNullOrEmpty(this.labelFromData))
                {
                    clientData.Add(new DataPair(LabelDataName,
                        this.labelFromData));
                }

                IControlDataToClientDataConverter control = this.SelectedLookAndFeel as IControlDataToClientDataConverter;
                if (control != null)
                {
                    clientData.AddRange(control.ClientData);
                }
                return clientData.ToArray();
            }
            set
            {
                // Incoming client data goes only to the provider. The label value is not restored
                // here.
                IControlDataToClientDataConverter control = this.SelectedLookAndFeel as IControlDataToClientDataConverter;
                if (control != null)
                {
                    control.ClientData = value;
                }
            }
        }

        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            // The base value is set first, then the provider reads the same dictionary.
            base.SetControlValue(dataDictionary);

            var silverFormDataConsumer = this.SelectedLookAndFeel as IControlValueProvider;
            if (silverFormDataConsumer != null)
            {
                silverFormDataConsumer.SetControlValue(dataDictionary);
            }
        }

        public override DataPair[] ControlValues
        {
            get
            {
                List<DataPair> pairs = new List<DataPair>();
                pairs.AddRange(base.ControlValues);

                if (this.selectedLookAndFeel is IControlValueProvider)
                {
                    pairs.AddRange((this.selectedLookAndFeel as IControlValueProvider).ControlValues);
                }

                return pairs.ToArray();
            }
        }

        public override Dictionary<string, object> ProduceData(string outcomePath)
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            // Data is produced only for outcomes listed in either output list. For example, with
            // RequiredOnOutputs {"Done"}, a null OptionalOnOutputs and an outcomePath of "Cancel",
            // an empty dictionary is returned.
            if ((this.RequiredOnOutputs != null && Array.IndexOf(this.RequiredOnOutputs, outcomePath) != -1)
                || (this.OptionalOnOutputs != null && Array.IndexOf(this.OptionalOnOutputs, outcomePath) != -1))
            {
                ILookFeelFormDataProducer producer = this.SelectedLookAndFeel as ILookFeelFormDataProducer;
                if (producer != null)
                {
                    foreach (KeyValuePair<string, object> pair in producer.ProduceData())
                    {
                        // Each provider pair is copied into a new dictionary, so the caller does
                        // not receive the provider's own instance.
                        ret.Add(pair.Key, pair.Value);
                    }
                }
            }

            return ret;
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> ret = new List<OutcomeScenarioData>();
                ILookFeelFormDataProducer producer = this.SelectedLookAndFeel as ILookFeelFormDataProducer;
                if (producer != null)
                {
                    // Reading this getter has a side effect. It pushes the current required and
                    // optional output lists into the provider before its scenarios are read.
                    this.RequiredOutputPath(this.RequiredOnOutputs);
                    this.OptionalOutputPath(this.OptionalOnOutputs);
                    ret.AddRange(producer.OutcomeScenarios);
                }

                return ret.ToArray();
            }
        }

        [PropertyHidden]
        [WritableValue]
        public override bool StaticInput
        {
            get { return base.StaticInput; }
            set { base.StaticInput = value; }
        }

        [PropertyHidden]
        [WritableValue]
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
                string value = null;
                
                // The data name lives on the provider. The result is null when the provider does
                // not implement ISilverFormDataName.
                ISilverFormDataName silverFormDataName = this.SelectedLookAndFeel as ISilverFormDataName;
                if (silverFormDataName != null)
                {
                    value = silverFormDataName.DataName;
                }
                return value;
            }
            set
            {
                // Writes through the field, not the getter, so no default provider is created
                // here. Without a provider, the value is not stored, but the change event still
                // fires.
                ISilverFormDataName silverFormDataName = this.selectedLookAndFeel as ISilverFormDataName;
                if (silverFormDataName != null)
                {
                    silverFormDataName.DataName = value;
                }
                OnPropertyChanged("DataName");
            }
        }

        private void RequiredOutputPath(string[] value)
        {
            ILookFeelFormDataProducer producer = this.SelectedLookAndFeel as ILookFeelFormDataProducer;
            if (producer != null)
            {
                producer.RequiredOnOutputs = value;
            }
        }

        private void OptionalOutputPath(string[] value)
        {
            ILookFeelFormDataProducer producer = this.SelectedLookAndFeel as ILookFeelFormDataProducer;
            if (producer != null)
            {
                producer.OptionalOnOutputs = value;
            }
        }

        public override bool CanGenerateLabel
        {
            get
            {
                bool value = false;

                var quickEdit = this.SelectedLookAndFeel as IComponentQuickEdit;

                if (quickEdit != null)
                {
                    value = quickEdit.CanGenerateLabel;
                }
                return value;
            }
        }

        public override void SetQuickEditValue(string value)
        {
            // The helper runs first, then the same text becomes the provider's data name.
            CompositeControlHelper.SetQuickEditValue(this, value);
            this.DataName = value;
        }

        public override string EditorWatermark
        {
            get
            {
                // An empty string, not null, when the provider offers no quick edit support.
                string value = string.Empty;

                var quickEdit = this.SelectedLookAndFeel as IComponentQuickEdit;

                if (quickEdit != null)
                {
                    value = quickEdit.EditorWatermark;
                }
                return value;
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(101, "Raise Value Changed Event Only On Exit", new[] { "Behavior" })]
        public bool RaiseValueChangeEventOnlyOnExit
        {
            get;
            set; 
        }

        public override string FromFormRuleDataName(string dataName)
        {
            // With a non-static label, the public name "Composite Label" maps to LabelDataName.
            // Otherwise the provider converts the name, and if it cannot, the name is returned
            // unchanged.
            if (!StaticLabel && dataName == "Composite Label")
            {
                return LabelDataName;
            }
            IFormRuleDataNameConverter silverFormDataConsumer = this.SelectedLookAndFeel as IFormRuleDataNameConverter;
            if (silverFormDataConsumer != null)
            {
                return silverFormDataConsumer.FromFormRuleDataName(dataName);
            }
            return dataName;
        }

        public override string ToFormRuleDataName(string dataName)
        {
            // The reverse mapping of FromFormRuleDataName, so a round trip of the label name ends
            // where it started.
            if (!StaticLabel && dataName == LabelDataName)
            {
                return "Composite Label";
            }
            IFormRuleDataNameConverter silverFormDataConsumer = this.SelectedLookAndFeel as IFormRuleDataNameConverter;
            if (silverFormDataConsumer != null)
            {
                return silverFormDataConsumer.ToFormRuleDataName(dataName);
            }
            return dataName;
        }

        [PropertyHidden]
        public override bool GetRequiredFromInputData
        {
            get { return base.GetRequiredFromInputData; }
            set { base.GetRequiredFromInputData = value; }
        }

        // Since the text box can create parameters on the fly, can't give it a list here.
        [PropertyHidden]
        [ClientOption]
        public override string[] ServerDataKeys
        {
            get
            {
                IServerDataProvider serverDataProvider = this.SelectedLookAndFeel as IServerDataProvider;
                if (serverDataProvider != null)
                {
                    return serverDataProvider.ServerDataKeys;
                }

                // Falls back to a single key, the data name. That key can be null when the
                // provider exposes no data name.
                return new string[] { DataName };
            }
        }

        public bool IsCopyable
        {
            get
            {
                // False unless the provider supports copying and reports itself as copyable.
                return this.SelectedLookAndFeel is ICopyTextSourceLookAndFeelProvider copyableItem && copyableItem.IsCopyable;
            }
        }

        [PropertyHidden]
        public override bool OutputOnly { get; set; }

        [WritableValue]
        [PropertyHidden]
        public override string RequiredMessage
        {
            get
            {
                string value = null;

                ISilverFormDataName silverFormDataName = this.SelectedLookAndFeel as ISilverFormDataName;
                if (silverFormDataName != null)
                {
                    value = silverFormDataName.RequiredMessage;
                }

                return value;
            }
            // Assignments are ignored. The message is always read from the provider.
            set { }
        }

        [PropertyHidden]
        [WritableValue]
        public override bool OverrideRequiredMessage
        {
            get
            {
                bool value = false;

                ISilverFormDataName silverFormDataName = this.SelectedLookAndFeel as ISilverFormDataName;
                if (silverFormDataName != null)
                {
                    value = silverFormDataName.OverrideRequiredMessage;
                }

                return value;
            }
            // Assignments are ignored here as well. The flag comes from the provider, or is false
            // without one.
            set { }
        }

        public override string[] GetDataNames()
        {
            // Null, not an empty array, when the provider exposes no data names.
            string[] value = null;

            ISilverFormDataName silverFormDataName = this.SelectedLookAndFeel as ISilverFormDataName;
            if (silverFormDataName != null)
            {
                value = silverFormDataName.GetDataNames();
            }

            return value;
        }
    }
}
