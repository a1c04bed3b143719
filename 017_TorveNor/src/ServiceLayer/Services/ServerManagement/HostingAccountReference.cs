/*
 * Stores a link from a folder to an account that is kept elsewhere; the link is saved through the
 * ORM and read back from the entity cache. BeforeSave checks the link and names the entity after
 * the account's email address before the base save runs. AfterDelete removes this account's
 * instance memberships, but only for instances in this folder. The static lookups search the cache
 * by folder or by account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;


namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [DataContract]
    [ORMEntity()]
    [Exportable()]
    [Writable()]
    public class HostingAccountReference : AbstractFolderEntity
    {
        /// <summary>
        /// A new reference gets a GUID key when it is created; the Id setter can replace it.
        /// </summary>
        [ORMPrimaryKeyField()]
        [WritableValue()]
        private string id = Guid.NewGuid().ToString();

        [ORMField()]
        [WritableValue()]
        private string accountId;

        public HostingAccountReference()
        {
            
        }

        [DataMember]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember]
        public string AccountId
        {
            get { return accountId; }
            set { accountId = value; }
        }

        public Account GetAccount()
        {
            // Returns null without a fetch when AccountId is null or empty.
            if (!string.IsNullOrEmpty(AccountId))
            {
                return new ORM<Account>().Fetch(AccountId);
            }
            else
                return null;
        }

        public HostingAccountReference(string accountId)
        {
            this.accountId = accountId;
        }

        public override void BeforeSave()
        {
            if (string.IsNullOrEmpty(this.AccountId))
            {
                throw new LoggedException("AccountId is required");
            }

            // The checks run in order: AccountId must be set, the account must exist, it must not
            // already be in this folder, and no other reference in the folder may point to it.
            // Because the ids are compared, an existing reference can be saved again.
            Account account = this.GetAccount();
            if (account == null)
            {
                throw new AccountNotFoundException("Account not found by Id: " + this.AccountId);
            }
            else if (account.EntityFolderID == this.EntityFolderID)
            {
                throw new BusinessRuleException("Can not link account that is contained already in folder");
            }
            else
            {
                // The display name is rebuilt from the account on every save.
                this.EntityName = "Linked Account: " + account.EmailAddress;
                HostingAccountReference existing = HostingAccountReference.Get(this.EntityFolderID, this.AccountId);
                if(existing != null && existing.id != this.id)
                    throw new BusinessRuleException(string.Format("The account '{0}' is already linked to this customer", account.EmailAddress));
            }

            base.BeforeSave();
        }
        
        public override void AfterDelete()
        {
            base.AfterDelete();

            //Unlink the account instance memberships
            var vals = InstanceUserJoin.GetByAccount(AccountId);
            if (ArrayUtilities.IsNotEmpty(vals))
            {
                // Only memberships whose instance data lies in this folder are deleted, so the
                // same account's memberships in other folders remain. Entries with no InstanceData
                // are skipped.
                var contractInstanceIds = InstanceData.GetAllInFolder(this.EntityFolderID).Select(data => data.EntityId).ToArray();

                foreach (var iu in vals.Where(iu => iu.InstanceData != null && contractInstanceIds.Contains(iu.InstanceData.EntityId)))
                {
                    iu.Delete();
                }
            }
        }

        public static bool Exists(string folderId, string accountId)
        {
            return HostingAccountReference.Get(folderId, accountId) != null;
        }

        public static HostingAccountReference Get(string folderId, string accountId)
        {
            // Scans the folder's cached references in order; the first with an equal AccountId is
            // returned, and null means no link.
            foreach (HostingAccountReference accRef in GetByFolder(folderId))
            {
                if (accRef.AccountId == accountId)
                    return accRef;
            }
            return null;
        }

        public static HostingAccountReference[] GetByAccount(string accountId)
        {
            var cache = EntityCache<HostingAccountReference>.GetCache();
            // Searches the whole cache, so references in every folder are returned, or an empty
            // array when none match.
            return cache.FindAll(href => href.AccountId == accountId).ToArray();
        }

        public static IEnumerable<HostingAccountReference> GetByFolder(string folderId)
        {
            EntityCache<HostingAccountReference> cache = EntityCache<HostingAccountReference>.GetCache();
            return cache.GetByFolder(folderId);
        }
    }
}
