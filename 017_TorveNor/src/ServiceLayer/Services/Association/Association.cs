/*
 * Persists a link between two entities: both endpoints' ids and type names, free-text notes, a
 * display name for the target and a lazily fetched AssociationType. Before saving, the type's
 * names and role are copied into plain fields. The target's name and the record's own name are
 * filled in when empty, and a record whose source is a Folder is placed in that folder. Export
 * streams store only the type's id: Read keeps it, and ReadComplete fetches the type afterwards.
 * GetActions offers delete, view and optional navigation, and can borrow actions from the target
 * entity, retargeted at it.
 */
using System.Collections.Generic;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design;
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Services.Association
{
    [ORMEntity]
    [DataContract]
    [Exportable]
    [Writable]
    public class Association : AbstractFolderEntity, IReadComplete, IExportable
    {
        [WritableValue]
        [ORMPrimaryKeyField("association_id")]
        string associationID;

        /// <summary>
        /// Mapped through KeyFieldConverter, like associationtoID, unlike the plain type-name
        /// fields.
        /// </summary>
        [WritableValue]
        [ORMField("association_from_id", typeof(KeyFieldConverter))]
        string associationfromID;

        [WritableValue]
        [ORMField()]
        string associationfromtype;

        [WritableValue]
        [ORMField()]
        string associationfromExtensionType;

        [WritableValue]
        [ORMField("association_to_id", typeof(KeyFieldConverter))]
        string associationtoID;

        [WritableValue]
        [ORMField()]
        string associationtotype;

        [WritableValue]
        [ORMField()]
        string associationtoExtensionType;

        [WritableValue]
        [ORMField()]
        string notes;

        [WritableValue]
        [ORMField()]
        string relationshipto;

        /// <summary>
        /// Stored copy of the AssociationType role; the TypeRoleName getter only consults the type
        /// when this is empty.
        /// </summary>
        [WritableValue]
        [ORMField()]
        string typeRoleName;

        /// <summary>
        /// Not mapped by the ORM; Read fills it from the export stream and ReadComplete uses it to
        /// fetch the type.
        /// </summary>
        string typeOfAssociationId;
        /// <summary>
        /// Relationship to AssociationType keyed by the association_type_id column, loaded on first
        /// access through TypeofAssociation.
        /// </summary>
        ORMRelationship<AssociationType> typeofAssociation = new ORMRelationship<AssociationType>("association_type_id", ORMRelationshipType.KeyContained, false);

        public Association()
        {
        }

        [ExcludeInDescription]
        [DataMember]
        public string AssociationFromType
        {
            get
            {
                return associationfromtype;
            }
            set
            {
                associationfromtype = value;
            }
        }

        [ExcludeInDescription]
        [DataMember]
        public string AssociationFromExtensionType
        {
            get
            {
                return associationfromExtensionType;
            }
            set
            {
                associationfromExtensionType = value;
            }
        }

        [ExcludeInDescription]
        [DataMember]
        public string AssociationToID
        {
            get
            {
                return associationtoID;
            }
            set
            {
                associationtoID = value;
            }
        }

        [ExcludeInDescription]
        [DataMember]
        public string AssociationToType
        {
            get
            {
                return associationtotype;
            }
            set
            {
                associationtotype = value;
            }
        }

        [ExcludeInDescription]
        [DataMember]
        public string AssociationToExtensionType
        {
            get
            {
                return associationtoExtensionType;
            }
            set
            {
                associationtoExtensionType = value;
            }
        }

        [ExcludeInDescription]
        [DataMember]
        public string AssociationFromID
        {
            get
            {
                return associationfromID;
            }
            set
            {
                associationfromID = value;
            }
        }

        [ExcludeInDescription]
        [DataMember]
        public string AssociationID
        {
            get
            {
                return associationID;
            }
            set
            {
                associationID = value;
            }
        }

        [ExcludeInDescription]
        [DataMember]
        public AssociationType TypeofAssociation
        {
            // Fetches only when the relationship has not been fetched yet; later reads return the
            // held Value.
            get
            {
                if (!typeofAssociation.WasFetched())
                {
                    typeofAssociation.Fetch();
                }
                return typeofAssociation.Value;
            }
            // Setting a non-null type also overwrites TypeRoleName; setting null leaves the stored
            // role name as it was.
            set
            {
                typeofAssociation.Value = value;
                if (typeofAssociation.Value != null)
                {
                    TypeRoleName = typeofAssociation.Value.RoleName;
                }
            }
        }

        [DataMember]
        public string TypeRoleName
        {
            // Falls back to the type's role and stores it in the field. For example, an empty
            // typeRoleName with a type whose RoleName is "Owner" returns "Owner" and keeps it.
            get
            {
                if (string.IsNullOrEmpty(typeRoleName) && TypeofAssociation != null)
                {
                    typeRoleName = TypeofAssociation.RoleName;
                }
                return typeRoleName;
            }
            set
            {
                typeRoleName = value;
            }
        }

        [DataMember]
        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                notes = value;
            }
        }

        [DataMember]
        public string RelationshipTo
        {
            get
            {
                return relationshipto;
            }
            set
            {
                relationshipto = value;
            }
        }

        /// <summary>
        /// Order matters: RelationshipTo must be filled before the default EntityName is built from
        /// it. base.BeforeSave runs last, after all these fields are set.
        /// </summary>
        public override void BeforeSave()
        {
            if (TypeofAssociation != null)
            {
                AssociationFromType = TypeofAssociation.FromTypeName;
                AssociationFromExtensionType = TypeofAssociation.FromExtensionTypeName;

                AssociationToType = TypeofAssociation.ToTypeName;
                AssociationToExtensionType = TypeofAssociation.ToExtensionTypeName;

                TypeRoleName = TypeofAssociation.RoleName;
            }

            // Looks up the target's header only when no display name was set; an unknown id or a
            // null header leaves RelationshipTo empty.
            if (string.IsNullOrEmpty(RelationshipTo) && !string.IsNullOrEmpty(AssociationToID))
            {
                ORM<EntityHeaderData> fetcher = new ORM<EntityHeaderData>();
                if (fetcher.Exists(AssociationToID, false, false))
                {
                    EntityHeaderData headerData = fetcher.Fetch(AssociationToID, false, false);
                    if (headerData != null)
                    {
                        RelationshipTo = headerData.EntityName;
                    }
                }
            }

            // Example: RelationshipTo "Pump 7" gives "Pump 7 Association"; an empty RelationshipTo
            // gives " Association".
            if (string.IsNullOrEmpty(EntityName))
            {
                EntityName = string.Format("{0} Association", RelationshipTo);
            }

            // Only records whose source type is Folder get a default folder, namely the source
            // folder itself; other records keep an empty EntityFolderID.
            if (string.IsNullOrEmpty(EntityFolderID))
            {
                // this relationship was created from the folder page in the admin
                // all associations must be stored in a folder in order to be usable in the admin
                if (AssociationFromType == typeof(TorveNor.ServiceLayer.Services.Folder.Folder).FullName)
                {
                    EntityFolderID = AssociationFromID;
                }
            }
            base.BeforeSave();
        }

        /// <summary>
        /// Example: a count of 3 gives the title "View 3 Associations"; the flow receives the
        /// source entity id as the EntityID data pair.
        /// </summary>
        internal static BaseActionType ViewAssociationAction(AbstractUserContext userContext, string fromEntityID, int associationCount)
        {
            return new RunFlowWithDataAction(string.Format("View {0} Associations", associationCount), "View Association", "Associations", "263b27cf-a27d-11e9-ac4c-0215f161d187", new DataPair[] {
                new DataPair("EntityID", fromEntityID)
            }, false)
            {
                MobileSupportedAction = true,
                Order = 2
            };
        }

        /// <summary>
        /// The delegate ignores the entityId it is given and deletes by this record's
        /// AssociationID, so the action acts only on the record it was built from; the refresh is
        /// limited to that record.
        /// </summary>
        internal BaseActionType DeleteAssociationAction(AbstractUserContext userContext)
        {
            return new YesNoAction("Delete " + EntityName, "Delete Association", "Associations", delegate (AbstractUserContext context, string entityId)
            {
                AssociationService.Instance.DeleteAssociationById(context, AssociationID);
            }, "Confirmation", "Are you sure you want to delete association?")
            {
                RefreshScope = ActionRefreshScope.Self
            };
        }

        /// <summary>
        /// Delete and view are always added first. Navigation is added only when the type's target
        /// is a Folder, and borrowed actions only when the type's ExposeActions is set.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> retval = new List<BaseActionType>();

            // default actions
            retval.Add(new ConfirmAction("Delete Association", "Allow you to delete association", AssociationService.Instance.DeleteAssociationById, "Delete Association", string.Format("Are you sure you want to delete {0}", EntityName), "Yes", "No")
            {
                RefreshScope = ActionRefreshScope.OwningFolder
            });

            retval.Add(new EntityBrowseAction("View Association", "Allow you to view association's details", AssociationActionsFactory.GetResultData(this)));

            if (TypeofAssociation != null && TypeofAssociation.ToTypeName == typeof(TorveNor.ServiceLayer.Services.Folder.Folder).FullName)
            {
                retval.Add(new NavigateToFolderAction(string.Format("Open {0}", RelationshipTo), "Go to associated entity", string.Empty, AssociationToID));
            }

            // Expose actions from Association To, only if the association type allows it.
            if (TypeofAssociation != null && TypeofAssociation.ExposeActions)
            {
                // Asks FolderService for the target entity's actions using the stored type name
                // and id, passing the requested action types through.
                BaseActionType[] associationToActions = FolderService.Instance.GetActionsForAnyEntity(userContext, types, AssociationToType, AssociationToID);

                // Filter some actions.
                foreach (BaseActionType a in associationToActions)
                {
                    // Drops the target's DeleteEntityAction instances and every action in the
                    // Manage category.
                    if (a is DeleteEntityAction || a.Category == "Manage")
                        continue;

                    // Each kept action is retargeted so invoking it works on the target entity,
                    // not on this association.
                    a.InvokeEntityId = AssociationToID;
                    a.InvokeEntityType = AssociationToType;
                    retval.Add(a);
                }
            }

            return retval.ToArray();
        }

        /// <summary>
        /// Runs after base.AfterSave and empties AssociationService.associationsForEntity after
        /// every save, whatever changed.
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();

            AssociationService.associationsForEntity.RemoveAll();
        }

        #region IReadComplete Members

        /// <summary>
        /// Resolves the type from the id kept by Read, going through the setter so TypeRoleName is
        /// refreshed too. Skipped when a type is already known or no id was read.
        /// </summary>
        public void ReadComplete()
        {
            if (TypeofAssociation == null && !string.IsNullOrEmpty(typeOfAssociationId))
            {
                TypeofAssociation = new ORM<AssociationType>().Fetch(typeOfAssociationId, false, false);
            }
        }

        #endregion

        #region IAbstractEntities
        /// <summary>
        /// Writes the type's AssociationTypeID under associationtype__id, the key Read looks for.
        /// Without a type nothing is written, and the record reads back with no type id.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            if (TypeofAssociation != null)
            {
                stream.Add("associationtype__id", TypeofAssociation.AssociationTypeID);
            }
        }

        /// <summary>
        /// Stores only the id here; the fetch happens later in ReadComplete.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            if (stream.ContainsValue("associationtype__id"))
            {
                typeOfAssociationId = stream.GetValue<string>("associationtype__id");
            }
        }

        /// <summary>
        /// Provides an array of all entity references that must be exported with this entity.
        /// </summary>
        /// <returns>The Entity References</returns>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // Returns the association type so it is exported with the record; the entities
            // argument is not consulted, and with no type the array is empty.
            if (TypeofAssociation != null)
            {
                return new IORMEntity[] { TypeofAssociation };
            }
            return new IORMEntity[0];
        }
        #endregion
    }
}
