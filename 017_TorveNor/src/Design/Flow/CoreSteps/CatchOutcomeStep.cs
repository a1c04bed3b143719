/*
 * Defines a flow step that catches outcomes of other steps by path name, by the shape of their
 * data, or both, and passes selected values on along a single Complete path. HandlesOutcome uses
 * OutcomeType, OnlyPathsNamed and the caught data descriptions to decide whether a given outcome
 * is taken. GetOutcomeData then copies the matching values into a Complete result.
 * OutcomeScenarios builds its declared outputs from the same caught descriptions, so the editable
 * properties raise change notices for it. ShowPaths and ShowData follow OutcomeType, drive the
 * hidden-property attributes and decide which settings GetValidationIssues requires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    [EmbeddedElement]
    [Writable]
    [AutoRegisterStep("Catch Outcome", "Flow Management", "Error Handling")]
    public class CatchOutcomeStep : BaseFlowAwareStep, IStepWithDefaultShapeSettings, ISyncStep, IValidationSource, ICatchOutcomeStep
    {
        #region Properties
        public FlowStepShapeSettings DefaultShapeSettings =>
        new FlowStepShapeSettings()
        {
            HasImage = false,
            ShapeType = FlowStepShapeType.Waypoint,
            WaypointType = FlowStepWaypointType.Path,
            Image = new ImageInfo
            {
                ImageType = ImageInfoType.StoredImage,
                ImageId = "flow step images|catch_path.svg"
            },
            ShapeSettings = new FlowStepCustomShapeSettings()
            {
                BorderColor = new DesignerColor()
                {
                    Type = ThemeGradientType.SolidColor,
                    ColorName = "#FFFFFF"
                },
                BackgroundColor = new DesignerColor()
                {
                    Type = ThemeGradientType.SolidColor,
                    ColorName = "#858585"
                }
            },
            Width = 23,
            Height = 42,
        };

        /// <summary>
        /// Fixed at 100 unless a subclass overrides it, so CompareTo ranks two plain instances as
        /// equal.
        /// </summary>
        public virtual int EvaluationOrder => 100;

        /// <summary>
        /// Caught data descriptions; HandlesOutcome matches them by Type and IsList, GetOutcomeData
        /// copies values by their Name, and OutcomeScenarios republishes the valid ones.
        /// </summary>
        [WritableValue]
        private DataDescription[] dataToCatch;

        [WritableValue]
        private string[] onlyPathsNamed;

        [WritableValue]
        private CatchOutcomeType outcomeType;
        #endregion

        #region Methods
        /// <summary>
        /// A null path name is never handled, and under CatchOutcomeType.All every other outcome is
        /// taken without further checks.
        /// </summary>
        public virtual bool HandlesOutcome(FlowStep fs, string name, DataDescription[] data)
        {
            if (name == null)
            {
                return false;
            }

            if (OutcomeType == CatchOutcomeType.All)
            {
                return true;
            }
            // The data-based types need a non-empty caught list with exactly as many entries as
            // the outcome carries, and SpecifiedPathAndData also requires the path name to be
            // listed.
            if (outcomeType == CatchOutcomeType.ContainingData || outcomeType == CatchOutcomeType.SpecifiedPathAndData)
            {
                if (outcomeType == CatchOutcomeType.SpecifiedPathAndData && (this.onlyPathsNamed == null || !this.onlyPathsNamed.Contains(name)))
                {
                    return false;
                }

                if (TorveNor.Utilities.ArrayUtilities.IsEmpty(this.dataToCatch))
                {
                    return false;
                }

                // Null on either side counts as zero entries for this comparison.
                if ((data ?? new DataDescription[0]).Length != (this.dataToCatch ?? new DataDescription[0]).Length)
                {
                    return false;
                }

                // Each incoming description must match some caught entry by Type and IsList; names
                // are ignored and one caught entry may match several, so incoming string and
                // string against caught string and int still succeeds.
                if (data != null && dataToCatch != null)
                {
                    foreach (DataDescription secondDesc in data)
                    {
                        // see if routed data exists in FlowStepOutcome
                        bool found = false;
                        foreach (DataDescription dataDesc in dataToCatch)
                        {
                            if (dataDesc.Type != null && dataDesc.Type.Equals(secondDesc.Type))
                            {
                                if (dataDesc.IsList.Equals(secondDesc.IsList))
                                {
                                    found = true;
                                    break;
                                }
                            }
                        }

                        if (!found)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            else if (this.onlyPathsNamed.Contains(name))
            {
                // Reached for any remaining type, including SpecifiedPaths, where the path name
                // alone decides.
                return true;
            }

            return false;
        }


        /// <summary>
        /// Always returns a Complete result. For each declared output of the scenario, every caught
        /// entry with the same Type and IsList copies the value stored under that caught entry's
        /// own Name, if data holds that key. For example, a string output lets a caught string
        /// entry named Text copy data["Text"].
        /// </summary>
        public ResultData GetOutcomeData(string flowTrackingId, string stepTrackingId, FlowStep sourceStep, OutcomeScenarioData scenario, ResultData data)
        {
            ResultData result = new ResultData("Complete");
            if (!ArrayUtilities.IsEmpty(scenario.OutputData))
            {
                foreach (DataDescription dataDesc in scenario.OutputData)
                {
                    // getting data into our data. (add)
                    if (this.dataToCatch != null)
                    {
                        foreach (DataDescription catchDesc in this.dataToCatch)
                        {
                            // Caught entries that are empty or have no type never match.
                            if (catchDesc != null && catchDesc.Type != null && catchDesc.Type.Equals(dataDesc.Type))
                            {
                                if (catchDesc.IsList.Equals(dataDesc.IsList))
                                {
                                    if (data.ContainsKey(catchDesc.Name))
                                    {
                                        result.Add(catchDesc.Name, data[catchDesc.Name]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Rebuilt on each read: only caught entries that are non-null, named and typed are
        /// declared, followed by the three previous-step string items.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();
                if (dataToCatch != null)
                {
                    data.AddRange(dataToCatch.Where(d => d != null && !string.IsNullOrWhiteSpace(d.Name) && d.Type != null));
                }

                data.Add(new DataDescription(new QuameVex(typeof(string)), "PreviousStepID"));
                data.Add(new DataDescription(new QuameVex(typeof(string)), "PreviousStepName"));
                data.Add(new DataDescription(new QuameVex(typeof(string)), "PreviousStepPath"));

                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Complete", data.ToArray())
                };
            }

        }
        #region ValidationIssue[] GetValidationIssues(ValidationIssue[])
        /// <summary>
        /// Filters the validation issues of the step, dropping those about
        /// the step name and about missing inputs.
        /// </summary>
        /// <param name="flowStepValidationIssues"></param>
        /// <returns></returns>
        public ValidationIssue[] GetValidationIssues(ValidationIssue[] flowStepValidationIssues)
        {
            // An issue is dropped only when its Reason equals one of the two translated texts; all
            // others pass through in their original order.
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();

            foreach (ValidationIssue validationIssue in flowStepValidationIssues)
            {
                // ignore any issues about inputs we don't have
                if (validationIssue.Reason != TorveNor.Utilities.TranslationServiceHelper.GetMyTranslatedText(AbstractFlowStep.NAME_VALIDATION_REASON)
                    && validationIssue.Reason != TorveNor.Utilities.TranslationServiceHelper.GetMyTranslatedText(AbstractFlowStep.NO_INPUT_VALIDATION_REASON))
                {
                    validationIssues.Add(validationIssue);
                    continue;
                }
            }

            return validationIssues.ToArray();
        }
        #endregion

        #region ResultData Run()
        /// <summary>
        /// The real processing of this step.  This simply passes
        /// the incoming data on to the Complete path.
        /// </summary>
        /// <returns>The result of the step action - <see cref="ResultData"/></returns>
        public ResultData Run(StepStartData data)
        {
            return new ResultData("Complete", data.Data);
        }
        #endregion

        [PropertyClassification(new[] { "Catch Outcome" }, 2)]
        [LinkArrayEditor(ArraySortOrder.None)]
        [BooleanPropertyHidden("ShowData", false)]
        public FlowInputDataDescription[] CatchOutcomesWithData
        {
            get
            {
                // A null field yields an empty array, and null entries are skipped before
                // conversion.
                return (dataToCatch ?? new DataDescription[0]).Where(dd => dd != null).Select(dd => FlowInputDataDescription.Create(dd)).ToArray();
            }
            set
            {
                // A null value becomes an empty array; the field changes, and notices are raised,
                // only when ArrayUtilities.AreEqual reports a difference.
                var newValues = (value ?? new FlowInputDataDescription[0]).Where(fidd => fidd != null).Select(fidd => fidd.ToDataDescription()).ToArray();
                if (!ArrayUtilities.AreEqual(dataToCatch, newValues))
                {
                    dataToCatch = newValues;
                    OnPropertyChanged(nameof(CatchOutcomesWithData));
                    // OutcomeScenarios is rebuilt from dataToCatch, so it is reported as changed
                    // as well.
                    OnPropertyChanged(nameof(OutcomeScenarios));
                }
            }
        }

        [PropertyClassification(new[] { "Catch Outcome" }, 1)]
        [BooleanPropertyHidden("ShowPaths", false)]
        public string[] OnlyPathsNamed
        {
            get { return onlyPathsNamed; }
            // Unlike CatchOutcomesWithData, this setter raises its notice on every assignment,
            // even of the same array.
            set { onlyPathsNamed = value; OnPropertyChanged(nameof(OnlyPathsNamed)); }
        }

        /// <summary>
        /// True for the two path-based types; used by GetValidationIssues and by the
        /// BooleanPropertyHidden attribute on OnlyPathsNamed.
        /// </summary>
        [PropertyHidden]
        public bool ShowPaths => OutcomeType == CatchOutcomeType.SpecifiedPathAndData
                    || OutcomeType == CatchOutcomeType.SpecifiedPaths;

        [PropertyHidden]
        public bool ShowData => OutcomeType == CatchOutcomeType.SpecifiedPathAndData
                        || OutcomeType == CatchOutcomeType.ContainingData;

        [PropertyClassification(new[] { "Catch Outcome" }, 0)]
        public CatchOutcomeType OutcomeType
        {
            get { return outcomeType; }
            // ShowPaths, ShowData and both editable arrays depend on the type, so each is reported
            // as changed along with it.
            set
            {
                outcomeType = value;
                OnPropertyChanged(nameof(OutcomeType));
                OnPropertyChanged(nameof(ShowPaths));
                OnPropertyChanged(nameof(ShowData));
                OnPropertyChanged(nameof(OnlyPathsNamed));
                OnPropertyChanged(nameof(CatchOutcomesWithData));
            }
        }

        #region GetValidationIssues()
        
        /// <summary>
        /// Reports a fatal issue for each setting the current type requires but leaves empty:
        /// SpecifiedPathAndData can yield both issues, All yields none.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();

            if (this.ShowData && ArrayUtilities.IsEmpty(dataToCatch))
            {
                validationIssues.Add(new ValidationIssue(this, "Must specify data to catch", null, BreakLevel.Fatal, "DataToCatch"));
            }

            if (this.ShowPaths && ArrayUtilities.IsEmpty(this.OnlyPathsNamed))
            {
                validationIssues.Add(new ValidationIssue(this, "Must specify paths", null, BreakLevel.Fatal, "OnlyPathsNamed"));
            }

            return validationIssues.ToArray();
        }
        #endregion

        #region BaseStep Members

        /// <summary>
        /// Orders against other catch outcome steps by EvaluationOrder; any other object compares
        /// as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ICatchOutcomeStep)
            {
                return this.EvaluationOrder.CompareTo((obj as ICatchOutcomeStep).EvaluationOrder);
            }
            return 0;
        }
        #endregion
    }
}
