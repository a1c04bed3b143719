/*
 * Runs a text merge as a synchronous flow step and returns the merged output under the key Result
 * on the Done path. Run loads the merge by the resolved registration id, builds the inputs from
 * the merge's declared input names, and picks the HTML, plain, PDF or DOC merge call according to
 * TextType. OutcomeScenarios declares a matching Result type from the same setting, so TextType
 * drives both what Run produces and what the step declares. RefreshRegistration keeps the step
 * from being treated as a rule.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Text;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// This step will run a text merge. Users may select a text merge to be run when this step is used
    /// In addition users may specify a "pick type" which will determine when
    /// the actual registration is chosen. 
    /// This step by default represents itself within a flow as being a string
    /// </summary>
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    [AutoRegisterStep("[Pick or Create TextMerge]", "Data", "Text", "Text Merges")]
    public class RunTextMergeFlowStep : ElementRegistrationStepBase, ISyncStep, IElementLinkProvider
    {
        public RunTextMergeFlowStep() : this(string.Empty)
        {
        }
        
        /// <summary>
        /// Starts as HTML for new steps; Run and OutcomeScenarios both branch on it.
        /// </summary>
        [WritableValue]
        private MergeTextType textType = MergeTextType.HTML;

        public RunTextMergeFlowStep(string textMergeId) : base(textMergeId)
        {
        }

        public RunTextMergeFlowStep(ElementRegistration textMergeData)
            : base(textMergeData)
        {
        }

        [PropertyHidden]
        public override ChallengerBehavior ChallengerBehavior { get; set; }

        #region IElementLinkProvider Members

        public ElementUsageData[] GetElementUsages()
        {
            return new[] { new ElementUsageData() { Role = ElementUsageRole.TextMerge, ToEntityId = this.RegistrationId } };
        }

        #endregion

        #region registration behavior properties

        protected override ElementType EditorRegistrationType
        {
            get { return ElementType.TextMerge; }
        }

        [PropertyClassification(0, "Merge Text Type", new[] { "Settings" })]
        public MergeTextType TextType
        {
            get { return this.textType; }
            // Raising the change matters because the declared Result type in OutcomeScenarios
            // switches with this value.
            set { this.textType = value; OnPropertyChanged("TextType"); }
        }

        #endregion

        #region FlowStepBase members

        public ResultData Run(StepStartData data)
        {
            // A new service instance is created for each run.
            TextMergeService svc = new TextMergeService();
            string registrationID = GetRegistrationID(data);

            // An id that matches no text merge raises a logged error instead of running the merge
            // with nothing loaded.
            AbstractTextMerge textMerge = TextMergeEngine.LoadTextMergeById(registrationID, false, true);
            if (textMerge == null)
            {
                throw new LoggedException("TextMerge is not found with Id: " + registrationID);
            }

            // Inputs follow the merge's declared inputs, not the start data. Each declared name
            // takes its value from data.Data, or null when that key is absent, and any extra
            // start-data keys are dropped. For example, declared Name and Date with only Name
            // supplied give Name=value and Date=null; a merge with no declared inputs yields an
            // empty array.
            DataPair[] inputs = (textMerge.InputData??new DataDescription[0]).Select(d =>
                    new DataPair(d.Name, !data.Data.ContainsKey(d.Name) ? null : data.Data[d.Name])
                ).ToArray();
            object result = null;
            // HTML and plain results are not checked for null, while PDF and DOC throw on a null
            // result. A TextType outside these four cases leaves result null.
            switch (this.TextType)
            {
                case MergeTextType.HTML:
                    result = svc.DoHTMLMerge(UserContextHolder.GetCurrent(), registrationID, inputs);
                    break;
                case MergeTextType.Plain:
                    result = svc.DoTextMerge(UserContextHolder.GetCurrent(), registrationID, inputs);
                    break;
                case MergeTextType.PDF:
                    result = svc.DoPDFMerge(UserContextHolder.GetCurrent(), registrationID, inputs);
                    if (result == null)
                    {
                        throw new NullReferenceException("Null result returned merging a PDF from text merge with Id: " + registrationID);
                    }

                    break;
                case MergeTextType.DOC:
                    result = svc.DoDOCMerge(UserContextHolder.GetCurrent(), registrationID, inputs);
                    if (result == null)
                    {
                        throw new NullReferenceException("Null result returned merging a DOC from text merge with Id: " + registrationID);
                    }

                    break;
            }

            // Always uses the Done path with the merge output under Result, matching the single
            // scenario that OutcomeScenarios declares.
            ResultData resultData = new ResultData("Done", new Dictionary<string, object>(
                new KeyValuePair<string, object>[]
                {
                    new KeyValuePair<string, object>("Result", result)
                }));

            return resultData;
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // HTML and plain declare a string Result, and PDF and DOC declare a byte-typed
                // Result with the first flag set. Any other TextType throws here, whereas Run
                // would return a null Result for it.
                switch (this.TextType)
                {
                    case MergeTextType.HTML:
                    case MergeTextType.Plain:
                        return new[] {new OutcomeScenarioData(
                                        "Done",
                                        new[]
                                        {
                                            new DataDescription((QuameVex)typeof(string), "Result", false, false, false)
                                        }
                                        )};
                    case MergeTextType.PDF:
                    case MergeTextType.DOC:
                        return new[] {new OutcomeScenarioData(
                                        "Done",
                                        new[]
                                        {
                                            new DataDescription((QuameVex)typeof(byte), "Result", true, false, false)
                                        }
                                        )};
                    default:
                        throw new InvalidOperationException("Unknown merging type encountered: " + this.TextType.ToString());
                }
            }
        }
        #endregion

        #region RegistrationUpdateInfo Helper

        /// <summary>
        /// Runs the base refresh first and then clears ShowAsRule, so the step is not treated as a
        /// rule after a refresh; when FlowStep is null, nothing is changed.
        /// </summary>
        internal override void RefreshRegistration(bool createMappings)
        {
            base.RefreshRegistration(createMappings);

            // don't need to show text merge in flow as a rule
            if (base.FlowStep != null)
                base.FlowStep.ShowAsRule = false;
        }
        #endregion

    }
}
