/*
 * Runs a stored text merge as a synchronous flow step and returns its output under one outcome.
 * Run resolves the registration ID and loads the merge. It then pairs each declared merge input
 * with the matching value from the step's incoming data and calls the TextMergeService method
 * chosen by TextType. OutcomeScenarios reads the same TextType to declare whether Result is text
 * or binary, so this one setting decides both the call that is made and the output shape shown to
 * the flow designer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [AutoRegisterStep("[Pick or Create TextMerge]", "Text Merges")]
    public abstract class RunTextMergeFlowStepBase : ElementRegistrationStepBase, ISyncStep, IDataProducer
    {
        protected RunTextMergeFlowStepBase()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Defaults to HTML, and both Run and OutcomeScenarios switch on this value.
        /// </summary>
        [WritableValue]
        private MergeTextType textType = MergeTextType.HTML;

        protected RunTextMergeFlowStepBase(string textMergeId)
            : base(textMergeId)
        {
        }

        protected RunTextMergeFlowStepBase(ServiceLayer.Services.ConfigurationStorage.ElementRegistration textMergeData)
            : base(textMergeData)
        {
        }

        [PropertyClassification(0, "Merge Text Type", "Settings")]
        public MergeTextType TextType
        {
            get { return this.textType; }
            // Each assignment raises a change notification. OutcomeScenarios depends on this
            // value, so changing it also changes the declared type of Result.
            set 
            { 
                this.textType = value;
                OnPropertyChanged("TextType");
            }
        }

        public ResultData Run(StepStartData data)
        {
            TextMergeService service = new TextMergeService();
            string textMergeId = this.GetRegistrationID(data);

            // A null return means no merge exists for the ID, and the step throws instead of
            // merging with nothing.
            AbstractTextMerge merge = TextMergeEngine.LoadTextMergeById(textMergeId, false, true);
            if (merge == null)
                throw new Exception("TextMerge is not found with Id: " + textMergeId);

            DataDescription[] textMergeInput = merge.InputData;
            // Missing inputs become null instead of errors. If the merge declares Name and Date
            // but the incoming data holds only Name, the pairs are (Name, value) and (Date, null).
            // A merge with no declared inputs yields an empty array.
            var inputData =
                (textMergeInput ?? new DataDescription[0]).Select(
                    d =>
                        new ServiceLayer.Services.ContextData.DataPair(d.Name,
                            data.Data.ContainsKey(d.Name) ? data.Data[d.Name] : null)).ToArray();

            // Any TextType outside the four cases below leaves result null, and the step still
            // reports Done.
            object result = null;
            switch (this.TextType)
            {
                case MergeTextType.HTML:
                    result = service.DoHTMLMerge(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), textMergeId, inputData);
                    break;
                case MergeTextType.Plain:
                    result = service.DoTextMerge(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), textMergeId,
                        inputData);
                    break;
                case MergeTextType.PDF:
                    result = service.DoPDFMerge(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), textMergeId,
                        inputData);

                    // Only the PDF and DOC branches reject a null result; the HTML and Plain
                    // branches pass a null result through.
                    if (result == null)
                        throw new NullReferenceException(
                            "Null result returned merging a PDF from text merge with Id: " + textMergeId);

                    break;
                case MergeTextType.DOC:
                    result = service.DoDOCMerge(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), textMergeId,
                        inputData);

                    if (result == null)
                        throw new NullReferenceException(
                            "Null result returned merging a DOC from text merge with Id: " + textMergeId);

                    break;
            }
        
            // The outcome name Done and the key Result must match the ones declared in
            // OutcomeScenarios.
            return new ResultData("Done",
                new Dictionary<string, object>() {{"Result", result}});
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                switch (this.TextType)
                {
                    case MergeTextType.Plain:
                    case MergeTextType.HTML:
                        return new OutcomeScenarioData[]
                        {
                            new OutcomeScenarioData("Done", new DataDescription(typeof (String), "Result"))
                        };

                    // Binary formats are declared as Byte with the extra flag set, while text
                    // formats are declared as String.
                    case MergeTextType.PDF:
                    case MergeTextType.DOC:
                        return new OutcomeScenarioData[]
                        {
                            new OutcomeScenarioData("Done", new DataDescription(typeof (Byte), "Result", true))
                        };

                    default:
                        throw new InvalidOperationException("Unknown merging type encountered: " + this.TextType);
                }
            }
        }

        internal override void RefreshRegistration(bool createMappings)
        {
            // The base refresh runs first. ShowAsRule is then cleared on whatever FlowStep exists
            // afterwards, and nothing happens when there is none.
            base.RefreshRegistration(createMappings);

            if (this.FlowStep != null)
                this.FlowStep.ShowAsRule = false;
        }
    }
}
