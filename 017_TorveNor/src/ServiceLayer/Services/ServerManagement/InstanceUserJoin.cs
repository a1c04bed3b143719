/*
 * Stores the link between an account and a hosted instance folder, with a per-link admin flag and
 * a portal-access flag, and keeps the instance's copy of the account in step. The account and
 * instance are ORM relationships fetched on first read, and the stored name and email are derived
 * from them. Save hooks check the pair, fill in the folder and display texts, then push the
 * account and its permissions to the instance and update its user count. Delete hooks push a
 * removal first and recount users afterwards. GetActions builds the actions offered for one link,
 * and static helpers query or bulk-delete links by instance or account.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [DataContract]
    [ORMEntity("instance_user_join")]
    [Exportable]
    [Writable]
    public class InstanceUserJoin : AbstractFolderEntity, IPlatformEntityActionFilter
    {
        /// <summary>
        /// Shared ORM accessor used by the static queries and by the two Manage helpers, which load
        /// rows by primary key.
        /// </summary>
        static ORM<InstanceUserJoin> orm = new ORM<InstanceUserJoin>();

        /// <summary>
        /// Row key; ManageInstanceAdmin and ManagePortalAccess fetch the row by this value.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        string instanceUserId;
        
        /// <summary>
        /// Stored through the account_id column that GetByAccount and Get filter on; the Account
        /// property fetches it on first read.
        /// </summary>
        readonly ORMRelationship<Account> account = new ORMRelationship<Account>("account_id", ORMRelationshipType.KeyContained, false);

        /// <summary>
        /// The instance is held as a Folder, stored through the instance_id column that
        /// GetByInstance, GetInstanceAdmins and Get filter on.
        /// </summary>
        readonly ORMRelationship<Folder.Folder> hostInstance = new ORMRelationship<Folder.Folder>("instance_id", ORMRelationshipType.KeyContained, false);

        /// <summary>
        /// Refreshed from the instance folder's name whenever InstanceName is read.
        /// </summary>
        [ORMField]
        [WritableValue]
        string instanceName;

        /// <summary>
        /// Refreshed from the account whenever AccountEmail is read; BeforeSave reads it on every
        /// save, so the stored email follows the account.
        /// </summary>
        [ORMField]
        [WritableValue]
        string accountEmail;

        [ORMField]
        [WritableValue]
        bool isAdmin;

        /// <summary>
        /// Stored inverted, true when portal access is blocked. CanUsePortal flips it in both
        /// directions, so a fresh row with the default false allows portal access.
        /// </summary>
        [ORMField]
        [WritableValue]
        bool restrictPortalAccess;

        public InstanceUserJoin() { }

        /// <summary>
        /// Only sets the two relationships; both flags stay false, which means a standard user with
        /// portal access.
        /// </summary>
        public InstanceUserJoin(Folder.Folder instance, Account account)
        {
            this.Instance = instance;
            this.Account = account;
        }

        [DataMember]
        [ExcludeInDescription]
        public string InstanceUserId
        {
            get { return this.instanceUserId; }
            set { this.instanceUserId = value; }
        }

        [DataMember]
        public string AccountEmail
        {
            get {
                // Null when no account is linked; otherwise the account's current address, which
                // is also copied into the backing field.
                accountEmail = (Account != null) ? Account.EmailAddress : null;
                return accountEmail;
            }
            set
            {

            }
        }

        [DataMember]
        public string InstanceName
        {
            get
            {
                // Null when no instance is linked; otherwise the folder's current entity name,
                // which is also copied into the backing field.
                instanceName = (Instance!=null)? Instance.EntityName : null;
                return instanceName;
            }
            set
            {
                
            }
        }

        [DataMember]
        public bool IsAdmin
        {
            get { return this.isAdmin; }
            set { this.isAdmin = value; }
        }

        [DataMember]
        public bool CanUsePortal
        {
            get { return !this.restrictPortalAccess; }
            set { this.restrictPortalAccess = !value; }
        }

        [DataMember]
        [WritableValue]
        public Account Account
        {
            get
            {
                // The relationship is fetched only once; later reads reuse the fetched value.
                if (!this.account.WasFetched())
                    this.account.Fetch();
                return this.account.Value;
            }
            set { this.account.Value = value; }
        }

        [DataMember]
        [WritableValue]
        [ExcludeInDescription]
        public Folder.Folder Instance
        {
            get {
                if (!this.hostInstance.WasFetched())
                    this.hostInstance.Fetch();
                return this.hostInstance.Value;
            }

            set { this.hostInstance.Value = value;  }
        }

        internal InstanceData InstanceData
        {
            // Not cached: each access calls GetFromFolder again, so IsValid and the save and
            // delete hooks each resolve it afresh.
            get { return InstanceData.GetFromFolder(this.Instance); }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // A link whose instance data, folder or account can't be resolved gets no actions at
            // all, not even navigation.
            if (!IsValid())
                return new BaseActionType[0];

            var actions = new System.Collections.Generic.List<BaseActionType>();

            // The lambda reads Instance and Account when the action runs, not when this list is
            // built.
            actions.Add(new YesNoAction("Unassign", "Unassigns account from instance", (context, id) =>
                InstanceService.Instance.UnassignAccountFromInstance(context, Instance.FolderID, Account.AccountID), "Unassign Account From Instance", $"Are you sure you want to unassign the account '{this.AccountEmail}' from the insance?")
                {
                    RefreshScope = ActionRefreshScope.OwningFolder
                });

            // Only one admin toggle is offered, chosen by the current flag. The id the callback
            // receives is passed to ManageInstanceAdmin as the row key.
            if (!this.IsAdmin)
                actions.Add(new YesNoAction("Set As Administrator", "Set user as instance administrator",  (user, id) => ManageInstanceAdmin(id,true),
                    "Set User As Instance Admin", "Are you sure you want to set this user to be admin in the instance?")
                    {
                        RefreshScope = ActionRefreshScope.OwningFolder
                    });
            else
                actions.Add(new YesNoAction("Set As Standard User", "Unset administrator rights from user", (user, id) => 
                    ManageInstanceAdmin(id,false), "Set User as Standard User", "Are you sure you want to set user as Standard User (Not Admin)?\n")
                    {
                        RefreshScope = ActionRefreshScope.OwningFolder
                    });

            // Likewise only one portal toggle is offered, the opposite of the current state.
            if (!this.CanUsePortal)
                actions.Add(new YesNoAction("Allow Portal Access", "Allows user to access portal", (user, id) => ManagePortalAccess(id, true),
                    "Allow user to access portal", "Are you sure you want to allow this user to access portal?")
                    {
                        RefreshScope = ActionRefreshScope.OwningFolder
                    });
            else
            {
                actions.Add(new YesNoAction("Restrict Portal Access", "Restricts Portal Access", (user, id) => ManagePortalAccess(id, false),
                    "Restrict Portal Access", "Are you sure you want to restrict user to access portal?\n")
                {
                    RefreshScope = ActionRefreshScope.OwningFolder
                });
            }

             
            // Sign-in actions are added only for users with portal access, and only when instance
            // data exists and at least one server instance has started.
            if (CanUsePortal)
            {
                InstanceData instanceData = InstanceData.GetFromFolder(this.Instance);
                if (instanceData != null)
                {
                    ServerInstance[] startedServerInstances = ServerInstanceService.Instance.GetStartedServerInstances(userContext, Instance.FolderID);
                    if (startedServerInstances.Length > 0)
                    {
                        // With clustering enabled, each started server contributes its own sign-in
                        // actions; otherwise only the first returned server is used. Example:
                        // three started servers give three sets when clustered, and one set when
                        // not.
                        if (instanceData.EnableClustering == true)
                        {
                            // Adding links for all started servers
                            foreach (ServerInstance serverInstance in startedServerInstances)
                            {
                                actions.AddRange(ServerInstanceActionsHelper.GetSignInUserActions(serverInstance, this.AccountEmail));
                            }
                        }
                        else
                        {
                            actions.AddRange(ServerInstanceActionsHelper.GetSignInUserActions(startedServerInstances[0], this.AccountEmail));
                        }
                    }            
                }
            }

            // The target is the link's parent folder, which BeforeSave sets to the instance folder
            // when none was given.
            actions.Add(new NavigateToFolderAction("Go To Instance", "Opens instance", null, this.EntityFolderID));

            return actions.ToArray();
        }

        public static InstanceUserJoin[] GetByInstance(string instanceId)
        {
            return orm.Fetch(
                new FieldWhereCondition("instance_id", QueryMatchType.Equals, instanceId)
                ).ToArray();
        }

        public static InstanceUserJoin[] GetInstanceAdmins(string instanceId)
        {
            return orm.Fetch(
                new FieldWhereCondition("instance_id", QueryMatchType.Equals, instanceId),
                new FieldWhereCondition("is_admin", QueryMatchType.Equals, true)).ToArray();
        }

        public static InstanceUserJoin[] GetByAccount(string accountId)
        {
            return orm.Fetch(
                new FieldWhereCondition("account_id", QueryMatchType.Equals, accountId)
                ).ToArray();
        }

        public static InstanceUserJoin Get(string instanceId, string accountId)
        {
            // Null when the account isn't linked to the instance; Exists relies on that, and with
            // several matches only the first is returned.
            return orm.Fetch(
                new AndWhereSet(
                    new FieldWhereCondition("instance_id", QueryMatchType.Equals, instanceId),
                    new FieldWhereCondition("account_id", QueryMatchType.Equals, accountId)
                    )
                ).FirstOrDefault();
        }

        /// <summary>
        /// Checks whether current instance user is valid or not
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            // Checks instance data, its folder and the account in that order; the && stops at the
            // first one that is missing.
            return this.InstanceData != null && this.InstanceData.HasFolder() && this.Account != null;
        }

        public static bool Exists(string instanceId, string accountId)
        {
            return Get(instanceId, accountId)!=null;
        }

        internal static void ManageInstanceAdmin(string instanceUserId, bool isAdmin)
        {
            // Loads a fresh copy by key instead of changing this object. When no row matches, it
            // throws a LoggedException and stores nothing.
            InstanceUserJoin instanceUser = orm.Fetch(instanceUserId);
            if (instanceUser == null)
            {
                throw new LoggedException($"The instance user not found with Id: {instanceUserId}");
            }

            instanceUser.IsAdmin = isAdmin;
            instanceUser.Store();
        }

        internal static void ManagePortalAccess(string instanceUserId, bool canUsePortal)
        {
            // Same lookup and failure rule as ManageInstanceAdmin; only the portal flag changes.
            InstanceUserJoin instanceUser = orm.Fetch(instanceUserId);
            if (instanceUser == null)
            {
                throw new LoggedException($"The instance user not found with Id: {instanceUserId}");
            }

            instanceUser.CanUsePortal = canUsePortal;
            instanceUser.Store();
        }

        public override void BeforeSave()
        {
            base.BeforeSave();

            // Both sides are checked first because every later step dereferences Account and
            // Instance.
            if (this.Account == null)
                throw new LoggedException("Account must be defined");

            if (this.Instance == null)
                throw new LoggedException("Instance must be defined");

            // Setting parent folder Id of instance (if not defined)
            if (string.IsNullOrEmpty(this.EntityFolderID))
            {
                // When no folder was given, the link is placed inside the instance folder itself.
                this.EntityFolderID = this.Instance.FolderID;
            }
            // The contract check runs against the folder that contains the instance, not the
            // instance itself; if it fails, the save is aborted with an exception.
            if (!InstanceUtility.IsContractUser(this.Account, this.Instance.EntityFolderID))
                throw new LoggedException("The account can not be assigned to the instance");

            // Overwrite existing name and description when EntityName doesn't contain email
            if (string.IsNullOrEmpty(this.EntityName) || !this.EntityName.Contains(this.AccountEmail))
            {
                this.EntityName = String.Format("{0} - {1}", this.InstanceName, this.AccountEmail);
            }
            if (string.IsNullOrEmpty(this.EntityDescription) || !this.EntityName.Contains(this.AccountEmail))
            {
                this.EntityDescription = String.Format("Account '{0}' assigned to instance '{1}'", this.AccountEmail, this.InstanceName);
            }
           
        }

        public override void BeforeDelete()
        {
            // The removal is pushed before base.BeforeDelete runs; a link missing either side is
            // deleted without any sync.
            if (this.Account!=null && this.Instance!=null)
                ObjectSynchronizer.SyncObjectToInstance(this.Account, new SyncOptions(this.Account.AccountID, typeof(Account).FullName, SyncType.Remove), this.Instance.FolderID);
            base.BeforeDelete();
        }

        public override void AfterDelete()
        {
            // The user count is recomputed and stored after the base delete; it is skipped when
            // the instance can't be resolved.
            base.AfterDelete();
            if (this.Instance != null)
            {
                this.InstanceData.UpdateNumberOfUsers();
                this.InstanceData.Store();
            }
        }

        public override void AfterSave()
        {
            // Throws on any instance other than the control one, before anything is synced or
            // counted.
            if (!InstanceService.CurrentInstanceIsControl())
            {
                throw new LoggedException("The InstanceUserJoin can be used in a Hosted mode and in Control instance only");
            }

            // A new link first pushes the account itself; every save then pushes the current
            // permissions.
            this.SyncMe(this.IsNew());

            // On create update number of users and notify of new user
            if (this.IsNew())
            {
                // The count update and the assignment event only happen on creation; later saves
                // of the flags just resync permissions.
                this.InstanceData.UpdateNumberOfUsers();
                this.InstanceData.Store();

                HostingEventLauncher.OnUserAssignedToInstance(this.Account, this.InstanceData);
            }

            base.AfterSave();
        }

        internal void SyncMe(bool isNew)
        {
            if (isNew)
            {
                // Add is sent before SetPermissions, so on a new link the instance gets the
                // account before its permissions.
                ObjectSynchronizer.SyncObjectToInstance(this.Account, new SyncOptions(this.Account.AccountID, typeof(Account).FullName, SyncType.Add), this.Instance.FolderID);
            }

            // Permissions are sent under the account id, not the join row's key.
            ObjectSynchronizer.SyncObjectToInstance(this.GetPermissions(), new SyncOptions(Account.AccountID, typeof(Account).FullName, SyncType.SetPermissions), this.Instance.FolderID);
        }

        /// <summary>
        /// Pushes the account, then its permissions, to the instance; used when the account is
        /// added on the control instance.
        /// </summary>
        internal void SyncAccountAdded()
        {
            // Same path as a newly created link: Add, then SetPermissions.
            this.SyncMe(true);
        }

        /// <summary>
        /// Removes the account from the instance; the join row itself is left to its owner.
        /// </summary>
        internal void SyncAccountRemoved()
        {
            if (this.Account != null && this.Instance != null)
                ObjectSynchronizer.SyncObjectToInstance(this.Account, new SyncOptions(this.Account.AccountID, typeof(Account).FullName, SyncType.Remove), this.Instance.FolderID);
        }

        /// <summary>
        /// Sends the changed account to the instance, followed by its permissions there.
        /// </summary>
        internal void SyncAccountUpdated()
        {
            // Update is sent before SetPermissions, the same order SyncMe uses for Add.
            ObjectSynchronizer.SyncObjectToInstance(this.Account, new SyncOptions(this.Account.AccountID, typeof(Account).FullName, SyncType.Update), this.Instance.FolderID);
            ObjectSynchronizer.SyncObjectToInstance(this.GetPermissions(), new SyncOptions(Account.AccountID, typeof(Account).FullName, SyncType.SetPermissions), this.Instance.FolderID);
        }

        internal HostingAccountPermissions GetPermissions()
        {
            // Only the two per-link flags go into the permissions payload.
            HostingAccountPermissions hostingAccountPermissions = new HostingAccountPermissions(this.IsAdmin, this.CanUsePortal);
            return hostingAccountPermissions;
        }

        public static void DeleteByInstance(string instanceId)
        {
            // Rows are deleted one at a time by calling Delete on each, not with a single bulk
            // query.
            InstanceUserJoin[] instnceUsers = InstanceUserJoin.GetByInstance(instanceId);
            foreach (InstanceUserJoin instanceUserJoin in instnceUsers)
            {
                instanceUserJoin.Delete();
            }
        }

        public static void DeleteByAccount(string accountId)
        {
            InstanceUserJoin[] instnceUsers = InstanceUserJoin.GetByAccount(accountId);
            foreach (InstanceUserJoin instanceUserJoin in instnceUsers)
            {
                // When the account row is already gone, BeforeDelete skips the sync. An empty
                // payload carrying the raw account id is sent instead, so the instance still
                // removes the account.
                if (instanceUserJoin.Account == null && instanceUserJoin.Instance != null)
                    ObjectSynchronizer.SyncObjectToInstance(new byte[0], new SyncOptions(accountId, typeof(Account).FullName, SyncType.Remove), instanceUserJoin.Instance.FolderID);
                instanceUserJoin.Delete();
            }
        }

        public bool ShowAction(IPlatformEntity entity, BaseActionType action)
        {
            // Hides any named action in the Manage or Add category, and any whose name starts with
            // Delete; actions with a null name are always shown.
            if (action.Name!=null)
            {
                if (action.Category== "Manage" || action.Category== "Add")
                    return false;
            }

            if (action.Name != null && action.Name.StartsWith("Delete"))
                return false;

            return true;
        }
    }
}
