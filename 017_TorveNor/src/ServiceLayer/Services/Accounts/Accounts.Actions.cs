/*
 * Builds a multi-selection action over accounts in which both the current selection and the full
 * list of choices are filtered. Any account whose AccountID equals the literal "SYSTEM ACCOUNT" is
 * removed before the base action receives either list.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    [DataContract]
    public class AddRemoveAccountsAction : AbstractMakeMultiSelectionAction<Account>
    {
        /// <summary>
        /// Shared by all instances; the constructor uses it to load the full set of choices.
        /// </summary>
        static ORM<Account> orm = new ORM<Account>();

        /// <summary>
        /// The choices are every account but the system account; the selection given is checked.
        /// </summary>
        public AddRemoveAccountsAction(string name, string description, string category, InvokeServiceParamMethod<Account[]> serviceParamMethod, MakeMultiSelectionType selectionType, string title, string label, string processButtonText, Account[] currentSelection)
            : base(name, description, category, serviceParamMethod, selectionType, title, label, processButtonText, ExcludeSystemAccount(currentSelection ?? new Account[0]), ExcludeSystemAccount(orm.Fetch(false)))
        {
        }

        /// <summary>
        /// A null current selection reaches this method as an empty array. Null entries are kept,
        /// and the remaining accounts keep their order, so [A, SYSTEM ACCOUNT, null] becomes [A,
        /// null].
        /// </summary>
        private static Account [] ExcludeSystemAccount(Account[] accounts)
        {
            List<Account> accts = new List<Account>();
            foreach (var account in accounts)
            {
                // The comparison is exact and case-sensitive, so "System Account" would be kept.
                if (account != null && account.AccountID == "SYSTEM ACCOUNT")
                {
                    continue;
                }

                accts.Add(account);
            }
            return accts.ToArray();
        }
    }
}
