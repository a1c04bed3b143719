using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// Flow type for actions registered on a flow execution extension type. The flows run from the
    /// flow tracking folder of an execution and receive that folder.
    /// </summary>
    public class FlowExecutionExtensionActionsFlowBehavior : DefaultFlowBehavior
    {
        public override string Name => "Flow Data Extension Action Flow";

        public override bool IsUserSettable => false;

        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            // Appends the Folder input after any declared inputs; the folder is the one the
            // action was run from.
            return (inputData ?? new DataDescription[0])
                .Concat(new[] { new DataDescription(typeof(Folder), ExtensionHelper.FOLDER_DATA_NAME) }).ToArray();
        }
    }
}
