using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    /// <summary>
    /// A group of accounts. Members are kept in account_group_join, the module rights of the group
    /// are stored with the group's id.
    /// </summary>
    [ORMEntity("entity_group")]
    [DataContract]
    [Exportable]
    [Writable]
    public class Group : AbstractFolderEntity
    {
        [ORMPrimaryKeyField, WritableValue]
        private string groupId;

        [ORMField("ldap_object_id"), WritableValue]
        private string ldapObjectId;

        [ORMField("ldap_source_server_id"), WritableValue]
        private string ldapSourceServerId;

        [ORMField("is_deleted_on_ldap_server"), WritableValue]
        private bool isDeletedOnLDAPServer;

        [ORMField("type_of_group", typeof(EnumFieldConverter)), WritableValue]
        private GroupType typeOfGroup;

        [ORMField("default_folder_id", typeof(KeyFieldConverter)), WritableValue]
        private string defaultFolderId;

        [ORMField("browser_behavior", typeof(EnumFieldConverter)), WritableValue]
        private GroupBrowserSilverlightBehavior browserBehavior;

        private ORMOneToManyRelationship<AbstractModuleRights> rights = new ORMOneToManyRelationship<AbstractModuleRights>("group_id", true) { CascadingDelete = true, DeleteOrphans = true };

        private ORMManyToManyRelationship<Account> accounts = new ORMManyToManyRelationship<Account>("account_group_join", "group_id", "account_id");

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public string GroupId
        {
            get { return groupId; }
            set { groupId = value; }
        }

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public string LDAPObjectId
        {
            get { return ldapObjectId; }
            set { ldapObjectId = value; }
        }

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public string LDAPSourceServerId
        {
            get { return ldapSourceServerId; }
            set { ldapSourceServerId = value; }
        }

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public bool IsDeletedOnLDAPServer
        {
            get { return isDeletedOnLDAPServer; }
            set { isDeletedOnLDAPServer = value; }
        }

        [DataMember]
        [ExcludeInDescription]
        public GroupType TypeOfGroup
        {
            get { return typeOfGroup; }
            set { typeOfGroup = value; }
        }

        /// <summary>
        /// The folder members of this group land on when they have no default folder of their own.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string DefaultFolderId
        {
            get { return defaultFolderId; }
            set { defaultFolderId = value; }
        }

        /// <summary>
        /// How members of this group see the portal; an account takes the most liberal of its
        /// groups.
        /// </summary>
        [DataMember]
        [ExcludeInDescription]
        public GroupBrowserSilverlightBehavior BrowserBehavior
        {
            get { return browserBehavior; }
            set { browserBehavior = value; }
        }

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public AbstractModuleRights[] Rights
        {
            get { return rights.Items ?? new AbstractModuleRights[0]; }
            set { rights.Items = value; }
        }

        /// <summary>
        /// The rights instance of exactly this type that the group holds, or null.
        /// </summary>
        public AbstractModuleRights GetGroupRights(Type moduleRightsType)
        {
            return Rights.FirstOrDefault(r => r != null && r.GetType() == moduleRightsType);
        }

        /// <summary>
        /// The rights instance of type T that the group holds, or null.
        /// </summary>
        public T GetGroupRights<T>() where T : AbstractModuleRights
        {
            return Rights.OfType<T>().FirstOrDefault();
        }

        public Account[] GetAccountsForCurrentGroup()
        {
            return accounts.Items;
        }

        /// <summary>
        /// Replaces the members and stores the group, which writes the join rows.
        /// </summary>
        public void SetAccounts(Account[] groupAccounts)
        {
            accounts.Items = groupAccounts ?? new Account[0];
            Store();
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>()
            {
                new EditEntityAction(typeof(Group), "Edit", "Edits a Group")
            };
            return actions.ToArray();
        }
    }
}
