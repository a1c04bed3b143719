/*
 * Defines abstract base providers that hold a form component's typed value and move it between the
 * form, the flow, the server and the client. BaseDataLookAndFeelProvider<T> stores one value under
 * the DataName key. Incoming objects from flow dictionaries, server data, control mappings and
 * client data pairs are converted to T by GetConvertedValue and stored through the overridable
 * SetValue. Outgoing values are always read through GetValue. Designer-edited properties raise
 * change notifications, and several also raise one for InputData so the input description is
 * recomputed. BaseListLookAndFeelProvider adds an output selection type,
 * BaseTextFieldLookAndFeelProvider<T> adds watermark and translate visibility flags, and
 * DefaultLookAndFeelProvider is a concrete provider with nothing added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using System.ServiceModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System.Collections;
using TorveNor.ComponentData;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using Welnotec.Components;
///////////////////////////
///
///This file contains the base code
/// for all look-and-feel providers
/// 
//////////////////////////



namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased {
    /// <summary>
    /// Base class for all LookAndFeelProviders that use data.
    /// Provides support for binding to/from data and server/client.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Writable]
    [ClientOptionProvider]
    public abstract class BaseDataLookAndFeelProvider<T> : BaseLookAndFeelProvider, IRuntimeValidationProvider, ISilverFormDataConsumer, IControlValueProvider, IComponentQuickEdit, IComponentReplacement, ILookFeelFormDataProducer, IControlDataToClientDataEventsProvider, IServerDataProvider, IFormRuleDataNameConverter
    {
        public BaseDataLookAndFeelProvider()
            : base()
        {

        }

        public BaseDataLookAndFeelProvider(string owningComponentId)
            : base(owningComponentId)
        {

        }

        /// <summary>
        /// Compares with object.Equals, so two nulls count as equal and boxed values compare by
        /// value. When nothing changed it returns false and raises no notification; otherwise it
        /// assigns and raises OnPropertyChanged for each listed name in order, and a null names
        /// array is treated as empty. For example, setting OutputOnly from false to true raises
        /// "OutputOnly" and then "InputData".
        /// </summary>
        protected bool ChangeProperty<DT>(ref DT property, DT value, params string[] propertiesToUpdate)
        {
            if (object.Equals(property, value))
            {
                return false;
            }
            property = value;

            foreach (string propertyToUpdate in propertiesToUpdate??new string[0])
            {
                this.OnPropertyChanged(propertyToUpdate);
            }
            return true;
            
        }

        /// <summary>
        /// Backing store used by the default GetValue and SetValue; every other member here reads
        /// and writes through those two methods, so a subclass that overrides them can keep the
        /// value elsewhere.
        /// </summary>
        internal T Value { get; set; }

        


        #region Properties

        private T defaultValue;

        /// <summary>
        /// True whenever DefaultValue boxes to non-null: for a non-nullable value type such as int
        /// this is always true (default 0), while for int? with no value or a null string it is
        /// false.
        /// </summary>
        public virtual bool ReadFromDefaultValue
        {
            get { return this.DefaultValue != null; }
        }

        [WritableValue]
        [PropertyClassification(105, "Default Value", new string[]{"Look And Feel"})]
        [PropertyHiddenByValue("StaticInput", true, false)]
        public virtual T DefaultValue
        {
            get { return defaultValue; }
            // Unlike the setters that use ChangeProperty, this raises the notification even when
            // the value is unchanged.
            set
            {
                defaultValue = value;
                OnPropertyChanged("DefaultValue");
            }
        }

        /// <summary>
        /// The default implementation always reports success; no caller in this class reads the
        /// returned flag.
        /// </summary>
        protected virtual bool SetValue(T value)
        {
            Value = value;
            return true;
        }

        protected virtual T GetValue()
        {
            return Value;
        }

        private bool outputOnly;

        [WritableValue]
        [PropertyClassification(4, "Output only", new string[]{"Look And Feel"})]
        public virtual bool OutputOnly
        {
            get { return outputOnly; }
            set
            {
                // InputData is notified too, because it returns no descriptions while OutputOnly
                // is set.
                ChangeProperty(ref outputOnly, value, "OutputOnly", "InputData");
            }
        }

        private bool staticInput;

        [WritableValue]
        [ClientOption]
        [PropertyClassification(5, "Static Input", new string[]{"Look And Feel"})]
        public virtual bool StaticInput
        {
            get { return staticInput; }
            set
            {
                // InputData is notified too, because static input suppresses the input
                // description; SetDataValueFromFlow also ignores flow data while this is set.
                ChangeProperty(ref staticInput, value, "StaticInput", "InputData");
            }
        }

        private string dataName;

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public virtual string DataName
        {
            get { return dataName; }
            set
            {
                // This name is the key used in every dictionary and data pair the class reads or
                // writes, and it becomes the name in the InputData description.
                ChangeProperty(ref dataName, value, "DataName", "InputData");
            }
        }


        private bool overrideRequiredMessage;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Override Required Message", new string[]{"Look And Feel"})]
        public virtual bool OverrideRequiredMessage
        {
            get { return overrideRequiredMessage; }
            set
            {
                // Raises the notification unconditionally; GetRuntimeErrorMessage only uses
                // RequiredMessage while this flag is true.
                overrideRequiredMessage = value;
                OnPropertyChanged("OverrideRequiredMessage");
            }
        }


        private string requiredMessage;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Required Message", new string[]{"Look And Feel"})]
        [PropertyHiddenByValue("OverrideRequiredMessage", true, false)]
        public string RequiredMessage
        {
            get { return requiredMessage; }
            set
            {
                requiredMessage = value;
                OnPropertyChanged("RequiredMessage");
            }
        }

        #endregion

        #region FormData functionality
        [PropertyHidden]
        public bool IsDataNameRequired
        {
            get { return true; }
        }

        public string[] GetDataNames()
        {
            // Always one element, which is null when no DataName has been set.
            return new string[] { this.DataName };
        }
        #endregion
        
        #region Validation

        public override ValidationIssue[] GetValidationIssues()
        {
            // No design-time issues are reported at this level; subclasses override to add their
            // own.
            return new ValidationIssue[0];
        }

        public virtual ValidationIssue[] GetRuntimeValidationIssues()
        {
            return new ValidationIssue[0];
        }
        
        /// <summary>
        /// A custom message is used only when the override flag is set and the message is
        /// non-empty; it is translated and reasonParams stays empty. Otherwise a format template is
        /// returned and reasonParams carries the name, so with a data name of "Age" the result is
        /// "'{0}' must be specified" with params ["Age"]. The name comes from the dataName field,
        /// not the virtual DataName property.
        /// </summary>
        protected string GetRuntimeErrorMessage(out string[] reasonParams)
        {
            reasonParams = new string[0];
            if (OverrideRequiredMessage && string.IsNullOrEmpty(RequiredMessage) == false)
            {
                return TranslationServiceHelper.GetMyTranslatedText(RequiredMessage);
            }
            else
            {
                reasonParams = new string[] { dataName };
                return "'{0}' must be specified";
            }
        }
        #endregion

        #region Input

        

        public virtual DataDescription[] InputData
        {
            get
            {

                List<DataDescription> inputData = new List<DataDescription>();
                // Output-only or static components take no flow input, so the array is empty in
                // those cases.
                if (!this.OutputOnly && !StaticInput)
                {
                    bool isNullable = false;
                    var type = typeof(T);
                    // Nullable<T> is described by its underlying type plus a nullable flag: T =
                    // int? gives type int with isNullable true, while T = string stays string with
                    // isNullable false.
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        type = type.GetGenericArguments()[0];
                        isNullable = true;
                    }
                    inputData.Add(new DataDescription(type, this.dataName, false, isNullable, true));
                }
                
                return inputData.ToArray();
            }
        }
        

        

        public object ConsumeDataReturnValue { get; set; }

        public virtual void ConsumeData(IDictionary<string, object> data)
        {
            // When the key is missing or DataName is empty, the value is reset to DefaultValue
            // rather than left as it was; unlike SetDataValueFromFlow, this path does not check
            // StaticInput.
            if (!string.IsNullOrEmpty(DataName) && data.ContainsKey(DataName))
            {
                object input = data[DataName];
                object valueToSet = GetConvertedValue(input);

                SetValue((T)valueToSet);
            }
            else
            {
                SetValue(DefaultValue);
            }
        }

        /// <summary>
        /// Values implementing IConvertible go through Convert.ChangeType, targeting the inner type
        /// when typeof(T).IsNullable() holds. For example, a long 5 or the string "5" becomes int 5
        /// for T = int or int?. Other values pass through unchanged and must already be a T, or the
        /// cast throws InvalidCastException. A null input returns default(T), and a string that
        /// cannot be parsed makes ChangeType throw FormatException.
        /// </summary>
        protected internal virtual T GetConvertedValue(object value)
        {
            object valueToSet = value;
            if (typeof(T).IsNullable())
            {
                var innerType = typeof(T).GetInnerType();
                valueToSet = value as IConvertible != null ? Convert.ChangeType(value, innerType) : valueToSet;
            }
            else
            {
                valueToSet = value as IConvertible != null ? Convert.ChangeType(value, typeof(T)) : value;
            }
            if (valueToSet != null)
                return (T)valueToSet;
            return default(T);
        }
        #endregion


        #region Rendering


        public virtual DataPair[] ControlValues
        {
            // A single pair of DataName and the current value, even when DataName is null.
            get { return new DataPair[] { new DataPair(DataName, GetValue()) }; }
        }

        /// <summary>
        /// Called by composite to set value if there is a mapping
        /// </summary>
        /// <param name="dataDictionary"></param>
        public void SetControlValue(FormDataDictionary dataDictionary)
        {
            // Returns without touching the value when there is no name, no dictionary or no
            // matching key, so the current value is kept; ConsumeData instead falls back to
            // DefaultValue.
            if (String.IsNullOrEmpty(DataName) || dataDictionary == null || !dataDictionary.ContainsKey(DataName))
                return;

            object val = dataDictionary[DataName];

            T convertedVal = GetConvertedValue(val);
            SetValue(convertedVal);
        }
        #endregion

        #region IComponentQuickEdit Members

        public bool CanGenerateLabel
        {
            // These do not have a label
            get { return false; }
        }

        public void SetQuickEditValue(string value)
        {
            // Goes through the DataName setter, so the usual change notifications fire.
            this.DataName = value;
        }

        public string EditorWatermark
        {
            get { return "Set Data Name And Label"; }
        }

        #endregion

        #region IComponentReplacement Members

        string[] IComponentReplacement.GetMergeProperties()
        {
            // No properties are carried over when this component is replaced.
            return new string[] { };
        }

        #endregion

        #region Output
        /// <summary>
        /// Should return a Dictionary containing all Output Data in a non-composite component.
        /// </summary>
        /// <returns>A dictionary containing Key DataName, and the value of the underlying primitive data.</returns>
        public virtual Dictionary<string, object> ProduceData()
        {
            var data = new Dictionary<string, object>();
            T value = this.GetValue();
            // An entry is written only when DataName is non-null and the value is non-null or T is
            // nullable. A string provider holding null therefore produces an empty dictionary,
            // while an int? provider holding null emits the key with a null value. An empty-string
            // DataName is still added as a key.
            if (this.DataName != null && (value != null || typeof(T).IsNullable()))
            {
                data.Add(this.DataName, value);
            }

            return data;
        }

        private string[] requiredOnOutputs;

        [PropertyHidden]
        public string[] RequiredOnOutputs
        {
            get { return requiredOnOutputs; }
            set { requiredOnOutputs = value; }
        }

        private string[] optionalOnOutputs;

        [PropertyHidden]
        public string[] OptionalOnOutputs
        {
            get { return optionalOnOutputs; }
            set { optionalOnOutputs = value; }
        }


        public virtual OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                string name = this.DataName;
                List<string> requiredFields = new List<string>();
                // Required and optional output paths are merged and treated alike, and duplicates
                // are kept. For example, required ["Done"] and optional ["Cancel"] give two
                // scenarios, each carrying the same description of this value.
                if (RequiredOnOutputs != null && requiredOnOutputs.Length > 0)
                {
                    requiredFields.AddRange(RequiredOnOutputs);
                }
                if (OptionalOnOutputs != null && OptionalOnOutputs.Length > 0)
                {
                    requiredFields.AddRange(OptionalOnOutputs);
                }
                var paths = requiredFields.ToArray();
                // No scenarios are produced without a name or without at least one output path.
                if (string.IsNullOrEmpty(name) || paths.Length == 0)
                    return new OutcomeScenarioData[0];
                
                
                bool isNullable = false;
                var type = typeof(T);
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    type = type.GetGenericArguments()[0];
                    isNullable = true;
                }

                DataDescription data = new DataDescription(type, name, false, isNullable, false);
                return paths.Select(path => new OutcomeScenarioData(path, new[] { data })).ToArray();
            }
        }

        #endregion


        #region Server Interaction
        public virtual DataPair[] GetServerStateData()
        {
            // Reports the current value under DataName for server-side state.
            return new DataPair[] { new DataPair(DataName, GetValue()) };
        }

        public virtual void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            // Delegates to SetDataValueFromFlow, so static input, an empty name or a missing key
            // all leave the value unchanged.
            this.SetDataValueFromFlow(serverStateData);
        }

        public virtual bool SetServerData(IDictionary<string, object> serverData)
        {
            this.SetDataValueFromFlow(serverData);
            // Always reports success, whether or not a value was applied.
            return true;
        }

        public virtual IDictionary<string, object> GetServerData()
        {
            // Only a null name yields an empty dictionary; an empty-string name is still used as a
            // key.
            if (DataName == null)
                return new Dictionary<string, object>();
            return new Dictionary<string, object>()
            {
                {DataName, GetValue()}
            };
        }
        #endregion



        #region Client Interaction


        [PropertyHidden]
        public virtual DataPair[] ClientData
        {
            get
            {
                return new DataPair[] { new DataPair(DataName, GetValue()) };
            }
            set
            {
                // A null array is ignored, and if no pair matches DataName the current value is
                // kept; StaticInput is not checked here.
                if (value == null)
                    return;

                DataPair thisData = value.FirstOrDefault(s => s.Name == this.DataName);

                if (thisData != null)
                {
                    T convertedData = this.GetConvertedValue(thisData.OutputValue);
                    this.SetValue(convertedData);
                }

            }
        }

        public virtual IDecisionsControlServerEvent[] SetServerDataAndGetEvents(IDictionary<string, object> serverData)
        {
            // The value is applied first and then read back through GetServerData, so the event
            // carries the value as GetValue reports it after conversion. One DataChanged event is
            // returned when the name is non-empty and present in the read-back, even if the value
            // did not change; otherwise the array is empty.
            SetServerData(serverData);
            IDictionary<string, object> resultValues = GetServerData();

            List<IDecisionsControlServerEvent> resultEvents = new List<IDecisionsControlServerEvent>();

            if (resultValues != null && string.IsNullOrEmpty(this.DataName) == false && resultValues.ContainsKey(this.DataName))
            {
                resultEvents.Add(new DataChangedServerEvent(new DataPair[] { new DataPair(DataName, resultValues[DataName]) }));
            }

            return resultEvents.ToArray();
        }

        [PropertyHidden]
        [ClientOption]
        public virtual string[] ServerDataKeys
        {
            // Always one key, which is null when no DataName is set.
            get { return new[] {DataName}; }
        }
        #endregion

        #region IControlDataToClientDataEventsProvider Members
        [PropertyHidden]
        public virtual FormTriggerType[] ProvidedEvents
        {
            get
            {
                // Every data provider declares both value-changed and exit triggers.
                return new []{FormTriggerType.ValueChanged, FormTriggerType.Exit};
            }
        }
        #endregion


        #region IFormRuleDataNameConverter

        /// <summary>
        /// Lets form rules refer to this component's own data as "Value", independent of its
        /// configured name; other names pass through unchanged.
        /// </summary>
        public virtual string ToFormRuleDataName(string dataName)
        {
            if (dataName == this.DataName)
                return "Value";
            return dataName;
        }

        public virtual string FromFormRuleDataName(string dataName)
        {
            // The reverse mapping turns any name equal to "Value" into DataName, including data
            // that is actually named "Value".
            if (dataName == "Value")
                return this.DataName;
            return dataName;
        }
        #endregion


        public virtual void SetDataValueFromFlow(IDictionary<string, object> data)
        {
            // Only applies flow data when input is not static, a name is set and the key is
            // present; otherwise the current value is kept rather than reset to the default.
            if (StaticInput == false && string.IsNullOrEmpty(DataName) == false && data.ContainsKey(DataName))
            {
                object input = data[DataName];
                T convertedData = GetConvertedValue(input);

                SetValue(convertedData);
            }
        }
        
    }

    /// <summary>
    /// Base class for all LookAndFeelProviders that use list input.
    /// Provides additional values for rendering for list components.
    /// </summary>
    [Writable]
    [ClientOptionProvider]
    public abstract class BaseListLookAndFeelProvider : BaseLookAndFeelProvider
    {
        public BaseListLookAndFeelProvider()
            : base()
        {

        }

        public BaseListLookAndFeelProvider(string owningComponentId)
            : base(owningComponentId)
        {

        }

        /// <summary>
        /// List providers default to single selection; subclasses override this for other selection
        /// modes.
        /// </summary>
        public virtual OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.SingleSelect;
        }
    }

    /// <summary>
    /// A concrete provider that adds nothing to the base and offers only the parameterless
    /// constructor.
    /// </summary>
    public class DefaultLookAndFeelProvider : BaseLookAndFeelProvider
    {
        public DefaultLookAndFeelProvider() : base()
        {

        }
    }

    /// <summary>
    /// Generic base class for text fields that provides support for watermarks from config
    /// Requires that your client inherit from WatermarkProvider.ts
    /// Requires that your silverlight component implements IWatermarkProviderComponent
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [Writable]
    [ClientOptionProvider]
    public abstract class BaseTextFieldLookAndFeelProvider<T> : BaseDataLookAndFeelProvider<T>, IWatermarkProvider
    {
        public BaseTextFieldLookAndFeelProvider() : base()
        {
        
        }

        public BaseTextFieldLookAndFeelProvider(string owningComponentId)
            : base(owningComponentId)
        {
        
        }

        /// <summary>
        /// Both flags default to visible; subclasses override them to hide the watermark or
        /// translate options.
        /// </summary>
        public virtual bool IsWatermarkVisible { get { return true; } }
        public virtual bool IsTranslateVisible { get { return true; } }
    }
    
}
