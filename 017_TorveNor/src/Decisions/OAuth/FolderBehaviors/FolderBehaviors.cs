/*
 * Folder behaviors for OAuth folders. The main folder keeps the default behavior. The providers
 * and tokens folders each take the base action list and add one primary action: adding an OAuth
 * provider or creating a token.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.OAuth.FolderBehaviors {
    public class OAuthMainFolderBehavior : DefaultFolderBehavior
    {
    }

    public class OAuthProvidersBehavior : DefaultFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actionTypes = new List<BaseActionType>();
            // The base actions are copied into a list because the base returns a fixed-size array.
            // Because they come first, the added action ends up last.
            actionTypes.AddRange(base.GetFolderActions(folder, proposedActions, types));

            actionTypes.Add(new AddEntityAction(typeof(OAuthProvider), "Add OAuth Provider", "Adds a new provider of OAuth tokens", "Add OAuth Provider") { DisplayType = ActionDisplayType.Primary });

            return actionTypes.ToArray();
        }
    }

    public class OAuthTokensBehavior : DefaultFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actionTypes = new List<BaseActionType>();
            actionTypes.AddRange(base.GetFolderActions(folder, proposedActions, types));

            // Unlike the providers folder, this action is a dedicated type rather than a generic
            // AddEntityAction.
            actionTypes.Add(new CreateOAuthTokenAction() { DisplayType = ActionDisplayType.Primary });

            return actionTypes.ToArray();
        }
    }
}
