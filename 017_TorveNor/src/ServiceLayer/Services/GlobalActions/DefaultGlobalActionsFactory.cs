/*
 * Builds the portal-wide actions for the current user. A "Reset Home Page" action is added when
 * the user's account has a default folder set. A "Submit Feedback" flow action is added when the
 * portal settings enable it. When neither applies, the result is an empty array.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;


namespace TorveNor.ServiceLayer.Services.GlobalActions
{
    internal class DefaultGlobalActionsFactory : IEntityActionFactory
    {
        /// <summary>
        /// Identifier of the flow that the feedback action starts.
        /// </summary>
        public const string SUBMIT_FEEDBACK_FLOW_ID = "69e80a9a-9235-44c2-b21a-73d86ba83ac1";

        public BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] actionTypes, IPlatformEntity target, string entityId)
        {
            var portalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            List<BaseActionType> result = new List<BaseActionType>();
            Account account = userContext.GetAccount();

            // A null account, or a null or empty default folder, means there is nothing to reset,
            // so the action is left out.
            if (account != null &&
                !string.IsNullOrEmpty(account.DefaultFolderId))
            {
                // The delegate ignores the id it receives and clears the default folder of
                // whichever context invokes it.
                var resetHomeOption = new SimpleAction(
                    name: "Reset Home Page",
                    description: "Resets default folder for this account",
                    category: "Manage",
                    invokeServiceMethod: new InvokeServiceMethod((context, id) => FolderService.Instance.ClearMyDefaultFolder(context))
                );

                result.Add(resetHomeOption);
            }

            if ( portalSettings.ShowSubmitFeedback )
            {
                // The configured feedback address is passed to the flow as the
                // SubmitFeedbackAddress data item, and the action is placed in the portal action
                // section.
                result.Add( new RunFlowWithDataAction("Submit Feedback", null, null, SUBMIT_FEEDBACK_FLOW_ID, new DataPair[] { new DataPair("SubmitFeedbackAddress", portalSettings.SubmitFeedbackAddress) }, false) { PortalActionSection = true } );
            }

            return result.ToArray();
        }
    }
}
