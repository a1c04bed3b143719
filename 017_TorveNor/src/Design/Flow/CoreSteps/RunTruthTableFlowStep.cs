/*
 * Flow step that runs a picked or newly created truth table. It either returns every matching
 * result as one flattened list or, with RunAsRule on, returns the rule engine's result. With
 * champion/challenger picking, it reports whether the challenger was chosen and, unless the
 * behavior is A/B, also runs the other table on the same inputs. Rule audit capture starts before
 * a run and ends in a finally block, and a flag in the step data keeps a nested step from ending a
 * capture it did not start. A sealed subclass registers the same step with a fixed default editor.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Theme;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps
{

    /// <summary>
    /// Truth Table Flow Step
    /// </summary>
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|rule.svg")]
    [TorveNor.Design.Flow.AutoRegisterStep("[Pick or Create Truth Table]", "Designer Entities", "Rules")]
    public class RunTruthTableFlowStep : ElementRegistrationStepBase, IStepWithDefaultShapeSettings, ISyncStep, IElementLinkProvider, IStepWithDefaultHtmlEditor
    {
        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                return new FlowStepShapeSettings
                {
                    ShapeType = FlowStepShapeType.RuleSet,
                    HasImage = true,
                    ImageWidth = 24,
                    ImageHeight = 24,
                    ImageOpacity = 60,
                    Image = new ImageInfo
                    {
                        ImageId = "flow step images|rule.svg",
                        ImageType = ImageInfoType.StoredImage
                    },
                    ShapeSettings = new FlowStepCustomShapeSettings
                    {
                        BorderColor = new DesignerColor { Type = ThemeGradientType.SolidColor, ColorName = "#73C373" },
                        BackgroundColor = new DesignerColor { Type = ThemeGradientType.SolidColor, ColorName = "#EAFFE5" }
                    },
                    Width = 150,
                    Height = 122
                };
            }
        }

        public RunTruthTableFlowStep()
            : this(String.Empty)
        {
        }

        public RunTruthTableFlowStep(string ruleId)
            : base(ruleId)
        {
        }

        public RunTruthTableFlowStep(ElementRegistration ruleData)
            : base(ruleData)
        {
        }

        protected override ElementType EditorRegistrationType
        {
            get
            {
                return ElementType.TruthTable;
            }
        }

        /// <summary>
        /// Outcome shapes follow Run. In rule mode the base outcomes pass through, apart from
        /// champion/challenger handling. Otherwise there is a single "Done" outcome whose one
        /// output is a list, because Run returns "Result" as an array.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                if (RunAsRule)
                {
                    return ProcessChampionChallenger(base.OutcomeScenarios);
                }

                // Anything other than exactly one base outcome falls back to a bare "Done"
                // outcome.
                if (base.OutcomeScenarios == null || base.OutcomeScenarios.Length != 1)
                {
                    return ProcessChampionChallenger(new OutcomeScenarioData[] { new OutcomeScenarioData("Done") });
                }

                var result = ArrayUtilities.Clone(base.OutcomeScenarios);

                var firstOutcome = result[0];
                if (firstOutcome != null)
                {
                    // A single declared output is kept but flagged as a list; zero or several
                    // outputs are replaced by one object list named "Result". A null first outcome
                    // is left as it is.
                    if (firstOutcome.OutputData != null && firstOutcome.OutputData.Length == 1)
                    {
                        firstOutcome.OutputData[0].IsList = true;
                    }
                    else
                    {
                        firstOutcome.OutputData = new DataDescription[] { new DataDescription(new QuameVex(typeof(object)), "Result", true, false, false) };
                    }
                }

                return ProcessChampionChallenger(result);
            }
        }

        public virtual ElementUsageData[] GetElementUsages()
        {
            return new ElementUsageData[]
            {
                new ElementUsageData
                {
                    Role = ElementUsageRole.TruthTable,
                    ToEntityId = RegistrationId
                }
            };
        }


        [WritableValue]
        private bool runAsRule = false;
        [Properties.PropertyClassification(10, "Return Only First Result", "Advanced")]
        public bool RunAsRule
        { 
            get { return  runAsRule; }
            set
            {
                // Returning early on an unchanged value avoids change notices. OutcomeScenarios is
                // announced too, because its getter depends on this flag.
                if (runAsRule == value) return;
                runAsRule = value;
                this.OnPropertyChanged("RunAsRule");
                this.OnPropertyChanged("OutcomeScenarios");
            }
        }

        public ResultData Run(StepStartData data)
        {
            // Taken before StartRunningRule, so the AlreadyWasCapturing flag that it may add is
            // not passed to the table or rule engines.
            DataPair[] dataPairs = data.ToDataPairArray();
            using (DebugFlowContext debugFlowContext = DebugFlowContext.CreateDebugContext(data.FlowTrackingID))
            {
                this.StartRunningRule(data);
                ResultData result;
                // The finally block ends the audit capture even when an engine throws.
                try
                {
                    string runRegistrationId = this.GetRegistrationID(data);
                    if (!this.RunAsRule)
                    {
                        if (PickType != ElementRegistrationPickType.Pick)
                        {
                            // Not doing anything with this at the moment.
                            base.IsCompatibleSwitch(RegistrationId, runRegistrationId);
                        }

                        // Each engine call gets a fresh Guid string, and a null result is treated
                        // as no results.
                        var rawResults = TruthTableEngine.RunTruthTableForMultipleResults(runRegistrationId, dataPairs, Guid.NewGuid().ToString());
                        if (rawResults == null) 
                            rawResults = new DataPair[0];
                        // Nulls are dropped first. If every remaining element is an array, the
                        // elements are flattened: a DataPair[] contributes its OutputValues, and
                        // any other array contributes its items. For example, two DataPair[] of
                        // two pairs each give four values. All is true for an empty sequence, so
                        // no results end as an empty array; if any element is not an array, the
                        // list is kept as it is.
                        var result1 = rawResults.Where(dp => dp != null).ToArray();

                        // If this is NOT an array of values, then combine the results of all arrays of DataPairs into one list
                        if (result1.All(x => x is System.Array)) // only if all are collections.  If not, no need to compress this.
                        {
                            // Combine all arrays
                            var results = new List<object>();
                            foreach (var value in result1)
                            {
                                if (value == null) continue;

                                var pairs = value as DataPair[];
                                if (pairs != null)
                                    results.AddRange(pairs.Select(dp => dp.OutputValue).ToArray());
                                else
                                    results.AddRange(((System.Array)value).OfType<object>());
                            }
                            result1 = results.ToArray();
                        }

                        // Get resultdata
                        Dictionary<String, object> outputDictionary = new Dictionary<string, object>();

                        // IS_CHALLENGER records whether the id picked for this run is the
                        // challenger. Unless the behavior is A/B, the other table also runs on the
                        // same inputs, and its results, flattened the same way, go out as
                        // Result_Challenger.
                        if (PickType == ElementRegistrationPickType.ChampionChallenger)
                        {
                            outputDictionary[IS_CHALLENGER] = (runRegistrationId == ChallengerRegistrationId);
                            if (this.ChallengerBehavior != ChallengerBehavior.AB)
                            {
                                string otherTruthTableId = runRegistrationId == ChallengerRegistrationId ? RegistrationId : ChallengerRegistrationId;
                                var challengerRawResults = TruthTableEngine.RunTruthTableForMultipleResults(otherTruthTableId, dataPairs, Guid.NewGuid().ToString());
                                if (challengerRawResults == null)
                                    challengerRawResults = new DataPair[0];
                                var challengerResults = challengerRawResults.Where(dp => dp != null).ToArray();
                                // If this is NOT an array of values, then combine the results of all arrays of DataPairs into one list
                                if (challengerResults.All(x => x is System.Array)) // only if all are collections.  If not, no need to compress this.
                                {
                                    // Combine all arrays
                                    var challengerCollectedResults = new List<object>();
                                    foreach (var value in challengerResults)
                                    {
                                        if (value == null) continue;

                                        var pairs = value as DataPair[];
                                        if (pairs != null)
                                            challengerCollectedResults.AddRange(pairs.Select(dp => dp.OutputValue).ToArray());
                                        else
                                            challengerCollectedResults.AddRange(((System.Array)value).OfType<object>());
                                    }
                                    challengerResults = challengerCollectedResults.ToArray();
                                }

                                outputDictionary.Add("Result_Challenger", challengerResults);
                            }
                        }
                        outputDictionary.Add("Result", result1);
                        result = new ResultData("Done", outputDictionary);
                        return result;
                    }
                    else
                    {
                        Dictionary<String, object> outputDictionary = new Dictionary<string, object>();
                        // In rule mode, a DataPair[] result is spread into outputs by pair name,
                        // with a later pair overwriting an earlier one of the same name; any other
                        // value goes out as Result.
                        object ruleResult = RuleEngine.RunRule(runRegistrationId, dataPairs);
                        if (ruleResult is DataPair[])
                        {
                            foreach (DataPair dp in ruleResult as DataPair[])
                            {
                                outputDictionary[dp.Name] = dp.OutputValue;
                            }
                        }
                        else
                        {
                            outputDictionary.Add("Result", ruleResult);
                        }

                        if (PickType == ElementRegistrationPickType.ChampionChallenger)
                        {
                            outputDictionary[IS_CHALLENGER] = (runRegistrationId == ChallengerRegistrationId);
                            if (this.ChallengerBehavior != ChallengerBehavior.AB)
                            {
                                // Runs whichever of the two registrations was not picked. Its
                                // pairs get a _Challenger suffix to keep them apart from the
                                // chosen rule's outputs.
                                object challengerRuleResult = RuleEngine.RunRule(runRegistrationId == ChallengerRegistrationId ? RegistrationId : ChallengerRegistrationId, dataPairs);
                                if (challengerRuleResult is DataPair[])
                                {
                                    foreach (DataPair dp in challengerRuleResult as DataPair[])
                                    {
                                        outputDictionary[dp.Name + "_Challenger"] = dp.OutputValue;
                                    }
                                }
                                else
                                {
                                    outputDictionary.Add("Result_Challenger", challengerRuleResult);
                                }
                            }
                        }
                        result = new ResultData("Done", outputDictionary);
                        return result;
                    }
                }
                finally
                {
                    this.EndRunningRule(data);
                }
            }
        }

        /// <summary>
        /// Starts a capture only when none is running, using the audit id, name and folder inputs
        /// that InputData adds while capture is on. When a capture already exists, the step marks
        /// the data so that EndRunningRule leaves that outer capture open.
        /// </summary>
        private void StartRunningRule(StepStartData data)
        {
            if (!this.CaptureRuleAuditHistory)
            {
                return;
            }
            if (RuleAuditCapture.CurrentCapture == null)
            {
                RuleAuditCapture.StartCapture(data[RULE_AUDIT_ID] as string, data[RULE_AUDIT_NAME] as string, data[RULE_AUDIT_FOLDER_ID] as string , this.CaptureRulePhraseAuditHistory);
                return;
            }
            data["AlreadyWasCapturing"] = true;
        }

        /// <summary>
        /// Ends the capture only when this step started it, judged by the absence of the
        /// AlreadyWasCapturing key.
        /// </summary>
        private void EndRunningRule(StepStartData data)
        {
            if (!this.CaptureRuleAuditHistory)
            {
                return;
            }
            if (!data.ContainsKey("AlreadyWasCapturing"))
            {
                RuleAuditCapture.EndCapture();
            }
        }

        public override void AddedToFlow()
        {
            base.AddedToFlow();
            // Marks the hosting flow step to be shown as a rule each time the step is added to a
            // flow.
            this.FlowStep.ShowAsRule = true;
        }

        public string DefaultHtmlEditorClass
        {
            get
            {
                // Returns an empty class name once a table is registered. Otherwise it returns the
                // create-or-pick editor, which GetDefaultHtmlEditorData feeds with the truth table
                // element type.
                if (!string.IsNullOrWhiteSpace(RegistrationId))
                {
                    return string.Empty;
                }
                return "$DP.Designers.Flows.CreateOrPickEditor";
            }
        }

        public DataPair[] GetDefaultHtmlEditorData()
        {
            if(!string.IsNullOrWhiteSpace(RegistrationId))
            {
                return new DataPair[0];
            }
            return new DataPair[] { new DataPair("elementType", ElementType.TruthTable.ToString())};
        }

        /// <summary>
        /// These names serve both as the extra input names in InputData and as the keys
        /// StartRunningRule reads from the step data.
        /// </summary>
        public static string RULE_AUDIT_ID = "Rule Audit Id";
        public static string RULE_AUDIT_NAME = "Rule Audit Name";
        public static string RULE_AUDIT_FOLDER_ID = "Rule Audit Folder Id";

        [Properties.PropertyClassification(0, "Capture Audit History", "Audit")]
        public bool CaptureRuleAuditHistory
        {
            get
            {
                return this.captureRuleAuditHistory;
            }
            set
            {
                // InputData is announced too, because the three audit inputs appear only while
                // this is true.
                this.captureRuleAuditHistory = value;
                OnPropertyChanged("CaptureRuleAuditHistory");
                OnPropertyChanged("InputData");
            }
        }

        [Properties.PropertyClassification(0, "Capture Phrase Audit History", "Audit")]
        public bool CaptureRulePhraseAuditHistory
        {
            get
            {
                return this.captureRulePhraseAuditHistory;
            }
            set
            {
                this.captureRulePhraseAuditHistory = value;
                OnPropertyChanged("CaptureRulePhraseAuditHistory");
                OnPropertyChanged("InputData");
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // With capture on, three string inputs for the audit id, name and folder are
                // appended after the base inputs.
                if (this.CaptureRuleAuditHistory)
                {
                    var inputs = base.InputData.ToList();
                    inputs.Add(new DataDescription(typeof(string), RULE_AUDIT_ID));
                    inputs.Add(new DataDescription(typeof(string), RULE_AUDIT_NAME));
                    inputs.Add(new DataDescription(typeof(string), RULE_AUDIT_FOLDER_ID));
                    return inputs.ToArray();
                }
                else
                {
                    return base.InputData;
                }
            }
        }




        [WritableValue]
        private bool captureRuleAuditHistory = false;

        [WritableValue]
        private bool captureRulePhraseAuditHistory = false;
    }


    /// <summary>
    /// Registers the same truth table step under a second name, with a fixed default editor and
    /// empty editor data.
    /// </summary>
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Run Truth Table", "Designer Entities", "Rules")]
    public sealed class RunTruthTableFlowStepForFavorites : RunTruthTableFlowStep, IStepWithDefaultEditor
    {
        public RunTruthTableFlowStepForFavorites() { }

        public DataPair[] GetDefaultEditorData()
        {
            return new DataPair[0];
        }

        public string DefaultEditorClass
        {
            // Assembly-qualified type name of the editor opened by default.
            get { return "Silverdark.Designers.Flows.Editors.CreateTruthTableDefaultEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"; }
        }
    }
}
