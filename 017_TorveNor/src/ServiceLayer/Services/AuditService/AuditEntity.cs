/*
 * Persists one audit record per change: the changed entity's type name, display name, key and
 * folder, the kind of change, when it happened, which account made it, and free-text notes. The
 * ORM is told not to cache these rows. Just before saving, an empty account id is filled in from
 * the attached user context, so a caller may supply either the account fields or only a context.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.AuditService
{
    [ORMEntity(CachePolicy = ORMCachePolicy.DoNotCache)]
    public class AuditEntity : BaseORMEntity
    {
        /// <summary>
        /// Not an ORM field, so it is never stored; BeforeSave uses it only to look up the account.
        /// </summary>
        internal AbstractUserContext UserContext;

        [ORMPrimaryKeyField]
        public String id;

        [ORMField]
        public string EntityTypeName { get; set; }

        [ORMField]
        public string EntityName { get; set; }

        [ORMFieldIndex("ae_entityid_idx", false)]
        [ORMField]
        public string EntityId { get; set; }

        [ORMFieldIndex("ae_entityfldid_idx", false)]
        [ORMField]
        public string EntityFolderId { get; set; }

        [ORMField(typeof(EnumFieldConverter))]
        public ChangeType TypeOfChange { get; set; }

        [ORMField]
        public string AccountEmail { get; set; }

        [ORMField(typeof(KeyFieldConverter))]
        public string AccountId { get; set; }

        [ORMField]
        public DateTime TimeOfChange { get; set; }

        [ORMField(typeof(TextFieldConverter))]
        public string Notes { get; set; }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // Skipped when AccountId is already set, as PostAuditById does, or when no context is
            // attached; in that case both account fields stay empty.
            if (String.IsNullOrEmpty(AccountId) && UserContext != null)
            {
                Accounts.Account currentUser = UserContext.GetAccount();
                if (currentUser == null)
                {
                    throw new LoggedException(string.Format("cannot get account from user context : {0}", UserContext));
                }

                this.AccountEmail = currentUser.EmailAddress;
                this.AccountId = currentUser.AccountID;
            }
        }
    }
}
