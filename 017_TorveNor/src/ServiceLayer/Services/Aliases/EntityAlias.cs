namespace TorveNor.ServiceLayer.Services.Aliases
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.Accounts;
    using TorveNor.ServiceLayer.Utilities;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Another name for an entity. Its id is EntityAliasService.ID_PREFFIX plus the alias, so an
    /// alias is looked up by id; it is kept in the system alias folder.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    public class EntityAlias : AbstractFolderEntity
    {
        public const string ALIAS_FOLDER_ID = "SYSTEM ALIAS FOLDER";

        [ORMPrimaryKeyField]
        [WritableValue]
        private string entityAliasId;

        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue]
        private string entityId;

        [ORMField]
        [WritableValue]
        private string alias;

        public EntityAlias()
        {
        }

        public EntityAlias(string entityId, string alias)
        {
            this.entityAliasId = EntityAliasService.ID_PREFFIX + alias;
            this.entityId = entityId;
            this.alias = alias;
            this.EntityName = alias;
            this.EntityFolderID = ALIAS_FOLDER_ID;
        }

        /// <summary>
        /// The entity the alias names.
        /// </summary>
        [DataMember]
        public string EntityId
        {
            get { return entityId; }
            set { entityId = value; }
        }

        [DataMember]
        public string Alias
        {
            get { return alias; }
            set { alias = value; }
        }

        /// <summary>
        /// Administrators may remove an alias.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            if (AccountUtility.HasAdminRights(userContext))
            {
                actions.Add(new DeleteEntityAction(typeof(EntityAlias), "Delete", "Deletes the alias"));
            }
            return actions.ToArray();
        }
    }
}
