using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// Base behavior for flows run as actions on an entity. The entity type is the one the flow's
    /// entity actions folder is for; the flow receives the entity's id ("EntityID") and the entity
    /// ("Entity").
    /// </summary>
    public class BaseEntityActionFlowBehavior : DefaultFlowBehavior
    {
        public override string FavoritesAndRecentKey => "ActionFlow";

        public override bool IsUserSettable => false;

        public override DataDescription[] ProcessInputDeclaration(Flow.Flow flow, DataDescription[] inputData)
        {
            Type entityType = GetEntityType(flow);
            if (entityType == null)
            {
                return inputData;
            }
            return ExtensionHelper.ProcessInputsForEntity(entityType, inputData);
        }

        public override void ProcessInputValues(Flow.Flow flow, FlowStateData data)
        {
            Type entityType = GetEntityType(flow);
            if (entityType == null)
            {
                return;
            }
            ExtensionHelper.ProcessInputForEntity(entityType, data);
        }

        /// <summary>
        /// The type named by the entity actions folder the flow is in; null when the flow is in no
        /// such folder.
        /// </summary>
        protected virtual Type GetEntityType(Flow.Flow flow)
        {
            if (flow == null || string.IsNullOrEmpty(flow.FolderId))
            {
                return null;
            }
            Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), flow.FolderId);
            EntityActionsFolderExtention extension = folder?.GetExtensionData<EntityActionsFolderExtention>();
            if (extension == null || string.IsNullOrEmpty(extension.TypeName))
            {
                return null;
            }
            return TypeUtilities.FindTypeByFullName(extension.TypeName, true);
        }
    }
}
