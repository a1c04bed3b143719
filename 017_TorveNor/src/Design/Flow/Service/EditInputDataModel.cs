using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Object edited through a ReflectionContextProvider to change the input data a flow or rule
    /// declares; reads and writes go straight to the flow.
    /// </summary>
    public class EditInputDataModel<StepType> where StepType : AbstractFlowStep
    {
        private readonly AbstractFlow<StepType> flow;

        public EditInputDataModel(AbstractFlow<StepType> flow)
        {
            this.flow = flow;
        }

        [PropertyClassification(new string[] { "Default" }, "Input Data", 0)]
        [DataDefinitionsEditor]
        public PlaceholderData[] InputDataDefinitions
        {
            get
            {
                return this.flow.InputDataDefinitions;
            }
            set
            {
                this.flow.InputDataDefinitions = value;
            }
        }
    }
}
