/*
 * Passes a single Value input unchanged through to the Property output of its only outcome, Change
 * Value. The declared type of both comes from DataType, which falls back to object when AnyType is
 * set or no type is chosen, so the input and output descriptions always agree. GetOutputMapping
 * turns that output into a ChangeValueOutputMapping bound to the given scenario and data name, and
 * the info methods file both data and scenarios under a Values category.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.OutputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [Writable]
	[AutoRegisterStep("Set Value", "Value", typeof(object), false, new []{"Data"})]
    [ShapeImageAndColorProvider(null, "flow step images|rule.svg")]
    [ValidationRules]
	[CategoryClassification(-1000, "Advanced")]
    [CategoryInDialog(new string[] { "Advanced" }, Collapsed = true, InDialog = false)]
    public class SetObjectDataStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDefaultOutputMappingStep
    {
        // Defaults to true through its field, so a new step accepts any object; both setters
        // announce InputData and OutcomeScenarios because each is built from DataType.
        [PropertyClassification(new string[] { "Advanced" }, 0)]
        public bool AnyType
        {
            get { return anyType; }
            set
            {
                anyType = value;
                OnPropertyChanged(nameof(AnyType));
                OnPropertyChanged(nameof(OutcomeScenarios));
                OnPropertyChanged(nameof(InputData));
            }
        }

        [PropertyClassification(new string[] { "Advanced" }, 1)]
        [BooleanPropertyHidden("AnyType")]
        public DecisionsType DataType
        {
            get
            {
                // A stored type is ignored while AnyType is true but is kept, so clearing AnyType
                // brings it back.
                if (anyType || dataType == null)
                {
                    return new QuameVex(typeof(object));
                }

                return dataType;
            }
            set
            {
                dataType = value;
                OnPropertyChanged(nameof(DataType));
                OnPropertyChanged(nameof(OutcomeScenarios));
                OnPropertyChanged(nameof(InputData));
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]{
                    new DataDescription(DataType, "Value")
                };
            }
        }

        // Copies the input object without conversion; the outcome name and the output key must
        // match those declared in OutcomeScenarios.
        public ResultData Run(StepStartData data)
        {
            return new ResultData("Change Value", new KeyValuePair<string, object>[]{
                new KeyValuePair<string, object>("Property", data.Data["Value"])
            });
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]{
                    new OutcomeScenarioData("Change Value", new DataDescription(DataType, "Property")
                    {
                        Categories = new string[] { "Text" }
                    })
                };
            }
        }

        public IOutputMapping GetOutputMapping(OutcomeScenarioData scenario, DataDescription data)
        {
            // DataPath is left null, and the mapping is tied to whichever scenario and data it is
            // given.
            return new ChangeValueOutputMapping()
            {
                OutputScenarioName = scenario.ExitPointName,
                OutputDataName = data.Name,
                DataPath = null
            };
        }

        public DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            DataDescriptionInformation info = new DataDescriptionInformation(new string[] { "Values" }, 0);
            return info;
        }

        public OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data)
        {
            OutcomeScenarioInformation info = new OutcomeScenarioInformation(new string[] { "Values" }, 0);
            return info;
        }

        // Persisted settings; anyType starts true, so DataType reports object until a type is
        // picked and AnyType is cleared.
        [WritableValue]
        private bool anyType = true;

        [WritableValue]
        private DecisionsType dataType;
    }
}
