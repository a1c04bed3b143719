/*
 * Builds an edit action that lets a user pick an entity and link it to one fixed folder under a
 * given role name. The constructor checks its arguments and wraps them in a private
 * NewFolderEntityAssociation. That object is the edited object and also supplies the entity type
 * for the picker. The constructor then registers SaveCallback as the action's save step. While
 * editing, NewFolderEntityAssociation reports a fatal issue when no entity is picked, or when the
 * association table already has a row with the same role, folder and entity. SaveCallback loads
 * the folder, requires it to carry extension data and hands the link to AssociationService.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Association
{
    /// <summary>
    /// Action that allow to link folder with entity (should be folder also)
    /// </summary>
    [DataContract]
    public class AddFolderEntityAssociation : EditObjectAction
    {
        /// <summary>
        /// Role under which the picked entity is linked; the constructor rejects null and empty
        /// values.
        /// </summary>
        public string RoleName { get; private set; }
        /// <summary>
        /// May be null or empty; it is only stored here, and SaveCallback passes the nested
        /// object's own copy to AssociationService.
        /// </summary>
        public string InverseRoleName { get; private set; }
        /// <summary>
        /// Never null after construction; GetEntityTypeInfo on the nested object returns this same
        /// instance.
        /// </summary>
        public EntityTypeInfo ToType { get; private set; }
        private readonly Log log = new Log(typeof(AddFolderEntityAssociation));

        /// <summary>
        /// The nested object is built inside the base() call, before this body runs, so a null
        /// roleName, fromFolderId or toType throws ArgumentNullException from
        /// NewFolderEntityAssociation first. The checks below add the rejection of empty strings
        /// for the two string arguments.
        /// </summary>
        public AddFolderEntityAssociation(string name, string description, string category, string title, string fromFolderId, string roleName, string inverseRoleName,
           EntityTypeInfo toType)
            : base(typeof(NewFolderEntityAssociation), name, description, category, title,
                  new NewFolderEntityAssociation(roleName, inverseRoleName, fromFolderId, toType), null)
        {
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentException("roleName cannot be null nor empty", "roleName");
            }

            if (string.IsNullOrEmpty(fromFolderId))
            {
                throw new ArgumentException("fromFolderId cannot be null nor empty", "fromFolderId");
            }

            if (toType == null)
            {
                throw new ArgumentNullException("toType");
            }

            RoleName = roleName;
            InverseRoleName = inverseRoleName;
            ToType = toType;
            // Kept on the action because SaveCallback reads it from here. SaveCallback is
            // registered next as setValue and casts each object it receives to
            // NewFolderEntityAssociation, the type and instance given to the base constructor.
            this.fromFolderId = fromFolderId;

            // fill in baseclass
            this.setValue = SaveCallback;
            this.OkActionName = "ADD ASSOCIATION";
            this.CancelActionName = null;
        }

        string fromFolderId;
        /// <summary>
        /// Checks the selection again because an empty string passes the null test in
        /// GetValidationIssues. It then requires the folder to exist and have extension data before
        /// anything is written. The duplicate check is not repeated here.
        /// </summary>
        private void SaveCallback(AbstractUserContext userContext, object editedObject)
        {
            var association = (NewFolderEntityAssociation)editedObject;
            if (string.IsNullOrEmpty(association.EntityId))
            {
                throw new LoggedException("an entity must be selected");
            }

            var fromFolder = FolderService.Instance.GetByID(userContext, fromFolderId);
            if (fromFolder == null)
            {
                // The missing id is carried in FolderID as well as in the message text.
                throw new FolderNotFoundException(string.Format("folder '{0}' not found", fromFolderId)) { FolderID = this.fromFolderId };
            }
            if (fromFolder.ExtensionData == null)
            {
                throw new LoggedException(string.Format("folder '{0}' has no extension data. This action can only be executed on folders with extension data.", this.fromFolderId));
            }

            log.Debug("creating entity association. Role : '{0}', FolderId : '{1}', EntityId : '{2}', IsBidirectional : {3}", RoleName, fromFolderId, association.EntityId, association.inverseRoleName);
            // The role comes from this action, while the inverse role is the copy held by the
            // edited object; both were set from the same constructor arguments.
            AssociationService.Instance.AddFolderLinkAssociation(userContext, RoleName, association.inverseRoleName, fromFolderId, association.EntityId);
        }

        /// <summary>
        /// Agregator that accominated new parameters that should be passed to new Association
        /// </summary>
        private class NewFolderEntityAssociation : IEntityTypeInfoProvider, IValidationSource
        {
            /// <summary>
            /// Only null is rejected here, and inverseRoleName may be null; the outer constructor
            /// adds the empty-string checks.
            /// </summary>
            public NewFolderEntityAssociation(string roleName, string inverseRoleName, string fromFolderId, EntityTypeInfo toType)
            {
                if (toType == null)
                {
                    throw new ArgumentNullException("toType");
                }

                if (roleName == null)
                {
                    throw new ArgumentNullException("roleName");
                }

                if (fromFolderId == null)
                {
                    throw new ArgumentNullException("fromFolderId");
                }


                this.toType = toType;
                this.roleName = roleName;
                this.inverseRoleName = inverseRoleName;
                this.fromFolderId = fromFolderId;
            }

            /// <summary>
            /// Starts null until a choice is made; GetValidationIssues treats null as no selection
            /// and reports it as fatal on the EntityId property.
            /// </summary>
            [PropertyClassification(new string[] { 
                        "Association"
                    }, "To Entity", 0)]
            [EntityPickerEditor(null, "Entity")]
            [RequiredProperty("An entity must be selected")]
            public string EntityId { get; set; }


            /// <summary>
            /// Public fields copied from the constructor; ExistsAssociation reads roleName and
            /// fromFolderId, and SaveCallback reads inverseRoleName.
            /// </summary>
            public EntityTypeInfo toType;
            public string roleName;
            public string inverseRoleName;
            public string fromFolderId;
            /// <summary>
            /// Always a one-element array holding the toType passed to the constructor.
            /// </summary>
            public EntityTypeInfo[] GetEntityTypeInfo()
            {
                return new EntityTypeInfo[]{ 
                toType
            }; ;
            }

            /// <summary>
            /// The two checks exclude each other: a null EntityId yields only the missing-selection
            /// issue, and the database is queried only once an id is present. Example: EntityId
            /// "42" with a matching row gives one fatal issue; with no row the array is empty.
            /// </summary>
            public ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> retval = new List<ValidationIssue>();
                if (EntityId == null)
                {
                    retval.Add(new ValidationIssue(this, "An entity must be selected", null, BreakLevel.Fatal, "EntityId"));
                }
                if (EntityId != null && ExistsAssociation())
                {
                    retval.Add(new ValidationIssue(this, "Association with this entity already exist", null, BreakLevel.Fatal, "EntityId"));
                }
                return retval.ToArray();
            }

            /// <summary>
            /// Counts rows in the table mapped for FolderEntityAssociation whose role_name,
            /// entity_folder_id and entity_id equal this object's values. These are ANDed with the
            /// condition from LogicalDeleteHelper, and both id fields go through KeyFieldConverter.
            /// The inverse role is not matched, so the same role, folder and entity count as a
            /// duplicate whatever the inverse role is.
            /// </summary>
            private bool ExistsAssociation()
            {
                var orm = new DynamicORM();
                var tableName = ORMEntityAttribute.Of(typeof(FolderEntityAssociation)).GetTableName(typeof(FolderEntityAssociation));

                long matches = orm.RunQueryForCount(new SimpleSelectStatement(tableName,
                                    new AbstractWhereSet[]{
                                        new AndWhereSet(
                                            new FieldWhereCondition("role_name", QueryMatchType.Equals, roleName),
                                            new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, fromFolderId) { FieldConverter = new KeyFieldConverter() },
                                            new FieldWhereCondition("entity_id", QueryMatchType.Equals, EntityId) { FieldConverter = new KeyFieldConverter() },
                                            LogicalDeleteHelper.GetDeletedWhere(null)                                      
                                        )
                                    }, new List<string>()));

                return matches > 0;
            }
        }
    }
}
