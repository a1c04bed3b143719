/*
 * Implements IStartupFormProvider so that a designer's account can trigger a background run of the
 * user startup flow. Initialize registers a new instance as StartupFormProvider.Provider only when
 * none is set yet, so an already registered provider is kept. GetStartupInstruction checks, in
 * order, the SuppressNewUserWizard setting, a context with an account, the portal's
 * ShowNewUserWelcomeWizard flag and membership in the group whose ID is "DESIGNERS GROUP". Only
 * then does it queue the flow start, and it returns null in every case.
 */
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Accounts;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Utilities;
namespace TorveNor.ServiceLayer.Services.Support
{
    /// <summary>
    /// A sample class to illustrate how to create an IStartupFormProvider and hook it up
    /// to a flow step.
    /// </summary>
    public class NewUserWizardFormInstructionHandler : IStartupFormProvider, IInitializable
    {

        /// <summary>
        /// Flow started by GetStartupInstruction, with the account ID passed as "UserAccountId".
        /// </summary>
        public const string USER_STARTUP_FLOW_ID = "ac438aed-2c60-11e4-8ba4-f1bc93c15a65";
        public const string STARTUP_TASKS_FLOW_ID = "f8da7c28-6485-11e4-8c3b-005056c00008";

        private static Log log = new Log("New User Wizard");

        //Starts the user startup flow in the background for designers when the new user wizard is enabled.
        //No form instruction is returned.
        public FlowExecutionStateInstruction GetStartupInstruction(AbstractUserContext context)
        {
            if (!Settings.GetSettings().SuppressNewUserWizard)
            {
                if (context != null && context.GetAccount() != null)
                {
                    var portalSettings = PortalSettingsService.GetInternalPortalSettings();
                    if (portalSettings.ShowNewUserWelcomeWizard == true)
                    {
                        var groups = context.GetAccount().GetGroupsForCurrentAccount();

                        // A null group list counts as not a designer; the match is exact,
                        // case-sensitive GroupId equality.
                        var isInDesignersGroup = groups != null && groups.FirstOrDefault(x => x.GroupId == "DESIGNERS GROUP") != null;
                        log.LogDebug(null, "User is in Designers group? {0}", isInDesignersGroup);

                        // Ignore non-designers for now...
                        if (isInDesignersGroup)
                        {
                            // Read into a local so the queued lambda captures the ID value rather
                            // than the user context.
                            var accountId = context.GetAccount().AccountID;

                            // The flow is started from the queued job scheduled at the current
                            // time, not inside this call.
                            ThreadJobService.AddToQueue(DateUtilities.FastNow(), new DefaultThreadJob(() =>
                            {
                                FlowEngine.Start(USER_STARTUP_FLOW_ID, new DataPair[] { new DataPair("UserAccountId", accountId) });
                            }));

                        }
                    }
                }
            }

            return null;
        }

        public void Initialize()
        {
            if (StartupFormProvider.Provider == null)
            {
                StartupFormProvider.Provider = new NewUserWizardFormInstructionHandler();
            }
        }
    }
}
