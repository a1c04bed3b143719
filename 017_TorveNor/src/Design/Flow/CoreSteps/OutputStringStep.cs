/*
 * Defines a step that declares one string input named String and copies it unchanged into its Done
 * result under the same name. By default, that input is mapped to a constant.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    [Writable]
    [ShapeImageAndColorProvider(null, "flow step images|output_string.svg")]
    [AutoRegisterStep("Output String", "Flow Management", "Debugging")]
    [ValidationRules]
    public class OutputStringStep : ISyncStep, IDataConsumer, IDefaultInputMappingStep
    {
        #region IDataConsumer Members

        [PropertyClassification("Input String")]
        public DataDescription[] InputData
        {
            get
            {
                var type = new QuameVex(typeof(string));
                return (new DataDescription[] { new DataDescription(type, "String") });
            }
        }
        #endregion

        #region Execution & Properties
        public ResultData Run(StepStartData data)
        {
            ResultData result = new ResultData("Done");
            // The value is copied by the String key, the name InputData declares, without any type
            // check.
            result["String"] = data.Data["String"];
            return result;
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done", this.InputData)
                };
            }
        }

        public IInputMapping[] DefaultInputs
        {
            get
            {
                // Each declared input gets a ConstantInputMapping with its name; with the single
                // String input this yields one mapping.
                return InputData.Select(item => new ConstantInputMapping { InputDataName = item.Name }).Cast<IInputMapping>().ToArray();
            }
        }
        #endregion
    }
}
