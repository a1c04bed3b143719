/*
 * Persistent entry in an owning account's AllowedImpersonations array, naming the source account
 * an impersonation is allowed from, edited through property attributes and checked by
 * GetValidationIssues. Only the source account's ID is stored; the email property resolves typed
 * input to that ID, caches the Account in acctAllowed, and keeps the raw text only when nothing
 * matches. With NeverExpires set, saving replaces the date range with now through
 * DateTime.MaxValue, and clearing the flag removes that range. GetActions remembers the owning
 * account so its delete action can later rewrite that account's list.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [ORMEntity]
    [Writable]
    public class AllowedAccountImpersonations : BaseORMEntity, IValidationSource, IInitializable
    {
        /// <summary>
        /// account is the owner set by GetActions and used by DeleteImpersonation; acctAllowed
        /// caches the resolved source account that GetValidationIssues compares against.
        /// </summary>
        Account account = null;
        Account acctAllowed = null;

        [ORMPrimaryKeyField]
        string id = null;
        [PropertyHidden]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        /// <summary>
        /// The only persisted link to the source account; the email field below has no ORMField and
        /// is not saved.
        /// </summary>
        [ORMField("impersonation_from_account_id", typeof(KeyFieldConverter), OldNameWasDefault = true)]
        string allowedImpresionatonFromAccountID = null;
        string allowedImpresionatonFromAccountEmail = null;

        [WritableValue]
        [PropertyClassification(new string[] { "Account Impersonation" }, "Impersonation From Account", 0)]
        public string AllowedImpresionatonFromAccountEmail
        {
            get
            {
                // Pending text is returned as is; otherwise the stored ID is looked up and its
                // email cached, so later reads skip the lookup. An ID with no account yields null.
                if (!string.IsNullOrEmpty(allowedImpresionatonFromAccountEmail))
                {
                    return allowedImpresionatonFromAccountEmail;
                }
                else if (!string.IsNullOrEmpty(allowedImpresionatonFromAccountID))
                {
                    acctAllowed = AccountService.Instance.GetByID(UserContextHolder.GetCurrent(), allowedImpresionatonFromAccountID);
                    if (acctAllowed != null)
                    {
                       allowedImpresionatonFromAccountEmail = acctAllowed.EmailAddress;
                    }
                }
                return allowedImpresionatonFromAccountEmail;
            }
            set
            {
                // Accepts an email or an account ID, trying email first. On a match the ID is
                // stored and the text cleared; with no match the text is kept and the ID cleared.
                // Example: an address no account uses leaves the ID null, giving both the
                // invalid-email and Account is Required issues.
                Account acct = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), value);
                if (acct == null)
                {
                    acct = AccountService.Instance.GetByID(UserContextHolder.GetCurrent(), value);
                }
                if (acct == null)
                {
                    allowedImpresionatonFromAccountEmail = value;
                    allowedImpresionatonFromAccountID = null;
                }
                else
                {
                    acctAllowed = acct;
                    allowedImpresionatonFromAccountEmail = null;
                    allowedImpresionatonFromAccountID = acct.AccountID;
                }
                
            }
        }
        [PropertyHidden]
        public string AllowedImpresionatonFromAccountID
        {
            get
            {
                return allowedImpresionatonFromAccountID;
            }
        }

        [ORMField]
        DateTime? impersonationStartDate = null;
        [WritableValue]
        [PropertyClassification(new string[] { "Account Impersonation" }, "Start Date", 2)]
        [PropertyHiddenByValue("NeverExpires", false)]
        [DateTimeEditor]
        public DateTime? ImpersonationStartDate
        {
            get
            {
                return impersonationStartDate;
            }
            set
            {
                impersonationStartDate = value;
            }
        }

        [ORMField]
        DateTime? impersonationEndDate = null;
        [WritableValue]
        [PropertyClassification(new string[] { "Account Impersonation" }, "End Date", 3)]
        [PropertyHiddenByValue("NeverExpires", false)]
        [DateTimeEditor]
        public DateTime? ImpersonationEndDate
        {
            get
            {
                return impersonationEndDate;
            }
            set
            {
                impersonationEndDate = value;
            }
        }

        [ORMField]
        bool neverExpires = false;
        [WritableValue]
        [PropertyClassification(new string[] { "Account Impersonation" }, "Set Impersonation To Never Expire", 1)]
        public bool NeverExpires
        {
            get
            {
                return neverExpires;
            }
            set
            {
                neverExpires = value;
                // Turning the flag off clears the dates only when the end falls on
                // DateTime.MaxValue's date, the range BeforeSave writes; a user-entered range
                // survives.
                if (!value)
                {
                    if (ImpersonationEndDate != null && ImpersonationEndDate.Value.Date == DateTime.MaxValue.Date)
                    {
                        ImpersonationEndDate = null;
                        ImpersonationStartDate = null;
                    }
                }
            }
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // Runs on every save while the flag is set, so the start date moves to the current
            // time each time.
            if (NeverExpires)
            {
                ImpersonationStartDate = DateUtilities.Now();
                ImpersonationEndDate = DateTime.MaxValue;
            }
        }

        public BaseActionType[] GetActions(AbstractUserContext userContext, Account account)
        {
            // Stored first so DeleteImpersonation, invoked later through the action, knows which
            // account's list to rewrite; GetActions must run before that delegate is called.
            this.account = account;
            List<BaseActionType> toRet = new List<BaseActionType>();
            Account currentAccount = userContext.GetAccount();
            if (currentAccount != null)
            {
                // The delete action needs an administrator or the portal administrator module
                // right, and a source account that exists and is not deleted.
                if (currentAccount.IsAdministrator() || currentAccount.GetUserRights<PortalAdministratorModuleRight>() != null)
                {
                    Account allowedImpers = AccountService.Instance.GetByID(userContext, AllowedImpresionatonFromAccountID);
                    if (allowedImpers != null && !allowedImpers.Deleted)
                    {
                        toRet.Add(new YesNoAction(allowedImpers.EmailAddress, "Deletes an allowed impersonation for this account", "Delete Allowed Impersonations", new InvokeServiceMethod(DeleteImpersonation), "Delete Allowed Impersonation", "Deletes this allowed impersonation for this account"));
                    }
                }
            }
            return toRet.ToArray();
        }

        private void DeleteImpersonation(AbstractUserContext usercontext, string entityid)
        {
            // Works on a copy of the owner's array, removes this instance once an entry with the
            // same source ID is seen, then writes the array back and saves the owner.
            List<AllowedAccountImpersonations> impersonations = new List<AllowedAccountImpersonations>(account.AllowedImpersonations);
            foreach (AllowedAccountImpersonations allowedImpersonation in impersonations)
            {
                if (allowedImpersonation.AllowedImpresionatonFromAccountID == this.AllowedImpresionatonFromAccountID)
                {
                    impersonations.Remove(this);
                    break;
                }
            }
            account.AllowedImpersonations = impersonations.ToArray();
            AccountService.Instance.Save(usercontext, account);
        }

        public override string ToString()
        {
           if (this.AllowedImpresionatonFromAccountID != null)
           {
                // Display text is the source account's EntityName; a null ID or missing account
                // gives an empty string.
                Account a = (Account)new DynamicORM().Fetch(typeof(Account), this.AllowedImpresionatonFromAccountID);
            	if (a != null)
            	{
            		return a.EntityName;
            	}
            }
            return string.Empty;
        }

        public void Initialize()
        {
            TypeUtilities.RegisterNativeType(GetType());
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();

            // Pending text survives when the setter found no match, or when the getter filled it
            // from acctAllowed, in which case the emails agree and no issue is raised.
            if (!string.IsNullOrEmpty(this.allowedImpresionatonFromAccountEmail))
            {
                    if (this.acctAllowed == null || this.acctAllowed.EmailAddress != this.allowedImpresionatonFromAccountEmail)
                {
                    validationIssues.Add(new ValidationIssue(this, $"{this.allowedImpresionatonFromAccountEmail} is not a valid user's email address.  Please enter the email address of a valid user.", "", BreakLevel.Fatal, "AllowedImpresionatonFromAccountEmail"));
                }
            }
            if (string.IsNullOrEmpty(this.allowedImpresionatonFromAccountID))
            {
                validationIssues.Add(new ValidationIssue(this, "Account is Required", "", BreakLevel.Fatal, "AllowedImpresionatonFromAccountEmail"));
            }
            // Date rules apply only without NeverExpires, since with the flag on BeforeSave
            // supplies the dates.
            if (!NeverExpires)
            {
                // The lifted nullable comparison is false when either date is null, so missing
                // dates are reported only by the checks below.
                if (ImpersonationStartDate > ImpersonationEndDate)
                {
                    validationIssues.Add(new ValidationIssue(this, "End Date cannot be less than Start Date", null, BreakLevel.Fatal, "ImpersonationEndDate"));
                }
                if (ImpersonationStartDate == null)
                {
                    validationIssues.Add(new ValidationIssue(this, "Start Date cannot be empty", null, BreakLevel.Fatal, "ImpersonationStartDate"));
                }
                if (ImpersonationEndDate == null)
                {
                    validationIssues.Add(new ValidationIssue(this, "End Date cannot be empty", null, BreakLevel.Fatal, "ImpersonationEndDate"));
                }
            }
            return validationIssues.ToArray();
        }
    }
}
