using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// Flow type for actions registered on a folder behavior. The flows run on a folder of that
    /// behavior and receive its id ("EntityID"), the folder as "Entity" and as "Folder".
    /// </summary>
    public class FolderBehaviorActionFlowBehavior : DefaultFlowBehavior
    {
        public override string Name => "Folder Behavior Action Flow";

        public override string FavoritesAndRecentKey => "ActionFlow";

        public override bool IsUserSettable => false;

        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            return ExtensionHelper.ProcessInputsForEntity(typeof(Folder), inputData);
        }

        public override void ProcessInputValues(Flow.Flow flow, FlowStateData data)
        {
            ExtensionHelper.ProcessInputForEntity(typeof(Folder), data);
        }
    }
}
