/*
 * Builds the association actions shown for an entity and performs the save behind each "Add
 * association" action. GetActions looks up the association types that start from the target's type
 * and extension type, and offers one select-entity action per named role, wired to
 * SaveAssociation. When any such type exists, it also adds a view action and a delete action for
 * each existing association. SaveAssociation resolves both entities through the folder service,
 * finds the type linking them, rejects a duplicate, then stores the association and, when the type
 * has a related type, a reverse one. GetResultData turns one association into a one-row report.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Association;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Association
{
    public class AssociationActionsFactory
        : IEntityActionFactory
    {
        /// <summary>
        /// Shared by all instances under the "Actions" category; SaveAssociation writes its debug
        /// and warning messages here.
        /// </summary>
        private static Log log = new Log("Actions");
        /// <summary>
        /// Produces a single-row, two-column report whose DataPair keys match the column names, so
        /// the row's values line up with Columns.
        /// </summary>
        public static ResultData GetResultData(TorveNor.ServiceLayer.Services.Association.Association association)
        {
            ResultData resultData = new ResultData();
            ReportRow reportRow = new ReportRow();

            reportRow.Data = new DataPair[]
            {
                new DataPair("Relationship To", association.RelationshipTo),
                (association.TypeofAssociation != null) ? new DataPair("Role Name", association.TypeofAssociation.RoleName) : new DataPair("Role Name", "(type not found)"),
            };
            // The row's action points at the "to" end of the association, so acting on the row
            // opens the associated entity rather than the source.
            reportRow.EntityActions = new EntityReportAction[]
            {
                new EntityReportAction()
                {
                    EntityID = association.AssociationToID,
                    EntityTypeName = association.AssociationToType
                }
            };

            // Both columns read from the "entity_association" field source with the same settings
            // and ascending sort; only their names differ.
            ReportColumnInfo cellColumn1 = new ReportColumnInfo(new ReportColumn("Relationship To", new ReportFieldData("entity_association", "Relationship To", "Relationship To", typeof(string)), 10, SortOrder.Ascending));
            ReportColumnInfo cellColumn2 = new ReportColumnInfo(new ReportColumn("Role Name", new ReportFieldData("entity_association", "Role Name", "Role Name", typeof(string)), 10, SortOrder.Ascending));
            resultData.Columns = new ReportColumnInfo[] { cellColumn1, cellColumn2 };
            resultData.Rows = new ReportRow[] { reportRow };

            return resultData;
        }

        /// <summary>
        /// Returns an empty array when the target is not an AbstractEntity or has no primary key
        /// value; otherwise it returns add actions first, then view and delete actions.
        /// </summary>
        public BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] actionTypes, IPlatformEntity target, string entityId1)
        {
            List<BaseActionType> androidActionTypes = new List<BaseActionType>();
            AbstractEntity entity = target as AbstractEntity;

            if (entity == null)
                return new BaseActionType[0];

            string entityId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, false);

            if (string.IsNullOrEmpty(entityId))
                return new BaseActionType[0];

            // Fetched lazily, so the system user context is requested only once, on the first
            // association type, and not at all when there are none.
            SessionUserContext systemUserContext = null;


            // A null result becomes an empty array, so the loop and the Length check below need no
            // null guards; the extension type name is null when the entity has none.
            AssociationType[] entityAssociationTypes = AssociationService.Instance.GetAssociationTypesFrom(userContext, entity.GetType().FullName, entity.GetExtensionType()?.FullName) ?? new AssociationType[0];

            foreach (AssociationType associationType in entityAssociationTypes)
            {
                if (systemUserContext == null)
                    systemUserContext = (SessionUserContext)SessionService.GetInstance().GetSystemUserContext();

                // A type with a blank role name gets no add action, but it still counts toward the
                // Length check that enables the view and delete actions.
                if (string.IsNullOrWhiteSpace(associationType.RoleName))
                    continue;

                // The chosen entity's id reaches SaveAssociation as selectedEntityId, and only
                // types listed in ToTypes are selectable; Self refresh scope reloads only this
                // entity after the add.
                androidActionTypes.Add(new SelectEntityAction(associationType.GetActionName(), $"Add {associationType.RoleName} association", "Add", associationType.ToTypes, null, new InvokeServiceParamMethod<string>(SaveAssociation))
                {
                    ActionAddsType = typeof(TorveNor.ServiceLayer.Services.Association.Association),
                    RefreshScope = ActionRefreshScope.Self,
                    SubCategory = "Associations"
                });
            }

            if (entityAssociationTypes.Length > 0)
            {
                // Existing associations are matched on the entity's id and plain type name only,
                // unlike the type lookup above, which also uses the extension type.
                TorveNor.ServiceLayer.Services.Association.Association[] entityAssociations = AssociationService.Instance.GetAssociationsFromEntityAndTypeName(userContext, entityId, target.GetType().FullName);
                if (entityAssociations.Length > 0)
                {
                    // For example, three existing associations yield one view action carrying the
                    // count 3, followed by three delete actions.
                    androidActionTypes.Add(TorveNor.ServiceLayer.Services.Association.Association.ViewAssociationAction(userContext, entityId, entityAssociations.Length));
                    foreach (TorveNor.ServiceLayer.Services.Association.Association entityAssociation in entityAssociations)
                    {
                        androidActionTypes.Add(entityAssociation.DeleteAssociationAction(userContext));
                    }
                }
            }
            return androidActionTypes.ToArray();
        }

        /// <summary>
        /// entityId is the entity the action was raised on and becomes the "from" end;
        /// selectedEntityId is the picked entity and becomes the "to" end.
        /// </summary>
        public void SaveAssociation(AbstractUserContext userContext, string entityId, string selectedEntityId)
        {
            log.Debug("Adding an association to {0}", selectedEntityId);
            EntityHeaderData entityData = FolderService.Instance.GetEntityByID(userContext, entityId);
            EntityHeaderData selectedEntityData = FolderService.Instance.GetEntityByID(userContext, selectedEntityId);

            // The type is chosen from both entities' type and extension type names; if no type
            // links them, a LoggedException stops the save before anything is stored.
            AssociationType associationType = AssociationService.Instance.GetAssociationType(userContext, entityData.TypeName, entityData.ExtensionTypeName, selectedEntityData.TypeName, selectedEntityData.ExtensionTypeName);

            if (associationType == null)
            {
                throw new LoggedException($"The association type was not found between '{entityId}' and '{selectedEntityId}'");
            }

            TorveNor.ServiceLayer.Services.Association.Association association = new TorveNor.ServiceLayer.Services.Association.Association
            {
                AssociationFromID = entityId,
                AssociationFromType = entityData.TypeName,
                AssociationFromExtensionType = entityData.ExtensionTypeName,
                AssociationToID = selectedEntityId,
                AssociationToType = selectedEntityData.TypeName,
                AssociationToExtensionType = selectedEntityData.ExtensionTypeName,
                RelationshipTo = selectedEntityData.EntityName,
                TypeofAssociation = associationType
            };

            // The duplicate check covers only the forward direction (from, to, type id), so it
            // runs before either record is written.
            if (AssociationService.Instance.GetAssociation(userContext, association.AssociationFromID, association.AssociationToID, association.TypeofAssociation.AssociationTypeID) != null)
            {
                log.Warn("Association from '{0}' to '{1}' of type '{2}' exists already", association.AssociationFromID, association.AssociationToID, association.TypeofAssociation.RoleName);
                throw new BusinessRuleException($"Entity already associated with '{association.RelationshipTo}'");
            }

            // add the one way association for the related type
            if (associationType.RelatedAssociationType != null)
            {
                // Mirrors the forward record with the ends swapped; it uses the related type, and
                // the source entity's name becomes its RelationshipTo.
                TorveNor.ServiceLayer.Services.Association.Association relatedAssociation = new TorveNor.ServiceLayer.Services.Association.Association()
                {
                    AssociationFromID = selectedEntityId,
                    AssociationFromType = selectedEntityData.TypeName,
                    AssociationFromExtensionType = selectedEntityData.ExtensionTypeName,
                    AssociationToID = entityId,
                    AssociationToType = entityData.TypeName,
                    AssociationToExtensionType = entityData.ExtensionTypeName,
                    RelationshipTo = entityData.EntityName,
                    TypeofAssociation = associationType.RelatedAssociationType
                };
                // The reverse record is added before the forward one.
                AssociationService.Instance.AddAssociation(userContext, relatedAssociation);
            }

            AssociationService.Instance.AddAssociation(userContext, association);
        }

    }
}
