/*
 * Lets a flow step declare named, typed data placeholders and pass them on as its outputs.
 * DataDefinitions is the only stored list. InputData, DefaultInputs and the outcome scenarios are
 * rebuilt from it on each read, so editing the definitions changes the step's inputs and outputs
 * together. The HTML editor gets a filtered context that is registered for the edit and
 * unregistered when editing completes. Validation flags duplicate names, and at run time Start
 * fills in missing values and completes the step through its outcome paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.Xml.Serialization;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.RuleChaining
{
    [Writable]
    [ValidationRules]
    public abstract class BaseChainingKnowledgeStep : RuleChainBaseStep, IDataConsumer, IDefaultInputMappingStep, IStepWithDefaultEditor, IStepWithDefaultHtmlEditor, IValidationSource
    {
        /// <summary>
        /// Serialized backing array for DataDefinitions; it starts as an empty array, so a new step
        /// reads as having no definitions.
        /// </summary>
        [WritableValue]
        private PlaceholderData[] data = new PlaceholderData[0];

        [DataDefinitionsEditor(EditInputsType.Additional)]
        [PropertyClassification(0, "Data", new string[] { "Rule Data" })]
        public PlaceholderData[] DataDefinitions
        {
            get
            {
                return data;
            }
            set
            {
                // InputData and OutcomeScenarios are computed from this array, so their change
                // notifications are raised here too; without them, views bound to those properties
                // would keep showing old values.
                data = value;
                OnPropertyChanged("DataDefinitions");
                OnPropertyChanged("InputData");
                OnPropertyChanged("OutcomeScenarios");
            }
        }

        [LinkArrayEditor]
        [PropertyClassification("Data Values")]
        public DataDescription[] InputData
        {
            get
            {
                // Only definitions with a non-empty name and a type become inputs, so a blank or
                // untyped row being edited produces no description.
                return DataDefinitions.Where(input => input.DataName != null && input.DataName != string.Empty && input.DataType != null).Select(input => input.ToDataDescription()).ToArray();
            }
        }

        public IInputMapping[] DefaultInputs
        {
            get
            {
                // Builds one constant mapping per declared input, keyed by the input's name, so
                // each placeholder starts with a constant value to fill in.
                return InputData.Select(item => new ConstantInputMapping { InputDataName = item.Name }).Cast<IInputMapping>().ToArray();
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                OutcomeScenarioData[] scenarios = base.OutcomeScenarios;
                if (scenarios != null)
                {
                    // Every outcome carries the declared inputs as its output data, which is how
                    // the step hands its placeholders on to later steps.
                    Array.ForEach(scenarios, o =>
                    {
                        o.OutputData = this.InputData ?? new DataDescription[0];
                    });
                }
                return scenarios;
            }
        }

        [PropertyHidden]
        public string DefaultEditorClass
        {
            get
            {
                return "Welnotec.Designers.Flows.Editors.CreateDataStepDefaultEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            }
        }

        public DataPair[] GetDefaultEditorData()
        {
            return null;
        }

        [PropertyHidden]
        public string DefaultHtmlEditorClass
        {
            get
            {
                return "$DP.Designers.Flows.ContextBasedStepDefaultEditor";
            }
        }

        public DataPair[] GetDefaultHtmlEditorData()
        {
            string context = FlowEditService.Instance.GetEditContextForStep(UserContextHolder.GetCurrent(), Flow.EditSessionId, FlowStep.Id, false);
            // The editor sees only the part of the step's edit context under the "Data
            // Definitions" path; an empty path, or any path with a different first segment, is
            // filtered out.
            FilteredContextProvider defaultDataContext = new FilteredContextProvider((cp, path) =>
            {
                if (path != null && path.Length > 0 && path[0] == "Data Definitions")
                    return true;
                return false;
            }, ContextProviderRegistration.Get(context, true, true), false);
            // Registers the filtered provider and subscribes the cleanup handler; the returned id
            // is what the editor uses to reach the provider.
            String defaultDataContextId = ContextProviderRegistration.RegisterContext(defaultDataContext);
            defaultDataContext.AfterEditComplete += OnProviderAfterEditComplete;

            return new DataPair[] {
                new DataPair("ContextId", defaultDataContextId),
            };
        }

        private void OnProviderAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // Detaches itself and unregisters the provider once its edit finishes, so each editor
            // session's registration lasts only for that edit; a provider with a blank ContextID
            // is detached but not unregistered.
            if (sender == null)
                return;
            sender.AfterEditComplete -= OnProviderAfterEditComplete;

            if (!string.IsNullOrWhiteSpace(sender.ContextID))
                ContextProviderRegistration.UnregisterProvider(sender.ContextID);
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // duplicate detection
            var sum = InputData.GroupBy(x => x.Name).Where(g => g.Count() > 1).ToList().Select(y => new { Element = y.Key, Counter = y.Count() }).Where(s => s.Counter > 1);
            // Names are compared by exact string equality; for example, two inputs named "Amount"
            // give one fatal issue, "Amount is declared 2 times", attached to DataDefinitions.
            if (sum.Count() > 0)
            {
                foreach (var itm in sum)
                {
                    issues.Add(new ValidationIssue(this, string.Format("{0} is declared {1} times", itm.Element, itm.Counter), "", BreakLevel.Fatal, "DataDefinitions"));
                }
            }
            return issues.ToArray();
        }

        public override void Start(StepStartData data)
        {
            List<DataPair> initializedData = new List<DataPair>();
            foreach (PlaceholderData placeholderData in DataDefinitions)
            {
                // This check treats a name made only of spaces as blank, so such a definition is
                // not initialized here.
                if (!string.IsNullOrWhiteSpace(placeholderData.DataName) && placeholderData.DataType != null)
                {
                    object dataValue = data.Data[placeholderData.DataName];
                    // A missing value is replaced with a new instance when the definition
                    // disallows null or is an array. For example, an array "Items" with no value
                    // gets an instance, while a nullable scalar "Note" with no value is left out
                    // of the output.
                    if (dataValue == null && (!placeholderData.CanBeNull || placeholderData.IsArray))
                        dataValue = TorveNor.Utilities.Data.DataUtilities.CreateInstance(placeholderData.DataType, placeholderData.IsArray);
                    if (dataValue != null)
                        initializedData.Add(new DataPair(placeholderData.DataName, dataValue));
                }
            }
            // Completes the step through its outcome paths, passing only the non-null values
            // gathered above.
            CompleteStep(data, FlowEngine.GetFlowTrackingData(data.FlowTrackingID), initializedData.ToArray(), OutcomePaths);
        }
    }
}
