/*
 * Offers one action per registered data form flow when actions are requested for a folder.
 * Registrations come from an entity cache keyed DataFormFlows and filtered on the
 * DataFormFlowBehavior type name, and template registrations are left out. Each action runs its
 * flow with a new record id and the target folder's id.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow.CoreSteps.DataForm
{
    public class DataFormActionFactory : IEntityActionFactory
    {
        private static Log log = new Log("Service Layer");

        public BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] actionTypes, IPlatformEntity target, string entityId)
        {
            if (userContext == null)
                throw new ArgumentNullException("userContext");

            // Any target that is not a Folder gets no actions.
            if (!(target is Folder))
                return new BaseActionType[0];

            List<BaseActionType> actions = new List<BaseActionType>();
            foreach (ElementRegistration entity in EntityCache<ElementRegistration>.GetCache("DataFormFlows", (er) => er.BehaviorType == typeof(DataFormFlowBehavior).FullName, new WhereCondition[] { new FieldWhereCondition("behavior_type", QueryMatchType.Equals, typeof(DataFormFlowBehavior).FullName) }).AllEntities)
            {
                if (!entity.ElementAttribute.Contains(ElementType.Template))
                {
                    // The sequential GUID is generated when the action list is built, so each
                    // listing hands out fresh ids before any flow runs.
                    actions.Add(new RunFlowWithDataAction(entity.GetFolder().EntityName, null,
                        "Add",
                        entity.ComponentRegistrationId,
                        new DataPair[] {
                            new DataPair(DataFormUtility.DATA_FORM_ENTITY_ID, SequentialGuid.NewGuid().ToString()),
                            new DataPair(DataFormUtility.DATA_FORM_FOLDER_ID, ((Folder)target).FolderID)
                        }, false) { SubCategory = "Data Forms" });
                }
            }

            return actions.ToArray();
        }
    }
}
