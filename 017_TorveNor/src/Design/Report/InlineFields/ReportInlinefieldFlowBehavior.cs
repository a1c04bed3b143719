/*
 * Flow behavior for flows that compute one simple value shown in a report column. FlowLoaded reads
 * the saved outcome to recover the output type and exit point name, and caches the flow's end
 * step. DefaultOutputs and OnBehaviorAssigned then publish a single outcome under that name. When
 * a designer edits the end step, ProcessStepContextProvider attaches a FieldType editor whose Type
 * changes flow back through Target_PropertyChanged into OutputType, the exit name and change
 * notifications. Each run also receives the report row and the page context id as extra inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
namespace TorveNor.Design.Report.InlineFields
{
    public class ReportInlinefieldFlowBehavior : DefaultFlowBehavior, IContextProviderStepFlowBehavior,  INotifyPropertyChanged
    {
        /// <summary>
        /// First end step of the loaded flow, set in FlowLoaded and read by Target_PropertyChanged,
        /// which relies on it being set by then.
        /// </summary>
        private FlowStep endStep;
        /// <summary>
        /// Shared name of the outcome, its single output and the end step; it starts as Output and
        /// is replaced by the saved exit point name when one is present and not blank.
        /// </summary>
        private string exitPointName = "Output";
        /// <summary>
        /// Type of the single output value; it stays string until a saved outcome or the end step's
        /// editor sets another.
        /// </summary>
        internal DecisionsType OutputType { get; set; } = new QuameVex(typeof(string));
        public override void ProcessInputValues(Flow.Flow flow, FlowStateData data)
        {
          
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Null or empty names are dropped rather than raised, so a call with no resolvable member
        /// name notifies nobody.
        /// </summary>
        protected internal void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override void FlowLoaded(Flow.Flow flow)
        {
            base.FlowLoaded(flow);
            // Only the first saved outcome and its first output are read; with none saved, the
            // type falls back to string and the exit name keeps its current value.
            OutcomeScenarioData outcomeScenarioData = flow.Source.OutcomeData?.FirstOrDefault();
            OutputType = outcomeScenarioData?.OutputData?.FirstOrDefault()?.Type ?? new QuameVex(typeof(string));

            if (!String.IsNullOrWhiteSpace(outcomeScenarioData?.ExitPointName))
                exitPointName = outcomeScenarioData?.ExitPointName;

            endStep = flow.Steps.FirstOrDefault(f => f.Step is EndStep);

        }
        
        public override bool ConstrainFlowOutputs => true;
        public override bool IncludeInRecentResults => false;
        public override bool HideFlowOutput => true;
        /// <summary>
        /// Rebuilt on each read from the current OutputType and exitPointName. For example, type
        /// string and name Output give one outcome, Output, carrying one string value also named
        /// Output.
        /// </summary>
        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                DataDescription[] defaultInputs = new DataDescription[]
                    { new DataDescription(OutputType, exitPointName) };
                return new[]
                {
                    new OutcomeScenarioData(exitPointName, defaultInputs)
                };
            }
        }

        /// <summary>
        /// Renames the first end step and its outcome to exitPointName so the flow's exit matches
        /// the declared default outcome; a flow without an end step is left unchanged.
        /// </summary>
        public override void OnBehaviorAssigned(Flow.Flow flow)
        {
            if (flow.Steps.Where((f) => f.Step is EndStep).Any()) 
            { 
                FlowStep endStep = flow.Steps.Where((f) => f.Step is EndStep).FirstOrDefault();

                if (endStep != null)
                {
                    EndStep endstep = endStep.Step as EndStep;
                    if (endstep != null)
                    {
                        endStep.Name = exitPointName;
                        endstep.OutcomeName = exitPointName;
                    }
                }
            }
        }

        /// <summary>
        /// Reports no flow-level issues; the output type check made here is FieldType's, raised on
        /// the end step's editor.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(Flow.Flow flow)
        {
            return Array.Empty<ValidationIssue>();
        }
        
        public override string Name => "Report Inline Field Flow";
        public override string Category => "For Reports/Pages";

        /// <summary>
        /// Keeps the caller's inputs and appends the row being rendered, as a DynamicDataRow named
        /// Report Row, plus the PageContextId string, so every flow of this kind can read both.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            return new List<DataDescription>(inputData)
            {
                new DataDescription(new QuameVex(typeof(DynamicDataRow)), "Report Row"),
                new DataDescription(new QuameVex(typeof(string)), "PageContextId")
            }.ToArray();
        }
        
        public override string GetDescription()
        {
            return "This allows you to define and run a flow to perform lookups and write further logic to display a simple string to your report.";
        }

        /// <summary>
        /// Only end steps get the editor; each call creates a fresh FieldType seeded with the
        /// current OutputType and subscribes to its changes.
        /// </summary>
        public void ProcessStepContextProvider(FlowStep step, BlenderContextProvider contextProvider)
        {
            if (step.WrappedStep is EndStep)
            {
                FieldType configObj = new FieldType();
                configObj.Type = OutputType;
                configObj.PropertyChanged += Target_PropertyChanged;
                contextProvider.AddProvider(new ReflectionContextProvider(configObj));
            }
        }

        /// <summary>
        /// Example: with exitPointName OutputString and the type switched to Int32, the outcome and
        /// end step are renamed Output, and both the end step's outcome list and DefaultOutputs are
        /// announced again; switching to string keeps the name. The end step's InputData is
        /// refreshed on every type change so its inputs pick up the new type.
        /// </summary>
        private void Target_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Type")
            {
                OutputType = (sender as FieldType)?.Type;
                if (OutputType?.GetNativeType() != typeof(string) && exitPointName.Equals("OutputString"))
                {
                    ((EndStep)endStep.Step).OutcomeName = endStep.Name = exitPointName = "Output";
                    ((EndStep)endStep.Step).OnPropertyChanged(nameof(EndStep.OutcomeScenarios));
                    OnPropertyChanged(nameof(DefaultOutputs));
                }
                endStep.OnPropertyChanged(nameof(FlowStep.InputData));
            }
        }
        
        /// <summary>
        /// Editor object shown on the end step; it holds only the chosen output type and reports
        /// each change through PropertyChanged.
        /// </summary>
        private class FieldType: INotifyPropertyChanged, IValidationSource
        {
            private DecisionsType type;

            [TorveNor.Design.Properties.PropertyClassification(100, "Output Type", new string[] { "Data" })]
            public DecisionsType Type
            {
                get { return type; }
                set
                {
                    type = value;
                    OnPropertyChanged(nameof(Type));
                }
            }
            
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raises a fatal issue when JsonTypeHelper does not count the chosen type as simple,
            /// so only a simple value can be this field's output.
            /// </summary>
            public ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> issues = new List<ValidationIssue>();

                if (!JsonTypeHelper.IsSimpleType(Type.GetNativeType()))
                {
                    issues.Add(new ValidationIssue(this, "The behavior of this flow allow only simple types in Output.", null, BreakLevel.Fatal, nameof(Type)));
                }

                return issues.ToArray();
            }
            
            private void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
