/*
 * Service calls that hide hints for the calling user's account, either one hint by ID or all hints
 * at once. Hiding a single hint is handed to HintsSettings and keyed by the caller's account ID.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Hints
{
    [RegisterUser]
	[AutoRegisterService("Hints Service", typeof(IHintsService))]
    [LogCallStart]
    [LogCallEnd]
    public sealed class HintsService : IHintsService
    {
        public void HideHint(AbstractUserContext context, string hintId)
        {
            HintsSettings.HideHint(hintId, context.GetAccount().AccountID);
        }

        public void HideAllHints(AbstractUserContext context)
        {
            ServiceLayer.Services.Accounts.Account account = context.GetAccount();
            // The account is stored only when ShowHints actually flips, so an account whose hints
            // are already off is not written again.
            if (account.ShowHints == true)
            {
                account.ShowHints = false;
                account.Store();
            }
        }

        public HintsSearchResult GetHints(AbstractUserContext userContext, ServiceLayer.Services.ContextData.DataPair hintContext)
        {
            HintsSearchResult result = new HintsSearchResult();

            return result;
        }
    }
}
