using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using RalroRel.Helpers;

namespace RalroRel.Models
{
    /// <summary>
    /// Cache anything we need to cache that is user specific
    /// </summary>
    public class UserSpecificCache
    {
        /// <summary>
        /// Both dependencies are held for the lifetime of this object, so the account is looked up
        /// again on each call rather than kept from construction.
        /// </summary>
        private readonly AccountService accountService;
        private readonly ContextHolder contextHolder;

        /// <summary>
        /// Construct the user model with the account service and context tools
        /// </summary>
        /// <param name="accountService"></param>
        /// <param name="contextHolder"></param>
        public UserSpecificCache(AccountService accountService, ContextHolder contextHolder)
        {
            this.accountService = accountService;
            this.contextHolder = contextHolder;
        }

        /// <summary>
        /// Get the account of the current user
        /// </summary>
        /// <returns></returns>
        public TorveNor.ServiceLayer.Services.Accounts.Account GetCurrentAccount()
        {
            // The user context is resolved at call time, so one instance follows whichever user
            // the context holder reports at that moment.
            return this.accountService.GetCurrentAccount(contextHolder.GetCurrentUserContext());
        }


    }
}
