/*
 * Holds the designer settings and runtime values of a form component whose client side is driven
 * by script. Outcome paths come from the form surface and are split into three groups: required,
 * optional and not used. The setters of these groups keep them from overlapping and raise change
 * notices for the views built from them. At runtime, incoming flow data is renamed through the
 * property mappings into a private dictionary of control values. That dictionary is sent to the
 * client as input-converted data and returned to the flow as output data keyed by flow names, with
 * output descriptions loaded from the element registration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using TorveNor.Design;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Core;

using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Text.Json;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Serilog;
using Welnotec.Components;


namespace TorveNor.Design.Form.JSBased
{
    /// <summary>
    /// Acts as both producer and consumer of form data. ConsumeData and SetServerData fill the
    /// control values, while ProduceData, GetServerData and GetServerStateData read them back
    /// through the output descriptions.
    /// </summary>
    [Writable]
    public class JSBasedFormDataComponent : JSBasedFormComponent, ISilverFormDataProducer, ISilverFormDataConsumer, IControlDataToClientDataConverter
    {
        public JSBasedFormDataComponent()
        { }
        [PropertyHidden]
        [StringList("OutcomePaths", "no outcome paths")]
        [WritableValue]
        [PropertyClassification(103, "Required Outcome Scenarios", new[] { "Common Properties" })]
        public string[] RequiredOnOutputs
        {
            get { return requiredOnOutputs; }
            set
            {
                // Equal arrays return early, so the cross-update with OptionalOnOutputs below ends
                // once both lists agree.
                if (ArrayUtilities.AreEqual(requiredOnOutputs, value)) return;
                requiredOnOutputs = value;
                OnPropertyChanged("RequiredOnOutputs");

                // Any path that is now required is dropped from the optional list, so a path sits
                // in at most one group. Example: optional {A,B} with new required {B} leaves
                // optional {A}.
                var NotUsedOnOutputsList = new List<string>(OptionalOnOutputs ?? new string[] { });
                foreach (var path in requiredOnOutputs ?? new string[0])
                {
                    if (NotUsedOnOutputsList.Contains(path))
                        NotUsedOnOutputsList.Remove(path);
                }
                // Optional is reassigned only when something was actually removed, which avoids an
                // extra round of change notices.
                if ((OptionalOnOutputs ?? new string[] { }).Length != NotUsedOnOutputsList.Count)
                    OptionalOnOutputs = NotUsedOnOutputsList.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyHidden]
        [StringList("OutcomePaths", "no outcome paths")]
        [WritableValue]
        [PropertyClassification(104, "Optional Outcome Scenarios", new[] { "Common Properties" })]
        public string[] OptionalOnOutputs
        {
            get { return optionalOnOutputs; }
            set
            {
                if (ArrayUtilities.AreEqual(optionalOnOutputs, value)) return;
                optionalOnOutputs = value;
                OnPropertyChanged("OptionalOnOutputs");
                OnPropertyChanged("UseAdditionalOutputProperties");

                // Mirrors the required setter: paths made optional are removed from the required
                // list. Example: required {A,B} with new optional {A} leaves required {B}.
                var NotUsedOnOutputsList = new List<string>(RequiredOnOutputs ?? new string[] { });
                foreach (var path in optionalOnOutputs ?? new string[0])
                {
                    if (NotUsedOnOutputsList.Contains(path))
                        NotUsedOnOutputsList.Remove(path);
                }
                if ((RequiredOnOutputs ?? new string[] { }).Length != NotUsedOnOutputsList.Count)
                    RequiredOnOutputs = NotUsedOnOutputsList.ToArray();

                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }
        [PropertyHidden]
        [WritableValue]
        [PropertyClassification(105, "Not Used Outcome Scenarios", new[] { "Common Properties" })]
        [StringList("OutcomePaths", "no outcome paths")]
        public string[] NotUsedOnOutputs
        {
            get
            {
                // Not used is derived rather than stored: it is every outcome path found in
                // neither list.
                string[] usedPaths = (OptionalOnOutputs ?? new string[0]).Concat(RequiredOnOutputs ?? new string[0]).ToArray();
                // Example: OutcomePaths {A,B,C}, required {A} and optional {C} give {B}.
                return (OutcomePaths ?? new string[0]).Where(p => !usedPaths.Contains(p)).ToArray();
            }
            set
            {
                // Marking paths as not used removes them from both lists. Since not used is only
                // the remainder, nothing is added anywhere.
                List<string> RequiredList = new List<string>(RequiredOnOutputs ?? new string[] { });
                List<string> OptionalList = new List<string>(OptionalOnOutputs ?? new string[] { });
                foreach (var path in value ?? new string[0])
                {
                    if (RequiredList.Contains(path))
                        RequiredList.Remove(path);
                    if (OptionalList.Contains(path))
                        OptionalList.Remove(path);
                }

                if ((RequiredOnOutputs ?? new string[] { }).Length != RequiredList.Count)
                    RequiredOnOutputs = RequiredList.ToArray();
                if ((OptionalOnOutputs ?? new string[] { }).Length != OptionalList.Count)
                    OptionalOnOutputs = OptionalList.ToArray();
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [PropertyClassification(106, "Outcome Scenarios", new[] { "Outcome Scenarios" })]
        [OutcomeScenariosEditor]
        public OutcomeScenario[] OutcomePathsWithOutcomeType
        {
            get
            {
                // The scenarios are rebuilt from the current paths and lists on every read, and
                // the result is cached in outcomeScenarios.
                return outcomeScenarios = OutcomeScenario.GetOutcomeScenarios(OutcomePaths, RequiredOnOutputs, OptionalOnOutputs);
            }
            set
            {
                outcomeScenarios = value;
                // Each scenario's type decides which list its path goes to. Assigning
                // NotUsedOnOutputs last strips those paths from both lists.
                RequiredOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Required).Select(os => os.OutcomePath).ToArray();
                OptionalOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.Optional).Select(os => os.OutcomePath).ToArray();
                NotUsedOnOutputs = outcomeScenarios.Where(os => os.OutcomeType == OutcomeType.NotUsed).Select(os => os.OutcomePath).ToArray();
                OnPropertyChanged("RequiredOnOutputs");
                OnPropertyChanged("NotUsedOnOutputs");
                OnPropertyChanged("OutcomePathsWithOutcomeType");
            }
        }

        #region Outcome Paths

        void FillOutcomePaths()
        {
            // The surface's outbound scenario names are read only when the component sits on a
            // FormSurface; otherwise outcomePaths keeps its last value.
            if (Surface != null && Surface is FormSurface formSurface)
            {
                outcomePaths = formSurface.OutboundScenarioNames;
                bool suppressPropertyChange = true;
                // A change in the scenario count triggers the refresh before paths is overwritten.
                // This order matters because RefreshOutcomePath compares the old paths count
                // against the new outcomePaths count.
                if (Paths.Length != formSurface.OutboundScenarioNames.Length)
                {
                    RefreshOutcomePath();
                    suppressPropertyChange = false;
                    paths = formSurface.OutboundScenarioNames;
                }

                // OutcomePaths is announced only when the scenario count changed.
                if (outcomePaths.Length >= 0 && !suppressPropertyChange)
                    OnPropertyChanged(nameof(OutcomePaths));
            }
        }
        void RefreshOutcomePath()
        {
            // Only a shrink is handed to the helper, e.g. paths had 3 entries and the surface now
            // has 2. Equal or grown lists need nothing.
            if (Paths.Length <= outcomePaths.Length)
                return; // Nothing to do

            FormDataProducerHelpers.RefreshOutcomePath(this);
        }

        [PropertyHidden]
        public string[] Paths
        {
            // A null backing field reads as an empty array, so the Length comparisons in
            // FillOutcomePaths work before paths is first set.
            get { return paths ?? new string[0]; }
            set
            {
                paths = value;
                this.OnPropertyChanged("Paths");
            }
        }

        // For Form Designer
        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                // Each read refreshes from the surface and returns a sorted copy, so {C,A,B} reads
                // as {A,B,C}.
                FillOutcomePaths();
                return (outcomePaths ?? new string[] { })
                    .OrderBy(k => k)
                    .ToArray();
            }
            // Assignments are ignored; the value comes only from the form surface.
            set { }
        }

        #endregion

        /// <summary>
        /// This should only return outcome scenarios configured in the designer, i.e. only the scenarios that connect to components on the form.
        /// NOT scenarios that configured in the surface which leave to the host system..
        /// </summary>
        public virtual OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                var scenarios = new List<string>();
                // Required names come before optional ones, and an empty result gives an empty
                // array.
                if (RequiredOnOutputs != null && requiredOnOutputs.Length > 0)
                    scenarios.AddRange(RequiredOnOutputs);
                if (OptionalOnOutputs != null && OptionalOnOutputs.Length > 0)
                    scenarios.AddRange(OptionalOnOutputs);

                var scenarioNames = scenarios.ToArray();
                if (scenarioNames.Length == 0)
                    return new OutcomeScenarioData[0];

                // Every scenario receives the same output data descriptions. Null entries are
                // skipped, and each description's name is mapped to its flow data name.
                return scenarioNames.Select(path => new OutcomeScenarioData(path, OutputData.Where(i => i != null)
                        .Select(i =>
                        {
                            DataDescription d = i.GetDataDescription();
                            if (d != null)
                                d.Name = GetFlowDataName(d.Name);
                            return d;
                        })
                        .Where(i => i != null).ToArray()))
                        .ToArray();
            }
        }
        [PropertyHidden]
        public IDictionary<string, object> ServerData { get { return GetServerData(); } set { SetServerData(value);} }

        [PropertyHidden]
        public DataPair[] ClientData
        {
            // Wraps the input-converted control values in one pair named by ComponentId, the same
            // shape the setter reads back.
            get => new[]
            {
                new DataPair( ComponentId, this.GetConvertedInputValues(this.controlValues)?.ToDataPairArray()),
            };
            set
            {
                if (value != null)
                {
                    // Only the pair named by ComponentId is used, and its value must be an object
                    // array of DataPair entries. Missing or null data leaves controlValues
                    // unchanged.
                    var data = value.FirstOrDefault(t => t.Name == ComponentId);
                    if (data?.OutputValue != null)
                        this.controlValues = ((object[])data.OutputValue)?.Cast<DataPair>()?.ToArray().ToDictionary();
                }
            }
        }
        private Dictionary<string, object> GetConvertedInputValues(IDictionary<string, object> data)
        {
            return this.GetConvertedValues(data, this.InputData);
        }
        private Dictionary<string, object> GetConvertedOutputValues(IDictionary<string, object> data)
        {
            return this.GetConvertedValues(data, this.OutputData);
        }
        /// <summary>
        /// Keys are kept as given. Each key is mapped back through GetFlowDataNameReverse to find
        /// its description. Only list descriptions change the value, turning an object array into a
        /// typed array of the description's type; all other values pass through as they are.
        /// </summary>
        private Dictionary<string, object> GetConvertedValues(IDictionary<string, object> data, FormInputDataDescription[] dataDescriptions)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> kvp in data)
            {
                string key = kvp.Key;
                FormInputDataDescription dataDescription = dataDescriptions != null
                                                                 ? dataDescriptions.FirstOrDefault(a => a.Name == this.GetFlowDataNameReverse(kvp.Key))
                                                                 : null;
                object value = kvp.Value;

                if (dataDescription is { IsList: true })
                {
                    value = this.GetConvertedListValues(value as object[], dataDescription.GetDataDescription()?.Type);
                }

                result[key] = value;
            }

            return result;
        }
        private object GetConvertedListValues(IEnumerable<object> data, DecisionsType type)
        {
            return data.ToTypedArray(type);
        }

        #region IFlowProducer Members

        public override void ConsumeData(IDictionary<String, Object> data)
        {
            // Incoming flow data is renamed through the property mappings in SetValue.
            this.SetValue(data);
        }

        #endregion

        #region IFlowConsumer Members

        public Dictionary<string, object> ProduceData(string outcomePath)
        {
            // The outcome path is not used, so every outcome produces the same values.
            return this.GetValue();
        }

        private Dictionary<String, Object> GetValue()
        {
            // Output values are first converted by their descriptions, then looked up by each
            // description's own name. A missing value becomes null.
            Dictionary<string, object> converted = this.GetConvertedOutputValues(this.controlValues);
            
            // Descriptions that are null or have blank names are skipped. Distinct by flow name
            // keeps the first description for each name, so ToDictionary never meets a duplicate
            // key.
            return this.OutputData
                    .Where(o => o != null && !string.IsNullOrWhiteSpace(o.Name))
                    .Distinct(o => this.GetFlowDataName(o.Name))
                    .ToDictionary(o => this.GetFlowDataName(o.Name), o => converted.ContainsKey(o.Name) ? converted[o.Name] : null);
        }

        protected override void RefreshRegistrationId()
        {
            // Without a registration OutputData becomes null, which its getter reports as empty.
            // Otherwise only the first outcome's output data is used.
            ElementRegistration er = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.RegistrationId, false);
            if (er == null)
                OutputData = null;
            else
                OutputData = er.OutcomeData?.FirstOrDefault()?.OutputData?.Select(d => FormInputDataDescription.Create(d)).ToArray();
            // The base refresh runs after OutputData has been replaced.
            base.RefreshRegistrationId();
        }

        protected override DataDescription[] GetOutputDataDescriptions()
        {
            return OutputData?.Select(f => f.GetDataDescription()).ToArray();
        }

        #endregion

        #region IConfigurableSilverComponent

        public IDictionary<string, object> GetServerData()
        {
            return this.GetValue();
        }
        public bool SetServerData(IDictionary<string, object> serverData)
        {
            this.ConsumeData(serverData);
            // Reports success whatever data was passed.
            return true;
        }

        #endregion

        /// <summary>
        /// A null backing field reads as an empty array, so GetValue, OutcomeScenarios and
        /// GetOutputDataDescriptions can enumerate it without null checks.
        /// </summary>
        [PropertyHidden]
        [WritableValue]
        public FormInputDataDescription[] OutputData { get { return outputData ?? new FormInputDataDescription[0]; } set { this.ChangeProperty(ref this.outputData, value, "OutputData"); } }

        #region Server side client data -> server data conversion

        // Team - We need this to workaround purely server side client data form component
        // Trying to turn off the serialization and using TypeConverter proves fruitless so this workaround is needed

        public DataPair[] GetServerStateData()
        {
            // Same single-pair shape as ClientData, but it carries the output values keyed by flow
            // data names.
            return new[]
            {
                new DataPair( ComponentId, this.GetValue()?.ToDataPairArray()),
            };
        }
        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            // Nothing happens when the dictionary has no entry for this component.
            if (serverStateData.ContainsKey(this.ComponentId))
            {
                // The entry is expected to hold a DataPair array, which is turned back into a
                // dictionary for SetValue.
                DataPair[] data = serverStateData[this.ComponentId] as DataPair[];
                this.SetValue(data.ToDictionary());
            }
        }
        private void SetValue(IDictionary<String, Object> data)
        {
            // Null data leaves the current control values in place.
            if (data != null)
            {
                var result = new Dictionary<string, object>();
                // Each mapping holds a control property name and, in OutputValue, the incoming key
                // to read. Unmapped keys are dropped and controlValues is replaced as a whole.
                // Example: mapping (firstName, CustomerName) with data {CustomerName: Ann} gives
                // {firstName: Ann}.
                foreach (var pair in this.PropertyMappings??new DataPair[]{})
                {
                    string val = pair.OutputValue as string;
                    if (val != null && data.ContainsKey(val))
                        result[pair.Name] = data[val];
                }
                this.controlValues = result;
            }
        }

        #endregion
        /// <summary>
        /// Last scenario array built or assigned through OutcomePathsWithOutcomeType.
        /// </summary>
        private OutcomeScenario[] outcomeScenarios;
        /// <summary>
        /// Backing fields for the required and optional groups, which the setters keep free of
        /// shared paths.
        /// </summary>
        private string[] requiredOnOutputs;
        private string[] optionalOnOutputs;

        /// <summary>
        /// [ServerSideClientData] Custom property to save scenario paths (for JS based form)
        /// </summary>
        private string[] paths;

        /// <summary>
        /// [ServerSideClientData] Internal Outcome Paths that fill from Surface Outbounds, if form mode is (not) server side client data but server data mode is client then outcomePaths is not override
        /// </summary>
        private string[] outcomePaths;
        /// <summary>
        /// Null means no registration output; the OutputData getter turns that into an empty array.
        /// </summary>
        private FormInputDataDescription[] outputData;
        /// <summary>
        /// Current control values keyed by control property name. The dictionary starts empty so
        /// the conversions can enumerate it before any data arrives.
        /// </summary>
        private Dictionary<string, object> controlValues = new Dictionary<string, object>();
    }
}
