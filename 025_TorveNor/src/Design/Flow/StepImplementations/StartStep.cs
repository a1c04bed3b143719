/*
 * The entry step of a flow. It holds no input definitions itself; it reads and writes them on the
 * Flow it is given and reports them as its inputs. When statistics capture is on it adds five
 * string parameters in a Statistics category ahead of the flow inputs. At run time it reports the
 * flow start to the flow behavior, copies flow inputs from the start data into the tracking state
 * where no non-null value exists, and leaves through "done". Validation checks that the flow has a
 * single start step, that input names are allowed and unique, and that no non-nullable input is
 * mapped to a constant null. Flow must be set first: only some members guard against null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data.ObjectComparison;

namespace TorveNor.Design.Flow.StepImplementations
{
    [EmbeddedElement]
    [Writable]
    [AutoRegisterStep("Start Step", new string[]{"Flow Management"})]
    public class StartStep : BaseFlowAwareStep, ISyncStep, IDataProducer, IFlowAwareValidationStep, IDataConsumer, IDefaultInputMappingStep, IDataConsumerMetadataProvider
    {
        #region Properties

        [PropertyHidden]
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // The single fixed outcome that Run returns.
                return new OutcomeScenarioData[] { new OutcomeScenarioData("done") };
            }
        }

        public const string DEFAULT_INPUTS_CATEGORY = "Default Inputs";
        // Names of the statistics inputs, shared by InputData and DefaultInputs.
        internal const string Parameter1 = "Parameter 1";
        internal const string Parameter2 = "Parameter 2";
        internal const string Parameter3 = "Parameter 3";
        internal const string Parameter4 = "Parameter 4";
        internal const string Parameter5 = "Parameter 5";


        [SkipInComparison]	
        [PropertyHidden]
        public FlowInputDataDescription[] Inputs
        {
            get
            {
                // Without a Flow the step logs a warning and reports no inputs instead of
                // throwing.
                if (Flow == null)
                {
                    log.Warn("_flow field has not been set");
                    return new FlowInputDataDescription[0];
                }
                return Flow.Input;
            }
            set
            {
                if (Flow == null)
                {
                    log.Warn("_flow field has not been set");
                    return;
                }
                Flow.Input = value;
                OnPropertyChanged(nameof(Inputs));
            }
        }

        [SkipInComparison]
        [PropertyClassification(new []{"Flow Data"}, "Flow Input Data", 0)]
        [DataDefinitionsEditor]
        [PropertyHiddenByValue("ShowFlowInputs", false)]
        public PlaceholderData[] InputDataDefinitions
        {
            get 
            { 
                if (Flow == null)
                {
                    log.Warn("_flow field has not been set");
                    return new PlaceholderData[0];
                }
                return Flow.InputDataDefinitions;
            }
            set
            {
                if (Flow == null)
                {
                    log.Warn("_flow field has not been set");
                    return;
                }
                Flow.InputDataDefinitions = value;
                // Raises change events for Inputs and InputData as well as this property.
                OnPropertyChanged(nameof(Inputs));
                OnPropertyChanged(nameof(InputDataDefinitions));
                OnPropertyChanged(nameof(InputData));
            }
        }

        [PropertyHidden]
        public bool ShowFlowInputs
        {
            get
            {
                // Unlike the properties around it, this does not check Flow for null.
                return Flow.GetFlowBehavior()
                       .ShowFlowInputData(Flow);
            }
        }   

        [PropertyHidden]
        public Flow Flow { get; set; }

        [PropertyHidden]
        public FlowStep FlowStep { get; set; }

        #endregion

        #region Methods

        // Drops the name and no-input issues from the generic step checks and keeps the rest. A
        // start step count other than exactly one, zero or two, adds an issue.
        public ValidationIssue[] GetValidationIssues(ValidationIssue[] flowStepValidationIssues)
        {
            var issues = new List<ValidationIssue>();

            foreach (var issue in flowStepValidationIssues)
            {
                if (issue.Reason != AbstractFlowStep.NAME_VALIDATION_REASON && issue.Reason != AbstractFlowStep.NO_INPUT_VALIDATION_REASON)
                {
                    issues.Add(issue);
                }
            }

            if (!(this.Flow.GetStepsOfType(typeof(StartStep)).Length == 1))
            {
                issues.Add(new ValidationIssue(this, "Can only have one start step in a flow"));
            }
            return issues.ToArray();
        }

        public ResultData Run(StepStartData data)
        {
            // The null-conditional calls skip the notice when Flow or its behavior is missing,
            // though the next line reads Flow directly.
            Flow?.GetFlowBehavior()?.OnFlowStarted(this.Flow, FlowEngine.GetFlowTrackingData(data.FlowTrackingID));
            // With no flow inputs the step finishes without touching the tracking state.
            if (ArrayUtilities.IsEmpty(this.Flow.InputData))
            {
                return new ResultData("done");
            }

            var flowTracking = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
            foreach (var inputData in Flow.InputData)
            {
                // Fills gaps only: state Customer="A" stays "A" even if the start data has "B". A
                // missing Amount with start value 5 becomes 5, and a null start value leaves it
                // absent.
                if (!flowTracking.LastFlowStateData.ContainsKey(inputData.Name) ||
                    flowTracking.LastFlowStateData[inputData.Name] == null)
                {
                    if (data[inputData.Name] != null)
                        flowTracking.LastFlowStateData[inputData.Name] = data[inputData.Name];
                }
            }

            return new ResultData("done");
        }

        

        // Used by the null Flow warnings in the properties above.
        Log log = new Log(typeof(StartStep));
        public ValidationIssue[] GetValidationIssues()
        {
            var lst = new List<ValidationIssue>();
            foreach (var inputData in Flow.InputData ?? new DataDescription[0])
            {
                // Each flow input's own issues are repeated with an "Invalid Flow Input. " prefix
                // and without a reference to this step.
                lst.AddRange((inputData.GetValidationIssues() ?? new ValidationIssue[0]).Select(issue =>
                    new ValidationIssue("Invalid Flow Input. " + issue.Reason)));
            }

            // For each input that cannot be null, only the first mapping with its name is checked;
            // a constant null mapping is fatal. FlowStep and its mappings must be set here.
            foreach (DataDescription dd in InputData.Where(id => !id.CanBeNull)
                         .ToList())
            {
                IInputMapping mapping = FlowStep.InputMapping
                    .Where(map => map.InputDataName.Equals(dd.Name))
                    .FirstOrDefault();
                if (mapping != null && mapping is NullInputMapping)
                {
                    lst.Add(new ValidationIssue(this,
                        $"Flow Input {dd.Name} cannot be null but has a constant Null mapped as input", "",
                        BreakLevel.Fatal, "DataDefinitions"));
                }
            }


            if (this.Flow != null && this.Flow.Input != null)
            {
                // Any input whose name the flow treats as a constant name is rejected.
                if (this.Flow.Input.FirstOrDefault(i => Flow.IsConstantName(i.Name)) != null)
                {
                    lst.Add(new ValidationIssue(this, "'Flow Data' is not an allowable input name"));
                }

                // Matched without regard to case; a clash is only a warning, since it matters when
                // the flow is called by URL.
                var reservedInputs = Flow.Input.Select(inp => inp.Name).Intersect(Flow.INPUT_RESERVED_CONSTANTS, System.StringComparer.InvariantCultureIgnoreCase);

                if (reservedInputs.Any())
                {
                    lst.Add(new ValidationIssue(this,
                        "Input Name(s) '" + string.Join(",", reservedInputs) +
                        "' may conflict with System Parameters when this flow is called directly via a Url", "",
                        BreakLevel.Warning, "InputDataDefinitions"));
                }

                // Grouping uses the default case-sensitive comparison, so "Id" and "id" are not
                // duplicates; three inputs named "Id" give one fatal issue.
                var dupInput = this.Flow.Input
                    .GroupBy(x => x.Name)
                    .Where(g => g.Count() > 1)
                    .Select(y => new { Name = y.Key, Count = y.Count() })
                    .ToList();

                if (dupInput != null && dupInput.Count > 0)
                {
                    foreach (var dup in dupInput)
                    {
                        lst.Add(new ValidationIssue(this, "Input Name " + dup.Name + " is Duplicate", "",
                            BreakLevel.Fatal, "InputDataDefinitions"));

                    }
                }
            }
            



            return lst.ToArray();
        }

        #endregion
        #region Overrides

        /// <inheritdoc />
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // CallerMemberName supplies the name when none is passed, though the calls in this class
        // pass nameof.
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        #endregion

        public bool HasDefaultImage => true;

        public string DefaultImageId => "flow step images|start.svg";
		
        [PropertyClassification(new []{"Statistics"}, 0)]
        public virtual bool CaptureStatistics 
        {
            get
            {
                // The getter tolerates a missing Flow; the setter does not.
                if (Flow == null)
                    return false;
                return Flow.CaptureStatistics;
            }
            set
            {
                Flow.CaptureStatistics = value;
                OnPropertyChanged(nameof(CaptureStatistics));
                // InputData changes with this flag, since it adds or drops the five statistics
                // parameters.
                OnPropertyChanged(nameof(InputData));
            }
        }
		
        // Shown only while CaptureStatistics is true.
        [BooleanPropertyHidden("CaptureStatistics", false)]
        [PropertyClassification(new []{"Statistics"}, 1)]
        public virtual string CategoryName 
        {
            get
            {
                return Flow.CategoryName;
            }
            set
            {
                Flow.CategoryName = value;
                OnPropertyChanged(nameof(CategoryName));
            }
        }

        [BooleanPropertyHidden("CaptureStatistics", false)]
        [PropertyClassification(new []{"Statistics"}, 2)]
        public virtual string SubCategoryName 
        {
            get
            {
                return Flow.SubCategoryName;
            }
            set
            {
                Flow.SubCategoryName = value;
                OnPropertyChanged(nameof(SubCategoryName));
            }
        }
		
        public DataDescription[] InputData 
        {
            get
            {			
                List<DataDescription> returnList = new List<DataDescription>();
                // Statistics parameters come first, followed by the flow's own inputs.
                if (Flow != null && Flow.CaptureStatistics)
                {
                    returnList.Add(new DataDescription(typeof(string), Parameter1) {Categories = new[] { "Statistics"}});
                    returnList.Add(new DataDescription(typeof(string), Parameter2) {Categories = new[] { "Statistics"}});
                    returnList.Add(new DataDescription(typeof(string), Parameter3) {Categories = new[] { "Statistics"}});
                    returnList.Add(new DataDescription(typeof(string), Parameter4) {Categories = new[] { "Statistics"}});
                    returnList.Add(new DataDescription(typeof(string), Parameter5) {Categories = new[] { "Statistics"}});
                }
                if (Flow != null)
                    returnList.AddRange(Flow.InputData);
                return returnList.ToArray();
            }
        }

        public IInputMapping[] DefaultInputs 
        {
            get
            {
                // Every flow input starts with an ignore mapping.
                IgnoreInputMapping[] result = Flow.InputData.Select(id => new IgnoreInputMapping() { InputDataName = id.Name }).ToArray();
                List<IInputMapping> mappingToReturn = new List<IInputMapping>();
                mappingToReturn.AddRange(result);
                // The five statistics parameters get ignore mappings even when statistics capture
                // is off.
                mappingToReturn.Add(new IgnoreInputMapping() { InputDataName = StartStep.Parameter1 });
                mappingToReturn.Add(new IgnoreInputMapping() { InputDataName = StartStep.Parameter2 });
                mappingToReturn.Add(new IgnoreInputMapping() { InputDataName = StartStep.Parameter3 });
                mappingToReturn.Add(new IgnoreInputMapping() { InputDataName = StartStep.Parameter4 });
                mappingToReturn.Add(new IgnoreInputMapping() { InputDataName = StartStep.Parameter5 });
                return mappingToReturn.ToArray();
            }
        }	

        public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            // Entries without categories, the flow inputs, go under "Default Inputs" with 0.
            // Entries that have categories, the statistics parameters, keep their own with 10.
            if (ArrayUtilities.IsEmpty(data.Categories))
                return new DataDescriptionInformation(new[] { StartStep.DEFAULT_INPUTS_CATEGORY }, 0);
            else
                return new DataDescriptionInformation(data.Categories, 10);
        }
    }
}
