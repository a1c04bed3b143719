/*
 * Declares the flow step that runs a CellsMerge element. All merge behaviour, including the choice
 * of output format and Run itself, comes from RunTextMergeFlowStepBase; the only thing set here is
 * the registration element type reported to the editor.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Text;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Handlers;

namespace TorveNor.Design.Flow.CoreSteps
{
    public class RunCellsMergeFlowStep : RunTextMergeFlowStepBase 
    {
        public RunCellsMergeFlowStep()
            : this(string.Empty)
        {
        }

        protected RunCellsMergeFlowStep(string cellsMergeId)
            : base(cellsMergeId)
        {
        }

        public RunCellsMergeFlowStep(ServiceLayer.Services.ConfigurationStorage.ElementRegistration elementRegistration)
            : base(elementRegistration)
        {
        }

        /// <summary>
        /// Tells the editor which kind of element registration this step binds to.
        /// CellsMergeStepFactory builds this step only for registrations that carry this same type.
        /// </summary>
        protected override ElementType EditorRegistrationType
        {
            get { return ElementType.CellsMerge; }
        }
    }
}
