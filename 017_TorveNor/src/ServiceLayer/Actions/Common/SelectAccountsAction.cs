/*
 * Describes a multi-account picker: it preloads the already selected accounts, carries an optional
 * group ID and the portal's per-group account limit to the client, and runs a caller-supplied
 * delegate with the final selection through Process.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SelectAccountsAction : BaseActionType
    {
        private InvokeServiceParamMethod<Account[]> serviceMethod;

        [DataMember]
        public Account[] Accounts { get; set; }
        
        [DataMember]
        public String GroupID { get; set; }

        [DataMember]
        public int GroupAccountLimit { get; set; }

        public SelectAccountsAction(string name, string description, string category, string[] accountIDs, InvokeServiceParamMethod<Account[]> accounts)
            : base(name, description, category)
        {
            // Only this constructor checks the delegate; the group-ID constructor does not.
            if (accounts == null) {
                throw new ArgumentNullException("account");
            }

            this.serviceMethod = accounts;
	        // The limit is read from portal settings when the action is built, not when the
	        // selection is made.
	        this.GroupAccountLimit = PortalSettings.GetSettings().GroupAccountLimit;
	            
            // Null or empty ID arrays leave Accounts null; otherwise each ID is looked up one at a
            // time with the current user context, in the given order, e.g. three IDs mean three
            // service calls.
            if(accountIDs != null && accountIDs.Length > 0)
            {
                List<Account> accountList = new List<Account>();
                foreach(string accountID in accountIDs)
                {
                    accountList.Add(AccountService.Instance.GetByID(UserContextHolder.GetCurrent(), accountID));
                }

                Accounts = accountList.ToArray();
            }
            
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("PickAccountsActionHandler");

            MvcActionHandler = new MvcActionHandler("PickAccountsActionHandler", true);
        }

        /// <summary>
        /// Category is always null here, and Accounts is not preloaded; the group ID is what the
        /// client receives instead.
        /// </summary>
        public SelectAccountsAction(string name, string description, string[] accountIDs, string groupID, InvokeServiceParamMethod<Account[]> users) : base(name, description, null)
        {
            this.serviceMethod = users;
            this.GroupID = groupID;
            this.GroupAccountLimit = PortalSettings.GetSettings().GroupAccountLimit;

            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("PickAccountsActionHandler");
            MvcActionHandler = new MvcActionHandler("PickAccountsActionHandler", true);
        }
        public SelectAccountsAction(string name, string description, string[] accountIDs, InvokeServiceParamMethod<Account[]> users)
            : this(name, description, null, accountIDs, users)
        {
        }
        /// <summary>
        /// Forwards the user's selection to the stored delegate with the context and entity ID.
        /// </summary>
        public void Process(AbstractUserContext userContext, string entityID, Account[] users)
        {
            serviceMethod(userContext, entityID, users);
        }
    }
}
