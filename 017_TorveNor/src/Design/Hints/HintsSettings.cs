/*
 * Stores module-wide flags that turn hints on or off per designer, and offers an Edit action only
 * to administrators. It also manages hints hidden per account. Each hidden hint is an
 * AccountHiddenHint row pairing an account ID with a hint ID. Lookups read those rows through the
 * entity cache, while writes and deletes go through the ORM. HideHint checks IsHintHidden before
 * storing, so repeated calls add no duplicate rows. ResetHintsForAccount undoes both kinds of
 * suppression: it turns the account's ShowHints flag back on and deletes its hidden-hint rows.
 * HintUtilities picks which hints to show from a candidate list by their HintOrder.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Hints
{
    [Writable]
    [ORMEntity]
    [DataContract]
    public class HintsSettings : AbstractModuleSettings, IInitializable
    {
        public HintsSettings()
        {
            EntityName = "Hints Settings";
        }

        [DataMember]
        [ORMField]
        [PropertyClassification(42, "Hints Settings", new[] { "Show Form Designer Hints" })]
        public bool ShowFormHints { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(42, "Hints Settings", new[] { "Show Page Designer Hints" })]
        public bool ShowPageHints { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(42, "Hints Settings", new[] { "Show Portal Hints" })]
        public bool ShowPortalHints { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(42, "Hints Settings", new[] { "Show Flow Designer Hints" })]
        public bool ShowFlowHints { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(42, "Hints Settings", new[] { "Show Report Viewer Hints" })]
        public bool ShowReportViewHints { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(42, "Hints Settings", new[] { "Show Rule Designer Hints" })]
        public bool ShowRuleHints { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(42, "Hints Settings", new[] { "Show Truth Table Designer Hints" })]
        public bool ShowTruthTableHints { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(42, "Hints Settings", new[] { "Show Report Designer Hints" })]
        public bool ShowReportWriterHints { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(42, "Hints Settings", new[] { "Show Designer Folder View Hints" })]
        public bool ShowDesignerPageHints { get; set; }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> result = new List<BaseActionType>();
            Account account = userContext.GetAccount();
            // The effective permission of the caller's account on this settings entity's folder is
            // read under a system user context.
            FolderPermission folderPermission = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), EntityFolderID, account.AccountID);

            // A user counts as admin if the folder permission includes CanAdministrate, or the
            // user has the portal administrator right, or the account is an administrator.
            bool isAdmin = !((FolderPermission.CanAdministrate != (FolderPermission.CanAdministrate & folderPermission)) && account.GetUserRights<PortalAdministratorModuleRight>() == null) || account.IsAdministrator();
            // Example: a permission without CanAdministrate, no portal administrator right and a
            // non-administrator account give isAdmin false, so an empty array is returned.
            if (isAdmin)
            {
                // Edit is the only action this method offers, and it is flagged as the default
                // grid action.
                result.Add(new EditEntityAction(typeof(HintsSettings), "Edit", "Edits the Hints Settings object")
                {
                    IsDefaultGridAction = true
                });
            }

            return result.ToArray();
        }

        #region IInitializable
        public void Initialize()
        {
            HintsSettings settings = HintsSettings.GetInstance();
        }
        #endregion

        internal static HintsSettings GetInstance()
        {
            return ModuleSettingsAccessor<HintsSettings>.GetSettings();
        }

        internal static bool IsHintHidden(string hintId, string accountId = null, bool testAccount = true)
        {
            // A null, empty or whitespace account ID falls back to the current user's account.
            if (string.IsNullOrWhiteSpace(accountId))
                accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;

            // With testAccount true, an account whose ShowHints is false reports every hint as
            // hidden before any row is checked. HideHint passes false so that only the per-hint
            // rows count.
            if (testAccount == true)
            {
                Account account = EntityServiceHelper.GetByID<Account>(AccountService.Instance, new SystemUserContext(), accountId);
                if (account.ShowHints == false)
                    return true;
            }

            // All cached rows for the account are gathered and then matched by hint ID; an account
            // with no rows gives false.
            AccountHiddenHint[] accountHiddenHints = EntityCache<AccountHiddenHint>.GetCache().FindAll(x => x.AccountId == accountId);

            return accountHiddenHints.Any(h => h.HintId == hintId);
        }

        internal static void HideHint(string hintId, string accountId = null)
        {
            if (string.IsNullOrWhiteSpace(accountId))
                accountId = UserContextHolder.GetCurrent().GetAccount().AccountID;

            // If the account already has a row for this hint, nothing is stored, which keeps one
            // row per pair.
            if (IsHintHidden(hintId, accountId, false) == true)
                return;

            AccountHiddenHint hiddenHint = new AccountHiddenHint()
            {
                AccountId = accountId,
                HintId = hintId
            };

            // The new row's primary key is a fresh GUID string set by the AccountHiddenHint
            // constructor.
            new ORM<AccountHiddenHint>().Store(hiddenHint);
        }

        internal static void ResetHintsForAccount(string accountId)
        {
            Account account = EntityServiceHelper.GetByID<Account>(AccountService.Instance, new SystemUserContext(), accountId);
            // As in HideAllHints, the account is written only when the flag changes.
            if (account.ShowHints == false)
            {
                account.ShowHints = true;
                account.Store();
            }

            ORM<AccountHiddenHint> hiddenHintOrm = new ORM<AccountHiddenHint>();
            // The account's rows are found through the cache and deleted one at a time through the
            // ORM.
            AccountHiddenHint[] hiddenHints = EntityCache<AccountHiddenHint>.GetCache().FindAll(x => x.AccountId == accountId);
            foreach (AccountHiddenHint hiddenHint in hiddenHints)
            {
                hiddenHintOrm.Delete(hiddenHint);
            }
        }
    }

    /// <summary>
    /// Extensions for getting hint data
    /// </summary>
    public static class HintUtilities
    {
        /// <summary>
        /// Get the hint data to show according to its HintOrder property
        /// </summary>
        /// <param name="hints">The hints to filter</param>
        /// <returns>An IEnumerable of hints to be shown</returns>
        public static IEnumerable<AbstractHintData> GetHintsToShow(this IEnumerable<AbstractHintData> hints)
        {
            // Example: orders {-1, 3, 1, 1} give lowestOrder 1, and both order-1 hints are
            // returned. If every order is -1, only the first hint is returned. A null or empty
            // input gives an empty array.
            if (hints != null && hints.Any(h => h.HintOrder > -1))
            {
                int lowestOrder = hints.Where(h => h.HintOrder > -1).Min(h => h.HintOrder);
                // The result is a deferred Where, so it re-reads hints each time it is enumerated.
                return hints.Where(h => h.HintOrder == lowestOrder);
            }
            else if (hints != null && hints.Count() > 0)
            {
                return new AbstractHintData[] { hints.First() };
            }
            else
            {
                return new AbstractHintData[0];
            }
        }
    }
}
