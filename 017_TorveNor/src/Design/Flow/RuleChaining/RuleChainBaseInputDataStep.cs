/*
 * Declares which named values a rule chain expects, and passes only those values onward. The data
 * definitions are edited as PlaceholderData and stored as DataDescription. Setting them renames
 * the step to the joined names and changes each outcome's output data. ShouldRun records every
 * required definition that has no value in the flow state under the NOT_SUPPLIED_INPUTS_NAME
 * entry, then blocks the step. Start forwards the matching pairs from the last flow state.
 */
using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.RuleChaining
{
    [Writable]
    public class RuleChainBaseInputDataStep : RuleChainBaseStep
    {
        /// <summary>
        /// Stored definitions; this is null until DataDefinitions is first assigned.
        /// </summary>
        [WritableValue]
        private DataDescription[] data;

        [PropertyClassification(0, "Data Definitions", new string[] { "Data Definitions" })]
        [DataDefinitionsEditor(EditInputsType.Additional)]
        public PlaceholderData[] DataDefinitions
        {
            get
            {
                // Null entries are skipped, and a null array gives an empty result.
                return (data ?? new DataDescription[0]).Where(dd => dd != null).Select(dd => PlaceholderData.Create(dd)).ToArray();
            }
            set
            {
                // Null entries are dropped before conversion, so the stored array never contains
                // nulls.
                this.data = (value ?? new PlaceholderData[0]).Where(dd => dd != null).Select(dd => dd.ToDataDescription()).ToArray();
                this.OnPropertyChanged(nameof(DataDefinitions));
                this.OnPropertyChanged(nameof(InputData));
                this.OnPropertyChanged(nameof(OutcomeScenarios));
                // For definitions "Age" and "Income" the step is named "Age, Income". An empty
                // list gives an empty name.
                FlowStep.Name = string.Join(", ", this.data.Select(d => d.Name));
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                OutcomeScenarioData[] baseOutcomes = base.OutcomeScenarios;
                if (baseOutcomes != null)
                {
                    // Every outcome gets the same definitions array as its output data, or an
                    // empty array when none are defined.
                    Array.ForEach(baseOutcomes, o => o.OutputData = data ?? new DataDescription[0]);
                }
                return baseOutcomes;
            }
        }

        /*
         *  Input was chosen because Compose already exist in the react ui (used as an output) 
         *  so differentiating the two requires a change
         */
        protected override FlowStepShapeType GetShapeType()
        {
            return FlowStepShapeType.DMNInputData;
        }

        protected override ImageInfo GetImageInfo()
        {
            return new ImageInfo()
            {
                ImageType = ImageInfoType.StoredImage,
                ImageId = "flow step images|input_white.svg"
            };
        }

        public override void Start(StepStartData data)
        {
            AbstractFlowTrackingData trackingData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
            DataPair[] inputs = trackingData.LastFlowStateData?.ToDataPairs();
            // Keeps only the pairs whose name matches a definition. With no flow state, or no
            // definitions, an empty array is passed on. Completion follows all of the step's
            // OutcomePaths.
            CompleteStep(data, trackingData, inputs?.Where(d => this.data?.FirstOrDefault(dd => dd.Name == d.Name) != null).ToArray() ?? new DataPair[0], this.OutcomePaths);
        }

        public override bool ShouldRun(AbstractFlowTrackingData trackingData)
        {
            if (!base.ShouldRun(trackingData))
            {
                return false;
            }
            bool addedPlaceholders = false;
            foreach (var item in DataDefinitions ?? new PlaceholderData[] { })
            {
                //Add PlaceholderData if 
                // 1. The placeholder is required and
                // 2. The input data is either missing or null
                if (!item.CanBeNull && trackingData.LastFlowStateData[item.DataName] == null)
                {
                    // Any value under this key that is not a DataDescription[] is treated as an
                    // empty list.
                    var existingPlaceholderData = (trackingData.LastFlowStateData[RunRuleChain.NOT_SUPPLIED_INPUTS_NAME] as DataDescription[] ?? new DataDescription[0]);
                    //Add if missing (don't add if placeholder with same name was already added)
                    if (existingPlaceholderData.FirstOrDefault(ddd => ddd.Name == item.DataName) == null)
                    {
                        existingPlaceholderData = existingPlaceholderData.Concat(new DataDescription[] {
                            item.ToDataDescription()
                        }).ToArray();
                    }
                    //Replace old NOT_SUPPLIED_INPUTS_NAME with new updated one
                    trackingData.LastFlowStateData[RunRuleChain.NOT_SUPPLIED_INPUTS_NAME] = existingPlaceholderData;
                    addedPlaceholders = addedPlaceholders || true;
                }
            }
            // Returns false as soon as any required input was missing, so the step does not run.
            return !addedPlaceholders;
        }
    }
}
