using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit
{
    /// <summary>
    /// Object edited through a ReflectionContextProvider to change the input data a matrix rule
    /// declares; reads and writes go straight to the matrix rule.
    /// </summary>
    public class EditMatrixRuleInputDataModel
    {
        private readonly MatrixRule matrixRule;

        public EditMatrixRuleInputDataModel(MatrixRule matrixRule)
        {
            this.matrixRule = matrixRule;
        }

        [PropertyClassification(new string[] { "Default" }, "Input Data", 0)]
        [DataDefinitionsEditor]
        public PlaceholderData[] InputDataDefinitions
        {
            get
            {
                return this.matrixRule.InputDataDefinitions;
            }
            set
            {
                this.matrixRule.InputDataDefinitions = value;
            }
        }
    }
}
