/*
 * Decides whether a flow step catches an outcome raised elsewhere in the flow, then re-exposes the
 * caught data under one "Complete" outcome. HandlesOutcome applies the chosen mode. It can catch
 * everything, catch outcomes whose data types match the catch list, catch outcomes on named paths,
 * or require both path and data. GetOutcomeData copies values out of the caught result by
 * catch-entry name, and OutcomeScenarios advertises those entries plus three previous-step
 * strings. The OutcomeType setter announces ShowPaths, ShowData and both lists so a designer
 * re-reads them, and GetValidationIssues only demands the list that the current mode shows.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    [EmbeddedElement]
    [AutoRegisterStep("Catch Outcome", "Flow Management")]
    [Writable]
    public class CatchOutcomeStep : BaseFlowAwareStep, Interface.ICatchOutcomeStep
    {
        /// <summary>
        /// Catch list. Each entry's Type and IsList drive matching, and its Name is the key under
        /// which the caught value is output.
        /// </summary>
        [WritableValue]
        DataDescription[] dataToCatch;

        /// <summary>
        /// Defaults to catching every named outcome.
        /// </summary>
        [WritableValue]
        CatchOutcomeType outcomeType = CatchOutcomeType.All;

        /// <summary>
        /// Fixed at 100. CompareTo sorts catch steps by this value, and derived steps may override
        /// it.
        /// </summary>
        public virtual int EvaluationOrder
        {
            get { return 100; }
        }

        /// <summary>
        /// Returns whether an outcome named name, carrying data, is caught; fs is not consulted. An
        /// outcome with a null name is never caught, whatever the mode.
        /// </summary>
        public virtual bool HandlesOutcome(FlowStep fs, string name, DataDescription[] data)
        {
            if (name == null)
                return false;

            else if (OutcomeType == CatchOutcomeType.All)
            {
                return true;
            }
            else if (outcomeType == CatchOutcomeType.ContainingData ||
                     outcomeType == CatchOutcomeType.SpecifiedPathAndData)
            {
                // SpecifiedPathAndData also requires the path name to be listed.
                if (outcomeType == CatchOutcomeType.SpecifiedPathAndData)
                {
                    // A missing path list rejects every outcome in this mode before any data is
                    // checked.
                    if (OnlyPathsNamed == null || !OnlyPathsNamed.Contains(name))
                        return false;
                }
                // this step was intended to not handle any incoming outcomes if no data to catch was specified
                if (ArrayUtilities.IsEmpty(this.dataToCatch))
                    return false;

                else if ((data ?? new DataDescription[0]).Length != (this.dataToCatch ?? new DataDescription[0]).Length)
                    return false;
                else
                {
                    if (data != null && dataToCatch != null)
                    {
                        // Each incoming item needs some catch entry with equal Type and IsList,
                        // and matching is not one-to-one. With catch entries [string, int list],
                        // incoming [int list, string] matches. So does [string, string], because
                        // both strings pair with the first entry.
                        foreach (DataDescription d in data)
                        {
                            bool dataMatches = false;
                            foreach (DataDescription catchData in dataToCatch)
                            {
                                // name is not evaluated
                                if ((catchData.Type != null &&
                                    catchData.Type.Equals(d.Type) &&
                                    catchData.IsList.Equals(d.IsList)))
                                {
                                    dataMatches = true;
                                    break;
                                }
                            }

                            if (!dataMatches)
                                return false;
                        }
                    }

                    return true;
                }
            }
            else
            {
                // Any remaining mode is treated as path-only: the outcome is caught exactly when
                // its name is in OnlyPathsNamed.
                if (OnlyPathsNamed.Contains(name))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Builds the "Complete" result. For each output description of the scenario, every catch
        /// entry with the same Type and IsList copies data's value under the entry's own name,
        /// skipping names that data lacks. The previous-step fields advertised in OutcomeScenarios
        /// are not filled here.
        /// </summary>
        public ResultData GetOutcomeData(string flowTrackingId, string stepTrackingId, FlowStep sourceStep, Mapping.OutcomeScenarioData scenario, ResultData data)
        {
            ResultData output = new ResultData("Complete");

            if (!ArrayUtilities.IsEmpty(scenario.OutputData))
            {
                foreach (DataDescription d in scenario.OutputData)
                {
                    if (dataToCatch != null)
                    {
                        foreach (DataDescription catchData in dataToCatch)
                        {
                            // Catch entries that are empty or have no Type never match.
                            if (catchData != null && catchData.Type != null && catchData.Type.Equals(d.Type) && catchData.IsList.Equals(d.IsList))
                            {
                                if (data.ContainsKey(catchData.Name))
                                {
                                    output.Add(catchData.Name, data[catchData.Name]);
                                }
                            }
                        }
                    }
                }
            }

            return output;
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Entries lacking a name are left out of the advertised data, even though
                // HandlesOutcome can still match on their type.
                List<DataDescription> outputs = new List<DataDescription>();
                if (dataToCatch != null)
                    outputs.AddRange(dataToCatch.Where(d => d != null && !string.IsNullOrWhiteSpace(d.Name) && d.Type != null));

                // The three previous-step strings are always advertised, so the outcome carries
                // data even when the catch list is empty.
                outputs.Add(new DataDescription(new QuameVex(typeof(string)), "PreviousStepID"));
                outputs.Add(new DataDescription(new QuameVex(typeof(string)), "PreviousStepName"));
                outputs.Add(new DataDescription(new QuameVex(typeof(string)), "PreviousStepPath"));

                return new OutcomeScenarioData[]{
					new OutcomeScenarioData("Complete", outputs.ToArray())
				};
            }
        }

        /// <summary>
        /// Passes the generic flow-step issues through, except those with the name or missing-input
        /// reasons.
        /// </summary>
        public ValidationIssue[] GetValidationIssues(ValidationIssue[] flowStepValidationIssues)
        {
            List<ValidationIssue> filteredIssues = new List<ValidationIssue>();
            //filter out the issues we don't care about
            foreach (ValidationIssue issue in flowStepValidationIssues)
            {
                if (issue.Reason != AbstractFlowStep.NAME_VALIDATION_REASON &&
                    issue.Reason != AbstractFlowStep.NO_INPUT_VALIDATION_REASON)
                {
                    filteredIssues.Add(issue);
                }
            }
            return filteredIssues.ToArray();
        }

        /// <summary>
        /// Echoes the incoming data under "Complete" unchanged.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            // this shouldn't really have any effect on the output data
            return new ResultData("Complete", data.Data);
        }

        [PropertyClassification(new string[] { "Catch Outcome" }, 2)]
        [LinkArrayEditor(ArraySortOrder.None)]
        [BooleanPropertyHidden("ShowData", false)]
        public FlowInputDataDescription[] CatchOutcomesWithData
        {
            get
            {
                // Null entries are dropped in both directions of the conversion.
                return (dataToCatch ?? new DataDescription[0])
                    .Where(dd => dd != null)
                    .Select(dd => FlowInputDataDescription.Create(dd))
                    .ToArray();
            }
            set
            {
                var ds = (value ?? new FlowInputDataDescription[0])
                    .Where(fidd => fidd != null)
                    .Select(fidd => fidd.ToDataDescription()).ToArray();

                // Writes and notifies only when the converted list differs. It also announces
                // OutcomeScenarios, because that data is built from this list.
                if (!ArrayUtilities.AreEqual(dataToCatch, ds))
                {
                    dataToCatch = ds;
                    OnPropertyChanged("CatchOutcomesWithData");
                    OnPropertyChanged("OutcomeScenarios");
                }
            }
        }

        [WritableValue]
        string[] onlyPathsNamed;
        [PropertyClassification(new string[] { "Catch Outcome" }, 1)]
        [BooleanPropertyHidden("ShowPaths", false)]
        public string[] OnlyPathsNamed
        {
            get { return onlyPathsNamed; }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                onlyPathsNamed = value;
                OnPropertyChanged("OnlyPathsNamed");
            }
        }

        [PropertyHidden]
        public bool ShowPaths
        {
            get
            {
                // The path list applies to SpecifiedPaths and SpecifiedPathAndData.
                return OutcomeType == CatchOutcomeType.SpecifiedPathAndData ||
                    OutcomeType == CatchOutcomeType.SpecifiedPaths;
            }
        }

        [PropertyHidden]
        public bool ShowData
        {
            get
            {
                // The catch list applies to ContainingData and SpecifiedPathAndData.
                return OutcomeType == CatchOutcomeType.SpecifiedPathAndData ||
                    OutcomeType == CatchOutcomeType.ContainingData;
            }
        }

        [PropertyClassification(new string[] { "Catch Outcome" }, 0)]
        public CatchOutcomeType OutcomeType
        {
            get { return outcomeType; }
            set
            {
                // Both visibility flags and both lists depend on the mode, so all of them are
                // re-announced.
                outcomeType = value;
                OnPropertyChanged("OutcomeType");
                OnPropertyChanged("ShowPaths");
                OnPropertyChanged("ShowData");
                OnPropertyChanged("OnlyPathsNamed");
                OnPropertyChanged("CatchOutcomesWithData");
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // Each list is required only in the modes that show it, and an empty required list is
            // fatal.
            if (ShowData)
            {
                if (ArrayUtilities.IsEmpty(dataToCatch))
                {
                    issues.Add(new ValidationIssue(this, "Must specify data to catch", null, BreakLevel.Fatal, "DataToCatch"));
                }
            }

            if (ShowPaths)
            {
                if (ArrayUtilities.IsEmpty(OnlyPathsNamed))
                {
                    issues.Add(new ValidationIssue(this, "Must specify paths", null, BreakLevel.Fatal, "OnlyPathsNamed"));
                }
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Any object not implementing ICatchOutcomeStep compares equal (0). Against a step whose
        /// order is 200, this step's 100 gives a negative result, so it sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ICatchOutcomeStep)
            {
                ICatchOutcomeStep ocs = obj as ICatchOutcomeStep;
                return EvaluationOrder.CompareTo(ocs.EvaluationOrder);
            }
            return 0;
        }
    }
}
